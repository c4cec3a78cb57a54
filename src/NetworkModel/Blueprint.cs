/*
 * Carries a car string and two part counts across a Thrift protocol, with all three fields
 * required. Write sends them as field IDs 1 to 3, and Read matches incoming fields by those IDs,
 * so the two methods must change together if a field is added or renumbered. Read throws when any
 * of the three did not arrive with its expected wire type.
 */
namespace NetworkModel {
	using System;
	[Serializable]
	public class Blueprint : Thrift.Protocol.TAbstractBase, Thrift.Protocol.TBase {
		/// <summary>
		/// Car is left null here while both counts start at 0.
		/// </summary>
		public Blueprint() {
			this.StreetParts = 0;
			this.RaceParts = 0;
		}

		public Blueprint(string car, int streetParts, int raceParts) : this() {
			this.Car = car;
			this.StreetParts = streetParts;
			this.RaceParts = raceParts;
		}

		public string Car { get; set; }

		public int StreetParts { get; set; }

		public int RaceParts { get; set; }

		/// <summary>
		/// Presence is tracked in locals, so an empty string sent for Car counts as present, while
		/// a Car that never arrives makes Read throw after ReadStructEnd.
		/// </summary>
		public void Read(Thrift.Protocol.TProtocol iprot) {
			bool isset_car = false;
			bool isset_streetParts = false;
			bool isset_raceParts = false;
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
						// Field 1 sent as anything but a string is skipped, leaving isset_car
						// false and triggering the exception after the loop.
						if (field.Type == Thrift.Protocol.TType.String) {
							Car = iprot.ReadString();
							isset_car = true;
						} else { 
							Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 2:
						if (field.Type == Thrift.Protocol.TType.I32) {
							StreetParts = iprot.ReadI32();
							isset_streetParts = true;
						} else { 
							Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 3:
						if (field.Type == Thrift.Protocol.TType.I32) {
							RaceParts = iprot.ReadI32();
							isset_raceParts = true;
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
			if (!isset_car)
				throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
			if (!isset_streetParts)
				throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
			if (!isset_raceParts)
				throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
		}

		/// <summary>
		/// Every field is written each time, including zero counts, because the reader demands all
		/// three.
		/// </summary>
		public void Write(Thrift.Protocol.TProtocol oprot) {
			Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("Blueprint");
			oprot.WriteStructBegin(struc);
			Thrift.Protocol.TField field = new Thrift.Protocol.TField();
			field.Name = "car";
			field.Type = Thrift.Protocol.TType.String;
			field.ID = 1;
			oprot.WriteFieldBegin(field);
			oprot.WriteString(Car);
			oprot.WriteFieldEnd();
			field.Name = "streetParts";
			field.Type = Thrift.Protocol.TType.I32;
			field.ID = 2;
			oprot.WriteFieldBegin(field);
			oprot.WriteI32(StreetParts);
			oprot.WriteFieldEnd();
			field.Name = "raceParts";
			field.Type = Thrift.Protocol.TType.I32;
			field.ID = 3;
			oprot.WriteFieldBegin(field);
			oprot.WriteI32(RaceParts);
			oprot.WriteFieldEnd();
			oprot.WriteFieldStop();
			oprot.WriteStructEnd();
		}

		/// <summary>
		/// A null Car adds no text, since StringBuilder.Append with a null string appends nothing.
		/// </summary>
		public override string ToString() {
			System.Text.StringBuilder __sb = new System.Text.StringBuilder("Blueprint(");
			__sb.Append(", Car: ");
			__sb.Append(Car);
			__sb.Append(", StreetParts: ");
			__sb.Append(StreetParts);
			__sb.Append(", RaceParts: ");
			__sb.Append(RaceParts);
			__sb.Append(")");
			return __sb.ToString();
		}
	}
}
