/*
 * Holds two required int counts, Received and Bought, as Thrift fields 1 and 2. Read throws
 * TProtocolException with INVALID_DATA unless both arrive as I32, and Write always emits both.
 * ExtProfile uses it for Total_premium and Total_common.
 */
namespace com.selsario.analytics {
	[System.Serializable]
	public class Currency : Thrift.Protocol.TAbstractBase, Thrift.Protocol.TBase {

		public int Received { get; set; }

		public int Bought { get; set; }

		public Currency() {
		}

		public Currency(int received, int bought) : this() {
			this.Received = received;
			this.Bought = bought;
		}

		public void Read(Thrift.Protocol.TProtocol iprot) {
			// If field 2 comes as I64, it is skipped and isset_bought stays false, so the check
			// after the loop throws.
			bool isset_received = false;
			bool isset_bought = false;
			iprot.ReadStructBegin();
			while (true) {
				Thrift.Protocol.TField field = iprot.ReadFieldBegin();
				if (field.Type == Thrift.Protocol.TType.Stop) {
					break;
				}
				switch (field.ID) {
					case 1:
						if (field.Type == Thrift.Protocol.TType.I32) {
							this.Received = iprot.ReadI32();
							isset_received = true;
						} else { 
							Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 2:
						if (field.Type == Thrift.Protocol.TType.I32) {
							this.Bought = iprot.ReadI32();
							isset_bought = true;
						} else { 
							Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					// Unknown IDs are skipped by type and do not affect either flag.
					default: 
						Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
						break;
				}
				iprot.ReadFieldEnd();
			}
			iprot.ReadStructEnd();
			if (!isset_received) {
				throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
			}
			if (!isset_bought) {
				throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
			}
		}

		public void Write(Thrift.Protocol.TProtocol oprot) {
			Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("Currency");
			oprot.WriteStructBegin(struc);
			// The same TField is refilled for field 2, so Name, Type and ID must all be reset
			// before WriteFieldBegin.
			Thrift.Protocol.TField field = new Thrift.Protocol.TField();
			field.Name = "received";
			field.Type = Thrift.Protocol.TType.I32;
			field.ID = 1;
			oprot.WriteFieldBegin(field);
			oprot.WriteI32(this.Received);
			oprot.WriteFieldEnd();
			field.Name = "bought";
			field.Type = Thrift.Protocol.TType.I32;
			field.ID = 2;
			oprot.WriteFieldBegin(field);
			oprot.WriteI32(this.Bought);
			oprot.WriteFieldEnd();
			oprot.WriteFieldStop();
			oprot.WriteStructEnd();
		}

		public override string ToString() {
			System.Text.StringBuilder __sb = new System.Text.StringBuilder("Currency(");
			// new Currency(5, 3).ToString() yields "Currency(, Received: 5, Bought: 3)", because
			// the first separator follows the opening parenthesis.
			__sb.Append(", Received: ");
			__sb.Append(this.Received);
			__sb.Append(", Bought: ");
			__sb.Append(this.Bought);
			__sb.Append(")");
			return __sb.ToString();
		}

	}

}
