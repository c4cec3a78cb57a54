/*
 * Describes a booster with five required values and three optional ones, and serializes it over a
 * Thrift protocol. Owned, RacesNum and UsagesNum are optional; their setters raise a matching flag
 * in the public __isset struct, and Write, Read and ToString consult those flags. Read requires
 * fields 1 to 5 and tracks them in locals, while fields 6 to 8 raise their flags only through the
 * property setters. Because the default constructor raises all three flags, an instance writes
 * every optional field unless a caller clears a flag directly on __isset.
 */
namespace NetworkModel {
	using System;
	[Serializable]
	public class BoosterInfo : Thrift.Protocol.TAbstractBase, Thrift.Protocol.TBase {
		/// <summary>
		/// Sets the backing fields and flags directly rather than through the setters; the effect
		/// is the same, giving false, 0 and 0, all marked present.
		/// </summary>
		public BoosterInfo() {
			this._owned = false;
			this.__isset.owned = true;
			this._racesNum = 0;
			this.__isset.racesNum = true;
			this._usagesNum = 0;
			this.__isset.usagesNum = true;
		}

		/// <summary>
		/// The optional values are not parameters, so they keep the defaults and raised flags from
		/// the chained constructor.
		/// </summary>
		public BoosterInfo(int id, int items, double timeLeft, long startTime, double duration) : this() {
			this.Id = id;
			this.Items = items;
			this.TimeLeft = timeLeft;
			this.StartTime = startTime;
			this.Duration = duration;
		}

		public int Id { get; set; }

		public int Items { get; set; }

		public double TimeLeft { get; set; }

		public long StartTime { get; set; }

		public double Duration { get; set; }

		private bool _owned;
		/// <summary>
		/// Assigning any value, even false, marks the field present; no setter path clears the
		/// flag.
		/// </summary>
		public bool Owned
		{
			get {
				return _owned;
			}
			set {
				__isset.owned = true;
				this._owned = value;
			}
		}

		private int _racesNum;
		public int RacesNum
		{
			get {
				return _racesNum;
			}
			set {
				__isset.racesNum = true;
				this._racesNum = value;
			}
		}

		private int _usagesNum;
		public int UsagesNum
		{
			get {
				return _usagesNum;
			}
			set {
				__isset.usagesNum = true;
				this._usagesNum = value;
			}
		}

		/// <summary>
		/// Isset is a struct held in a public field, so a flag can be changed in place, as in
		/// __isset.owned = false, which hides that field from Write and ToString without touching
		/// the stored value.
		/// </summary>
		[Serializable]
		public struct Isset {
			public bool owned;
			public bool racesNum;
			public bool usagesNum;
		}

