/*
 * Holds a required int Id, string Top_car and int Top_car_rating, and reads and writes them as
 * Thrift fields 1 to 3. Read takes the fields in any order. It throws TProtocolException with
 * INVALID_DATA after the stop marker if any field is missing or had the wrong wire type. Write
 * always emits all three. ExtProfile uses it as the element type of its ByClass list and decodes
 * each element with this Read.
 */
namespace com.selsario.analytics {
	[System.Serializable]
	public class ClassInfo : Thrift.Protocol.TAbstractBase, Thrift.Protocol.TBase {

		public int Id { get; set; }

		public string Top_car { get; set; }

		public int Top_car_rating { get; set; }

		public ClassInfo() {
		}

		public ClassInfo(int id, string top_car, int top_car_rating) : this() {
			this.Id = id;
			this.Top_car = top_car;
			this.Top_car_rating = top_car_rating;
		}

		public void Read(Thrift.Protocol.TProtocol iprot) {
			// Each flag turns true only when its ID arrives with the expected type: I32 for IDs 1
			// and 3, String for ID 2.
			bool isset_id = false;
			bool isset_top_car = false;
			bool isset_top_car_rating = false;
			iprot.ReadStructBegin();
			while (true) {
				Thrift.Protocol.TField field = iprot.ReadFieldBegin();
				if (field.Type == Thrift.Protocol.TType.Stop) {
					break;
				}
				switch (field.ID) {
					case 1:
						if (field.Type == Thrift.Protocol.TType.I32) {
							this.Id = iprot.ReadI32();
							isset_id = true;
						} else { 
							Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 2:
						if (field.Type == Thrift.Protocol.TType.String) {
							this.Top_car = iprot.ReadString();
							isset_top_car = true;
						} else { 
							Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 3:
						if (field.Type == Thrift.Protocol.TType.I32) {
							this.Top_car_rating = iprot.ReadI32();
							isset_top_car_rating = true;
						} else { 
							Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					// Unknown IDs are skipped by type, so extra fields in the data do not break
					// the read.
					default: 
						Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
						break;
				}
				iprot.ReadFieldEnd();
			}
			iprot.ReadStructEnd();
			// Values decoded before a throw stay set on this instance.
			if (!isset_id) {
				throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
			}
			if (!isset_top_car) {
				throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
			}
			if (!isset_top_car_rating) {
				throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
			}
		}

		public void Write(Thrift.Protocol.TProtocol oprot) {
			Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("ClassInfo");
			oprot.WriteStructBegin(struc);
			// The single TField is refilled before each WriteFieldBegin. Output is always in ID
			// order 1, 2, 3, while Read does not rely on that order.
			Thrift.Protocol.TField field = new Thrift.Protocol.TField();
			field.Name = "id";
			field.Type = Thrift.Protocol.TType.I32;
			field.ID = 1;
			oprot.WriteFieldBegin(field);
			oprot.WriteI32(this.Id);
			oprot.WriteFieldEnd();
			field.Name = "top_car";
			field.Type = Thrift.Protocol.TType.String;
			field.ID = 2;
			oprot.WriteFieldBegin(field);
			oprot.WriteString(this.Top_car);
			oprot.WriteFieldEnd();
			field.Name = "top_car_rating";
			field.Type = Thrift.Protocol.TType.I32;
			field.ID = 3;
			oprot.WriteFieldBegin(field);
			oprot.WriteI32(this.Top_car_rating);
			oprot.WriteFieldEnd();
			oprot.WriteFieldStop();
			oprot.WriteStructEnd();
		}

		public override string ToString() {
			System.Text.StringBuilder __sb = new System.Text.StringBuilder("ClassInfo(");
			// For Id 7 and Top_car_rating 3, the numbers appear as "Id: 7" and "Top_car_rating:
			// 3", after a leading ", " that follows "ClassInfo(".
			__sb.Append(", Id: ");
			__sb.Append(this.Id);
			__sb.Append(", Top_car: ");
			__sb.Append(this.Top_car);
			__sb.Append(", Top_car_rating: ");
			__sb.Append(this.Top_car_rating);
			__sb.Append(")");
			return __sb.ToString();
		}

	}

}
