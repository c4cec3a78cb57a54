/*
 * Groups a list of ClassInfo, two Currency totals and two lists of SpendInfo, all five required,
 * and moves them through a Thrift protocol as fields 1 to 5. Read builds each list element and
 * each Currency by calling that type's own Read. A missing required field anywhere inside them
 * aborts the whole read with TProtocolException. Write walks the same structure in ID order and
 * dereferences every property, so all five must be non-null before it runs. AnalyticsStorage holds
 * one instance as its optional field 4.
 */
namespace com.selsario.analytics {
	[System.Serializable]
	public class ExtProfile : Thrift.Protocol.TAbstractBase, Thrift.Protocol.TBase {

		/// <summary>
		/// The list may be empty: Read accepts a zero count as present, and Write emits a
		/// zero-count header.
		/// </summary>
		public System.Collections.Generic.List<ClassInfo> ByClass { get; set; }

		public Currency Total_premium { get; set; }

		/// <summary>
		/// Total_premium and Total_common share the Currency type and differ only by field ID, 2
		/// and 3.
		/// </summary>
		public Currency Total_common { get; set; }

		public System.Collections.Generic.List<SpendInfo> Spend_premium { get; set; }

		public System.Collections.Generic.List<SpendInfo> Spend_common { get; set; }

		public ExtProfile() {
		}

		public ExtProfile(System.Collections.Generic.List<ClassInfo> byClass, Currency total_premium, Currency total_common, System.Collections.Generic.List<SpendInfo> spend_premium, System.Collections.Generic.List<SpendInfo> spend_common) : this() {
			this.ByClass = byClass;
			this.Total_premium = total_premium;
			this.Total_common = total_common;
			this.Spend_premium = spend_premium;
			this.Spend_common = spend_common;
		}