		public Isset __isset;
		/// <summary>
		/// Only the five required fields are checked at the end. An optional field missing from the
		/// stream leaves its value and its flag as they were before Read. On a freshly constructed
		/// instance that flag stays true, so Write later sends the default value as if it had been
		/// received.
		/// </summary>
		public void Read(Thrift.Protocol.TProtocol iprot) {
			bool isset_id = false;
			bool isset_items = false;
			bool isset_timeLeft = false;
			bool isset_startTime = false;
			bool isset_duration = false;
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
						if (field.Type == Thrift.Protocol.TType.I32) {
							Id = iprot.ReadI32();
							isset_id = true;
						} else { 
							Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 2:
						if (field.Type == Thrift.Protocol.TType.I32) {
							Items = iprot.ReadI32();
							isset_items = true;
						} else { 
							Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 3:
						// TimeLeft must arrive as Double; an I64 or I32 sent for it is skipped and
						// then fails the required check, and the same holds for Duration.
						if (field.Type == Thrift.Protocol.TType.Double) {
							TimeLeft = iprot.ReadDouble();
							isset_timeLeft = true;
						} else { 
							Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 4:
						if (field.Type == Thrift.Protocol.TType.I64) {
							StartTime = iprot.ReadI64();
							isset_startTime = true;
						} else { 
							Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 5:
						if (field.Type == Thrift.Protocol.TType.Double) {
							Duration = iprot.ReadDouble();
							isset_duration = true;
						} else { 
							Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					// Optional fields are assigned through the properties so that the setter
					// raises the flag; no local tracks them, and their absence never throws.
					case 6:
						if (field.Type == Thrift.Protocol.TType.Bool) {
							Owned = iprot.ReadBool();
						} else { 
							Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 7:
						if (field.Type == Thrift.Protocol.TType.I32) {
							RacesNum = iprot.ReadI32();
						} else { 
							Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 8:
						if (field.Type == Thrift.Protocol.TType.I32) {
							UsagesNum = iprot.ReadI32();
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
			// The struct end is read before validation, so the stream is left after this struct
			// whether or not an exception follows.
			iprot.ReadStructEnd();
			if (!isset_id)
				throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
			if (!isset_items)
				throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
			if (!isset_timeLeft)
				throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
			if (!isset_startTime)
				throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
			if (!isset_duration)
				throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
		}

		/// <summary>
		/// Fields 1 to 5 are always written; fields 6 to 8 are written only when their flag is set,
		/// in ascending ID order.
		/// </summary>
		public void Write(Thrift.Protocol.TProtocol oprot) {
			Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("BoosterInfo");
			oprot.WriteStructBegin(struc);
			Thrift.Protocol.TField field = new Thrift.Protocol.TField();
			field.Name = "id";
			field.Type = Thrift.Protocol.TType.I32;
			field.ID = 1;
			oprot.WriteFieldBegin(field);
			oprot.WriteI32(Id);
			oprot.WriteFieldEnd();
			field.Name = "items";
			field.Type = Thrift.Protocol.TType.I32;
			field.ID = 2;
			oprot.WriteFieldBegin(field);
			oprot.WriteI32(Items);
			oprot.WriteFieldEnd();
			field.Name = "timeLeft";
			field.Type = Thrift.Protocol.TType.Double;
			field.ID = 3;
			oprot.WriteFieldBegin(field);
			oprot.WriteDouble(TimeLeft);
			oprot.WriteFieldEnd();
			field.Name = "startTime";
			field.Type = Thrift.Protocol.TType.I64;
			field.ID = 4;
			oprot.WriteFieldBegin(field);
			oprot.WriteI64(StartTime);
			oprot.WriteFieldEnd();
			field.Name = "duration";
			field.Type = Thrift.Protocol.TType.Double;
			field.ID = 5;
			oprot.WriteFieldBegin(field);
			oprot.WriteDouble(Duration);
			oprot.WriteFieldEnd();
			// A cleared flag leaves the field out entirely rather than writing its stored value.
			if (__isset.owned)
			{
				field.Name = "owned";
				field.Type = Thrift.Protocol.TType.Bool;
				field.ID = 6;
				oprot.WriteFieldBegin(field);
				oprot.WriteBool(Owned);
				oprot.WriteFieldEnd();
			}
			if (__isset.racesNum)
			{
				field.Name = "racesNum";
				field.Type = Thrift.Protocol.TType.I32;
				field.ID = 7;
				oprot.WriteFieldBegin(field);
				oprot.WriteI32(RacesNum);
				oprot.WriteFieldEnd();
			}
			if (__isset.usagesNum)
			{
				field.Name = "usagesNum";
				field.Type = Thrift.Protocol.TType.I32;
				field.ID = 8;
				oprot.WriteFieldBegin(field);
				oprot.WriteI32(UsagesNum);
				oprot.WriteFieldEnd();
			}
			oprot.WriteFieldStop();
			oprot.WriteStructEnd();
		}

		/// <summary>
		/// Optional values appear only when flagged, so the text lists the same optional fields
		/// that Write would send.
		/// </summary>
		public override string ToString() {
			System.Text.StringBuilder __sb = new System.Text.StringBuilder("BoosterInfo(");
			__sb.Append(", Id: ");
			__sb.Append(Id);
			__sb.Append(", Items: ");
			__sb.Append(Items);
			__sb.Append(", TimeLeft: ");
			__sb.Append(TimeLeft);
			__sb.Append(", StartTime: ");
			__sb.Append(StartTime);
			__sb.Append(", Duration: ");
			__sb.Append(Duration);
			if (__isset.owned)
			{
				__sb.Append(", Owned: ");
				__sb.Append(Owned);
			}
			if (__isset.racesNum)
			{
				__sb.Append(", RacesNum: ");
				__sb.Append(RacesNum);
			}
			if (__isset.usagesNum)
			{
				__sb.Append(", UsagesNum: ");
				__sb.Append(UsagesNum);
			}
			__sb.Append(")");
			return __sb.ToString();
		}
	}
}
