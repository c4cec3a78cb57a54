/*
 * Carries a paint configuration through a Thrift protocol: four required integer ids and an
 * optional NeedGenerateThumbnail flag. Read loops over incoming fields until Stop, stores each
 * recognized I32 or Bool by ID and skips anything else. It then throws a TProtocolException if any
 * of the four ids never arrived. Write always emits fields 1 to 4 and adds field 5 only after the
 * NeedGenerateThumbnail setter has raised its __isset flag.
 */
using System.Text;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace NetworkModel
{
	[global::System.Serializable]
	public class CustomPaintInfo : TBase
	{
		private bool _needGenerateThumbnail;

		[global::System.Serializable]
		public struct Isset
		{
			public bool needGenerateThumbnail;
		}

		
		/// <summary>
		/// The required ids are plain auto-properties without flags; their presence is tracked only
		/// by locals inside Read.
		/// </summary>
		public int PaintId
		{
			get;
			set;
		}

		public int WheelPaintId
		{
			get;
			set;
		}

		public int DecalSetId
		{
			get;
			set;
		}

		public int OriginalPresetId
		{
			get;
			set;
		}

		public bool NeedGenerateThumbnail
		{
			get
			{
				return _needGenerateThumbnail;
			}
			set
			{
				// Assigning false still raises the flag, so field 5 then goes out as false rather
				// than being dropped.
				__isset.needGenerateThumbnail = true;
				this._needGenerateThumbnail = value;
			}
		}

		public Isset __isset;

		/// <summary>
		/// Leaves every id at 0 and NeedGenerateThumbnail unflagged, so Write on such an object
		/// sends four zeros and omits field 5.
		/// </summary>
		public CustomPaintInfo()
		{
		}

		public CustomPaintInfo(int paintId, int wheelPaintId, int decalSetId, int originalPresetId) : this()
		{
			this.PaintId = paintId;
			this.WheelPaintId = wheelPaintId;
			this.DecalSetId = decalSetId;
			this.OriginalPresetId = originalPresetId;
		}

		public void Read(TProtocol iprot)
		{
			bool isset_paintId = false;
			bool isset_wheelPaintId = false;
			bool isset_decalSetId = false;
			bool isset_originalPresetId = false;
			TField field;
			iprot.ReadStructBegin();
			while (true)
			{
				field = iprot.ReadFieldBegin();
				if (field.Type == TType.Stop) { 
					break;
				}
				switch (field.ID)
				{
					case 1:
						if (field.Type == TType.I32) {
							PaintId = iprot.ReadI32();
							isset_paintId = true;
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 2:
						if (field.Type == TType.I32) {
							WheelPaintId = iprot.ReadI32();
							isset_wheelPaintId = true;
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 3:
						if (field.Type == TType.I32) {
							DecalSetId = iprot.ReadI32();
							isset_decalSetId = true;
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 4:
						if (field.Type == TType.I32) {
							OriginalPresetId = iprot.ReadI32();
							isset_originalPresetId = true;
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					// Only a Bool under ID 5 reaches the setter; any other type is skipped and
					// leaves the previous value and flag unchanged.
					case 5:
						if (field.Type == TType.Bool) {
							NeedGenerateThumbnail = iprot.ReadBool();
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					default: 
						TProtocolUtil.Skip(iprot, field.Type);
						break;
				}
				iprot.ReadFieldEnd();
			}
			iprot.ReadStructEnd();
			// The checks run in ID order and all throw the same INVALID_DATA code; a stream
			// carrying fields 1, 2 and 4 passes the first two checks and fails at decalSetId.
			if (!isset_paintId)
				throw new TProtocolException(TProtocolException.INVALID_DATA);
			if (!isset_wheelPaintId)
				throw new TProtocolException(TProtocolException.INVALID_DATA);
			if (!isset_decalSetId)
				throw new TProtocolException(TProtocolException.INVALID_DATA);
			if (!isset_originalPresetId)
				throw new TProtocolException(TProtocolException.INVALID_DATA);
		}

		public void Write(TProtocol oprot) {
			TStruct struc = new TStruct("CustomPaintInfo");
			oprot.WriteStructBegin(struc);
			TField field = new TField();
			field.Name = "paintId";
			field.Type = TType.I32;
			field.ID = 1;
			oprot.WriteFieldBegin(field);
			oprot.WriteI32(PaintId);
			oprot.WriteFieldEnd();
			field.Name = "wheelPaintId";
			field.Type = TType.I32;
			field.ID = 2;
			oprot.WriteFieldBegin(field);
			oprot.WriteI32(WheelPaintId);
			oprot.WriteFieldEnd();
			field.Name = "decalSetId";
			field.Type = TType.I32;
			field.ID = 3;
			oprot.WriteFieldBegin(field);
			oprot.WriteI32(DecalSetId);
			oprot.WriteFieldEnd();
			field.Name = "originalPresetId";
			field.Type = TType.I32;
			field.ID = 4;
			oprot.WriteFieldBegin(field);
			oprot.WriteI32(OriginalPresetId);
			oprot.WriteFieldEnd();
			if (__isset.needGenerateThumbnail) {
				field.Name = "needGenerateThumbnail";
				field.Type = TType.Bool;
				field.ID = 5;
				oprot.WriteFieldBegin(field);
				oprot.WriteBool(NeedGenerateThumbnail);
				oprot.WriteFieldEnd();
			}
			oprot.WriteFieldStop();
			oprot.WriteStructEnd();
		}

		/// <summary>
		/// Lists the same fields Write would send, with NeedGenerateThumbnail shown only when its
		/// flag is raised.
		/// </summary>
		public override string ToString() {
			StringBuilder __sb = new StringBuilder("CustomPaintInfo(");
			__sb.Append(", PaintId: ");
			__sb.Append(PaintId);
			__sb.Append(", WheelPaintId: ");
			__sb.Append(WheelPaintId);
			__sb.Append(", DecalSetId: ");
			__sb.Append(DecalSetId);
			__sb.Append(", OriginalPresetId: ");
			__sb.Append(OriginalPresetId);
			if (__isset.needGenerateThumbnail) {
				__sb.Append(", NeedGenerateThumbnail: ");
				__sb.Append(NeedGenerateThumbnail);
			}
			__sb.Append(")");
			return __sb.ToString();
		}

	}

}