		public void Read(Thrift.Protocol.TProtocol iprot) {
			// A field is marked present only when its ID arrives with List (IDs 1, 4, 5) or Struct
			// (IDs 2, 3). Any other type is skipped and leads to the throw after the loop.
			bool isset_byClass = false;
			bool isset_total_premium = false;
			bool isset_total_common = false;
			bool isset_spend_premium = false;
			bool isset_spend_common = false;
			iprot.ReadStructBegin();
			while (true) {
				Thrift.Protocol.TField field = iprot.ReadFieldBegin();
				if (field.Type == Thrift.Protocol.TType.Stop) {
					break;
				}
				switch (field.ID) {
					case 1:
						if (field.Type == Thrift.Protocol.TType.List) {
							{
								// A fresh list replaces any earlier one, so a repeated field 1
								// keeps only the last list.
								this.ByClass = new System.Collections.Generic.List<ClassInfo>();
								Thrift.Protocol.TList _list0 = iprot.ReadListBegin();
								// The count from the list header drives the loop. A count of 3
								// calls ClassInfo.Read three times, and each call consumes one
								// struct body from the stream.
								for( int _i1 = 0; _i1 < _list0.Count; ++_i1)
								{
									ClassInfo _elem2 = new ClassInfo();
									_elem2.Read(iprot);
									this.ByClass.Add(_elem2);
								}
								iprot.ReadListEnd();
							}
							isset_byClass = true;
						} else { 
							Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 2:
						if (field.Type == Thrift.Protocol.TType.Struct) {
							this.Total_premium = new Currency();
							this.Total_premium.Read(iprot);
							isset_total_premium = true;
						} else { 
							Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 3:
						if (field.Type == Thrift.Protocol.TType.Struct) {
							this.Total_common = new Currency();
							this.Total_common.Read(iprot);
							isset_total_common = true;
						} else { 
							Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 4:
						if (field.Type == Thrift.Protocol.TType.List) {
							{
								// Fields 4 and 5 decode the same way and differ only by ID. Data
								// that swaps their IDs swaps the two lists without any error.
								this.Spend_premium = new System.Collections.Generic.List<SpendInfo>();
								Thrift.Protocol.TList _list3 = iprot.ReadListBegin();
								for( int _i4 = 0; _i4 < _list3.Count; ++_i4)
								{
									SpendInfo _elem5 = new SpendInfo();
									_elem5.Read(iprot);
									this.Spend_premium.Add(_elem5);
								}
								iprot.ReadListEnd();
							}
							isset_spend_premium = true;
						} else { 
							Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 5:
						if (field.Type == Thrift.Protocol.TType.List) {
							{
								this.Spend_common = new System.Collections.Generic.List<SpendInfo>();
								Thrift.Protocol.TList _list6 = iprot.ReadListBegin();
								for( int _i7 = 0; _i7 < _list6.Count; ++_i7)
								{
									SpendInfo _elem8 = new SpendInfo();
									_elem8.Read(iprot);
									this.Spend_common.Add(_elem8);
								}
								iprot.ReadListEnd();
							}
							isset_spend_common = true;
						} else { 
							Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					default: 
						Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
						break;
				}
				iprot.ReadFieldEnd();
			}
			iprot.ReadStructEnd();
			// The checks run after the struct end, in ID order. Lists and totals decoded before
			// the throw stay assigned.
			if (!isset_byClass) {
				throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
			}
			if (!isset_total_premium) {
				throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
			}
			if (!isset_total_common) {
				throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
			}
			if (!isset_spend_premium) {
				throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
			}
			if (!isset_spend_common) {
				throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
			}
		}

		public void Write(Thrift.Protocol.TProtocol oprot) {
			Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("ExtProfile");
			oprot.WriteStructBegin(struc);
			Thrift.Protocol.TField field = new Thrift.Protocol.TField();
			field.Name = "byClass";
			field.Type = Thrift.Protocol.TType.List;
			field.ID = 1;
			oprot.WriteFieldBegin(field);
			// The header declares Struct and the list's Count. An empty ByClass writes count 0 and
			// no bodies, and Read accepts that as present.
			oprot.WriteListBegin(new Thrift.Protocol.TList(Thrift.Protocol.TType.Struct, this.ByClass.Count));
			foreach (ClassInfo _iter9 in this.ByClass)
			{
				_iter9.Write(oprot);
			}
			oprot.WriteListEnd();
			oprot.WriteFieldEnd();
			field.Name = "total_premium";
			field.Type = Thrift.Protocol.TType.Struct;
			field.ID = 2;
			oprot.WriteFieldBegin(field);
			// Currency.Write ends with its own stop marker, so the nested body is self-delimiting
			// inside this field.
			this.Total_premium.Write(oprot);
			oprot.WriteFieldEnd();
			field.Name = "total_common";
			field.Type = Thrift.Protocol.TType.Struct;
			field.ID = 3;
			oprot.WriteFieldBegin(field);
			this.Total_common.Write(oprot);
			oprot.WriteFieldEnd();
			field.Name = "spend_premium";
			field.Type = Thrift.Protocol.TType.List;
			field.ID = 4;
			oprot.WriteFieldBegin(field);
			oprot.WriteListBegin(new Thrift.Protocol.TList(Thrift.Protocol.TType.Struct, this.Spend_premium.Count));
			foreach (SpendInfo _iter10 in this.Spend_premium)
			{
				_iter10.Write(oprot);
			}
			oprot.WriteListEnd();
			oprot.WriteFieldEnd();
			field.Name = "spend_common";
			field.Type = Thrift.Protocol.TType.List;
			field.ID = 5;
			oprot.WriteFieldBegin(field);
			oprot.WriteListBegin(new Thrift.Protocol.TList(Thrift.Protocol.TType.Struct, this.Spend_common.Count));
			foreach (SpendInfo _iter11 in this.Spend_common)
			{
				_iter11.Write(oprot);
			}
			oprot.WriteListEnd();
			oprot.WriteFieldEnd();
			oprot.WriteFieldStop();
			oprot.WriteStructEnd();
		}

		public override string ToString() {
			System.Text.StringBuilder __sb = new System.Text.StringBuilder("ExtProfile(");
			__sb.Append(", ByClass: ");
			// The lists are appended as objects, so the text shows each list's own ToString rather
			// than its elements.
			__sb.Append(this.ByClass);
			__sb.Append(", Total_premium: ");
			// The totals print through Currency.ToString, or as "<null>" when unset.
			__sb.Append(this.Total_premium== null ? "<null>" : Total_premium.ToString());
			__sb.Append(", Total_common: ");
			__sb.Append(this.Total_common== null ? "<null>" : Total_common.ToString());
			__sb.Append(", Spend_premium: ");
			__sb.Append(this.Spend_premium);
			__sb.Append(", Spend_common: ");
			__sb.Append(this.Spend_common);
			__sb.Append(")");
			return __sb.ToString();
		}

	}

}
