/*
 * Carries eight required values (two long, three int, two string and one double) and moves them
 * through a Thrift protocol as fields 1 to 8. Write always emits all eight in ID order. Read
 * accepts them in any order, but throws TProtocolException with INVALID_DATA if any is absent or
 * arrived with an unexpected wire type. There are no presence flags: the eight-argument
 * constructor or the setters fill the values, and Read overwrites each property it decodes.
 */
namespace com.selsario.analytics {
	[System.Serializable]
	public class BasePaymentInfo : Thrift.Protocol.TAbstractBase, Thrift.Protocol.TBase {

		/// <summary>
		/// After the parameterless constructor, the numeric properties start at 0 and the two
		/// strings at null. Nothing in this class fills any other default.
		/// </summary>
		public long First_pay_date { get; set; }

		public int First_pay_session { get; set; }

		public int First_pay_ingametime { get; set; }

		public string First_pay_screen { get; set; }

		public string First_pay_product { get; set; }

		public int Pay_number { get; set; }

		/// <summary>
		/// This is the only floating-point value here; it travels as a Thrift Double in field 7.
		/// </summary>
		public double Pay_amount { get; set; }

		public long Pay_date { get; set; }

		public BasePaymentInfo() {
		}

		public BasePaymentInfo(long first_pay_date, int first_pay_session, int first_pay_ingametime, string first_pay_screen, string first_pay_product, int pay_number, double pay_amount, long pay_date) : this() {
			this.First_pay_date = first_pay_date;
			this.First_pay_session = first_pay_session;
			this.First_pay_ingametime = first_pay_ingametime;
			this.First_pay_screen = first_pay_screen;
			this.First_pay_product = first_pay_product;
			this.Pay_number = pay_number;
			this.Pay_amount = pay_amount;
			this.Pay_date = pay_date;
		}

