/*
 * Carries chapter progress through a Thrift protocol. Chapter and ModeProgress are required and
 * always written, while MaxChapter is optional and is written only after its setter has raised
 * __isset.maxChapter. Read accepts fields in any order, skips unknown or mistyped ones, and throws
 * a TProtocolException if either required field never arrived.
 */
using System.Text;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace NetworkModel
{
	[global::System.Serializable]
	public class CurrentChapter : TBase
	{
		private int _maxChapter;

		[global::System.Serializable]
		public struct Isset
		{
			public bool maxChapter;
		}

		
		/// <summary>
		/// Has no flag; a default-constructed object holds 0 here, and Write sends that 0.
		/// </summary>
		public int Chapter
		{
			get;
			set;
		}

		/// <summary>
		/// Must be non-null before Write, which reads its Count; the default constructor leaves it
		/// null.
		/// </summary>
		public global::System.Collections.Generic.List<int> ModeProgress
		{
			get;
			set;
		}

		public int MaxChapter
		{
			get
			{
				return _maxChapter;
			}
			set
			{
				// Assigning any value, 0 included, raises the flag, so field 3 is then always
				// written.
				__isset.maxChapter = true;
				this._maxChapter = value;
			}
		}

		public Isset __isset;

		public CurrentChapter()
		{
		}

		public CurrentChapter(int chapter, global::System.Collections.Generic.List<int> modeProgress) : this()
		{
			this.Chapter = chapter;
			this.ModeProgress = modeProgress;
		}

		public void Read(TProtocol iprot)
		{
			// Presence of the required fields is tracked in locals and checked only after
			// ReadStructEnd.
			bool isset_chapter = false;
			bool isset_modeProgress = false;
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
							Chapter = iprot.ReadI32();
							isset_chapter = true;
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 2:
						if (field.Type == TType.List) {
							{
								ModeProgress = new global::System.Collections.Generic.List<int>();
								TList _list25 = iprot.ReadListBegin();
								for( int _i26 = 0; _i26 < _list25.Count; ++_i26)
								{
									int _elem27 = 0;
									_elem27 = iprot.ReadI32();
									ModeProgress.Add(_elem27);
								}
								iprot.ReadListEnd();
							}
							// Marked present only after the whole list, including ReadListEnd, has
							// been consumed; an empty list with count 0 still counts as present.
							isset_modeProgress = true;
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 3:
						if (field.Type == TType.I32) {
							MaxChapter = iprot.ReadI32();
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
			if (!isset_chapter)
				throw new TProtocolException(TProtocolException.INVALID_DATA);
			// Both checks throw the same INVALID_DATA code, so the exception does not tell which
			// field was absent.
			if (!isset_modeProgress)
				throw new TProtocolException(TProtocolException.INVALID_DATA);
		}

		public void Write(TProtocol oprot) {
			TStruct struc = new TStruct("CurrentChapter");
			oprot.WriteStructBegin(struc);
			TField field = new TField();
			field.Name = "chapter";
			field.Type = TType.I32;
			field.ID = 1;
			oprot.WriteFieldBegin(field);
			oprot.WriteI32(Chapter);
			oprot.WriteFieldEnd();
			field.Name = "modeProgress";
			field.Type = TType.List;
			field.ID = 2;
			oprot.WriteFieldBegin(field);
			{
				oprot.WriteListBegin(new TList(TType.I32, ModeProgress.Count));
				foreach (int _iter28 in ModeProgress)
				{
					oprot.WriteI32(_iter28);
				}
				oprot.WriteListEnd();
			}
			oprot.WriteFieldEnd();
			if (__isset.maxChapter) {
				field.Name = "maxChapter";
				field.Type = TType.I32;
				field.ID = 3;
				oprot.WriteFieldBegin(field);
				oprot.WriteI32(MaxChapter);
				oprot.WriteFieldEnd();
			}
			oprot.WriteFieldStop();
			oprot.WriteStructEnd();
		}

		public override string ToString() {
			StringBuilder __sb = new StringBuilder("CurrentChapter(");
			__sb.Append(", Chapter: ");
			__sb.Append(Chapter);
			__sb.Append(", ModeProgress: ");
			__sb.Append(ModeProgress);
			if (__isset.maxChapter) {
				__sb.Append(", MaxChapter: ");
				__sb.Append(MaxChapter);
			}
			__sb.Append(")");
			return __sb.ToString();
		}

	}

}
