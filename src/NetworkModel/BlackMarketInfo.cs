/*
 * Holds four required values and moves them to and from a Thrift protocol stream. Write emits them
 * as fields 1 to 4 in order, and Read accepts them in any order by field ID, skipping anything it
 * does not recognize. Both methods must agree on these IDs and wire types. If any of the four is
 * missing, Read throws only after consuming the whole struct, and any properties it already
 * assigned keep their new values.
 */
namespace NetworkModel {
	using System;
	[Serializable]
	public class BlackMarketInfo : Thrift.Protocol.TAbstractBase, Thrift.Protocol.TBase {
		/// <summary>
		/// DropItemIndex is not assigned here and keeps the int default of 0, so a new instance
		/// writes four zeros.
		/// </summary>
		public BlackMarketInfo() {
			this.IronDoneTime = 0L;
			this.IronChances = 0;
			this.PlatinumDoneTime = 0L;
		}

		/// <summary>
		/// Runs the parameterless constructor first and then overwrites all four properties, so
		/// none of its values survive.
		/// </summary>
		public BlackMarketInfo(long ironDoneTime, int ironChances, long platinumDoneTime, int dropItemIndex) : this() {
			this.IronDoneTime = ironDoneTime;
			this.IronChances = ironChances;
			this.PlatinumDoneTime = platinumDoneTime;
			this.DropItemIndex = dropItemIndex;
		}

		public long IronDoneTime { get; set; }

		public int IronChances { get; set; }

		public long PlatinumDoneTime { get; set; }

		public int DropItemIndex { get; set; }

		/// <summary>
		/// Reads fields until the Stop marker, dispatching on field ID. A known ID with an
		/// unexpected wire type is skipped rather than read, so it then counts as absent. A field
		/// repeated in the stream is read each time and the last value wins. Presence is tracked in
		/// locals because a property holding zero cannot tell an absent field from a zero that was
		/// sent.
		/// </summary>
		public void Read(Thrift.Protocol.TProtocol iprot) {
			bool isset_ironDoneTime = false;
			bool isset_ironChances = false;
			bool isset_platinumDoneTime = false;
			bool isset_dropItemIndex = false;
			Thrift.Protocol.TField field;
			iprot.ReadStructBegin();
			while (true)
			{
				field = iprot.ReadFieldBegin();
				if (field.Type == Thrift.Protocol.TType.Stop)
				{ 
					break;
				}
				switch (field.ID)
				{
					case 1:
						if (field.Type == Thrift.Protocol.TType.I64) {
							IronDoneTime = iprot.ReadI64();
							isset_ironDoneTime = true;
						} else { 
							Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 2:
						if (field.Type == Thrift.Protocol.TType.I32) {
							IronChances = iprot.ReadI32();
							isset_ironChances = true;
						} else { 
							Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 3:
						if (field.Type == Thrift.Protocol.TType.I64) {
							PlatinumDoneTime = iprot.ReadI64();
							isset_platinumDoneTime = true;
						} else { 
							Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 4:
						if (field.Type == Thrift.Protocol.TType.I32) {
							DropItemIndex = iprot.ReadI32();
							isset_dropItemIndex = true;
						} else { 
							Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					// Unknown IDs are skipped so the stream stays aligned for the next
					// ReadFieldBegin.
					default: 
						Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
						break;
				}
				iprot.ReadFieldEnd();
			}
			// The presence checks run only after the struct end is consumed, so the stream is
			// already past this struct even when an exception follows.
			iprot.ReadStructEnd();
			if (!isset_ironDoneTime)
				throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
			if (!isset_ironChances)
				throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
			if (!isset_platinumDoneTime)
				throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
			if (!isset_dropItemIndex)
				throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
		}

		/// <summary>
		/// Writes all four fields every time, reusing one TField and changing its name, type and ID
		/// before each WriteFieldBegin; these IDs and types must match the cases in Read.
		/// </summary>
		public void Write(Thrift.Protocol.TProtocol oprot) {
			Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("BlackMarketInfo");
			oprot.WriteStructBegin(struc);
			Thrift.Protocol.TField field = new Thrift.Protocol.TField();
			field.Name = "ironDoneTime";
			field.Type = Thrift.Protocol.TType.I64;
			field.ID = 1;
			oprot.WriteFieldBegin(field);
			oprot.WriteI64(IronDoneTime);
			oprot.WriteFieldEnd();
			field.Name = "ironChances";
			field.Type = Thrift.Protocol.TType.I32;
			field.ID = 2;
			oprot.WriteFieldBegin(field);
			oprot.WriteI32(IronChances);
			oprot.WriteFieldEnd();
			field.Name = "platinumDoneTime";
			field.Type = Thrift.Protocol.TType.I64;
			field.ID = 3;
			oprot.WriteFieldBegin(field);
			oprot.WriteI64(PlatinumDoneTime);
			oprot.WriteFieldEnd();
			field.Name = "dropItemIndex";
			field.Type = Thrift.Protocol.TType.I32;
			field.ID = 4;
			oprot.WriteFieldBegin(field);
			oprot.WriteI32(DropItemIndex);
			oprot.WriteFieldEnd();
			// This Stop marker is what ends the read loop on the receiving side.
			oprot.WriteFieldStop();
			oprot.WriteStructEnd();
		}

		public override string ToString() {
			System.Text.StringBuilder __sb = new System.Text.StringBuilder("BlackMarketInfo(");
			__sb.Append(", IronDoneTime: ");
			__sb.Append(IronDoneTime);
			__sb.Append(", IronChances: ");
			__sb.Append(IronChances);
			__sb.Append(", PlatinumDoneTime: ");
			__sb.Append(PlatinumDoneTime);
			__sb.Append(", DropItemIndex: ");
			__sb.Append(DropItemIndex);
			__sb.Append(")");
			return __sb.ToString();
		}
	}
}