		public void Read(Thrift.Protocol.TProtocol iprot) {
			// There is one local flag per field. Each becomes true only when its ID arrives with
			// the matching wire type. For example, an I32 sent under ID 1, where I64 is expected,
			// is skipped, leaves isset_first_pay_date false and fails the check after the loop.
			bool isset_first_pay_date = false;
			bool isset_first_pay_session = false;
			bool isset_first_pay_ingametime = false;
			bool isset_first_pay_screen = false;
			bool isset_first_pay_product = false;
			bool isset_pay_number = false;
			bool isset_pay_amount = false;
			bool isset_pay_date = false;
			iprot.ReadStructBegin();
			while (true) {
				Thrift.Protocol.TField field = iprot.ReadFieldBegin();
				if (field.Type == Thrift.Protocol.TType.Stop) {
					break;
				}
				// Fields may come in any order. A repeated ID overwrites the earlier value, and
				// the last one read wins.
				switch (field.ID) {
					case 1:
						if (field.Type == Thrift.Protocol.TType.I64) {
							this.First_pay_date = iprot.ReadI64();
							isset_first_pay_date = true;
						} else { 
							Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 2:
						if (field.Type == Thrift.Protocol.TType.I32) {
							this.First_pay_session = iprot.ReadI32();
							isset_first_pay_session = true;
						} else { 
							Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 3:
						if (field.Type == Thrift.Protocol.TType.I32) {
							this.First_pay_ingametime = iprot.ReadI32();
							isset_first_pay_ingametime = true;
						} else { 
							Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 4:
						// Fields 4 and 5 accept only String. A value of another type under either
						// ID is skipped rather than converted.
						if (field.Type == Thrift.Protocol.TType.String) {
							this.First_pay_screen = iprot.ReadString();
							isset_first_pay_screen = true;
						} else { 
							Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 5:
						if (field.Type == Thrift.Protocol.TType.String) {
							this.First_pay_product = iprot.ReadString();
							isset_first_pay_product = true;
						} else { 
							Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 6:
						if (field.Type == Thrift.Protocol.TType.I32) {
							this.Pay_number = iprot.ReadI32();
							isset_pay_number = true;
						} else { 
							Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 7:
						// Only Double is accepted for field 7. An amount sent as I32 or I64 is
						// skipped, and Read then throws.
						if (field.Type == Thrift.Protocol.TType.Double) {
							this.Pay_amount = iprot.ReadDouble();
							isset_pay_amount = true;
						} else { 
							Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 8:
						if (field.Type == Thrift.Protocol.TType.I64) {
							this.Pay_date = iprot.ReadI64();
							isset_pay_date = true;
						} else { 
							Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					default: 
						// Unknown IDs are skipped by their declared type, which keeps the stream
						// aligned for the next field header.
						Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
						break;
				}
				iprot.ReadFieldEnd();
			}
			iprot.ReadStructEnd();
			// The checks run in field-ID order after the struct end. The exception carries only
			// INVALID_DATA and does not name the missing field. Properties already decoded stay
			// assigned on this instance when it throws.
			if (!isset_first_pay_date) {
				throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
			}
			if (!isset_first_pay_session) {
				throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
			}
			if (!isset_first_pay_ingametime) {
				throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
			}
			if (!isset_first_pay_screen) {
				throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
			}
			if (!isset_first_pay_product) {
				throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
			}
			if (!isset_pay_number) {
				throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
			}
			if (!isset_pay_amount) {
				throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
			}
			if (!isset_pay_date) {
				throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
			}
		}

		public void Write(Thrift.Protocol.TProtocol oprot) {
			Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("BasePaymentInfo");
			oprot.WriteStructBegin(struc);
			// One TField instance is reused. Name, Type and ID are each overwritten before every
			// WriteFieldBegin, so all three must be set again for each field.
			Thrift.Protocol.TField field = new Thrift.Protocol.TField();
			field.Name = "first_pay_date";
			field.Type = Thrift.Protocol.TType.I64;
			field.ID = 1;
			oprot.WriteFieldBegin(field);
			oprot.WriteI64(this.First_pay_date);
			oprot.WriteFieldEnd();
			field.Name = "first_pay_session";
			field.Type = Thrift.Protocol.TType.I32;
			field.ID = 2;
			oprot.WriteFieldBegin(field);
			oprot.WriteI32(this.First_pay_session);
			oprot.WriteFieldEnd();
			field.Name = "first_pay_ingametime";
			field.Type = Thrift.Protocol.TType.I32;
			field.ID = 3;
			oprot.WriteFieldBegin(field);
			oprot.WriteI32(this.First_pay_ingametime);
			oprot.WriteFieldEnd();
			field.Name = "first_pay_screen";
			field.Type = Thrift.Protocol.TType.String;
			field.ID = 4;
			oprot.WriteFieldBegin(field);
			oprot.WriteString(this.First_pay_screen);
			oprot.WriteFieldEnd();
			field.Name = "first_pay_product";
			field.Type = Thrift.Protocol.TType.String;
			field.ID = 5;
			oprot.WriteFieldBegin(field);
			oprot.WriteString(this.First_pay_product);
			oprot.WriteFieldEnd();
			field.Name = "pay_number";
			field.Type = Thrift.Protocol.TType.I32;
			field.ID = 6;
			oprot.WriteFieldBegin(field);
			oprot.WriteI32(this.Pay_number);
			oprot.WriteFieldEnd();
			field.Name = "pay_amount";
			field.Type = Thrift.Protocol.TType.Double;
			field.ID = 7;
			oprot.WriteFieldBegin(field);
			oprot.WriteDouble(this.Pay_amount);
			oprot.WriteFieldEnd();
			field.Name = "pay_date";
			field.Type = Thrift.Protocol.TType.I64;
			field.ID = 8;
			oprot.WriteFieldBegin(field);
			oprot.WriteI64(this.Pay_date);
			oprot.WriteFieldEnd();
			// Without the stop marker, a reader would take the bytes that follow as another field
			// header.
			oprot.WriteFieldStop();
			oprot.WriteStructEnd();
		}

		public override string ToString() {
			System.Text.StringBuilder __sb = new System.Text.StringBuilder("BasePaymentInfo(");
			// The first separator follows the opening parenthesis directly, so the text begins
			// "BasePaymentInfo(, First_pay_date: ". Each value is appended as is, with a null
			// string adding nothing.
			__sb.Append(", First_pay_date: ");
			__sb.Append(this.First_pay_date);
			__sb.Append(", First_pay_session: ");
			__sb.Append(this.First_pay_session);
			__sb.Append(", First_pay_ingametime: ");
			__sb.Append(this.First_pay_ingametime);
			__sb.Append(", First_pay_screen: ");
			__sb.Append(this.First_pay_screen);
			__sb.Append(", First_pay_product: ");
			__sb.Append(this.First_pay_product);
			__sb.Append(", Pay_number: ");
			__sb.Append(this.Pay_number);
			__sb.Append(", Pay_amount: ");
			__sb.Append(this.Pay_amount);
			__sb.Append(", Pay_date: ");
			__sb.Append(this.Pay_date);
			__sb.Append(")");
			return __sb.ToString();
		}

	}

}
