/*
 * Holds four optional race fields: a 32-bit millisecond count, an opaque byte payload, a 64-bit
 * value and a country code string, exchanged over a Thrift protocol as fields 1 to 4. Property
 * setters flag presence in __isset. Write and ToString include the int and long fields whenever
 * they are flagged, and the array and string only when they are also non-null. Read sets the same
 * flags through the setters for each field whose wire type matches.
 */
namespace com.cyrevex.dragracing.protocol.ladder
{
	[System.Serializable]
	public class RaceDetails : Thrift.Protocol.TAbstractBase, Thrift.Protocol.TBase
	{
	  private int _raceTimeInMillis;
	  private byte[] _payload;
	  private long _timeCreated;
	  private string _countryCode;

	  /// <summary>
	  /// A RaceTimeInMillis of 0 that was set on purpose is flagged and written, while an unset one
	  /// is omitted. Both read back as 0 and can be told apart only by the flag.
	  /// </summary>
	  public Isset __isset;
	  [System.Serializable]
	  public struct Isset {
	    public bool raceTimeInMillis;
	    public bool payload;
	    public bool timeCreated;
	    public bool countryCode;
	  }

	  public RaceDetails() {
	  }

	  public int RaceTimeInMillis
	  {
	    get 
	 {
	      return _raceTimeInMillis;
	    }
	    set 
	 {
	      __isset.raceTimeInMillis = true;
	      this._raceTimeInMillis = value;
	    }
	  }

	  public byte[] Payload
	  {
	    get 
	 {
	      return _payload;
	    }
	    set 
	 {
	      __isset.payload = true;
	      this._payload = value;
	    }
	  }

	  public long TimeCreated
	  {
	    get 
	 {
	      return _timeCreated;
	    }
	    set 
	 {
	      __isset.timeCreated = true;
	      this._timeCreated = value;
	    }
	  }

	  public string CountryCode
	  {
	    get 
	 {
	      return _countryCode;
	    }
	    set 
	 {
	      __isset.countryCode = true;
	      this._countryCode = value;
	    }
	  }

	  public void Read (Thrift.Protocol.TProtocol iprot)
	  {
	    iprot.ReadStructBegin();
	    while (true)
	    {
	      Thrift.Protocol.TField field = iprot.ReadFieldBegin();
	      if (field.Type == Thrift.Protocol.TType.Stop) { 
	        break;
	      }
	      // Wire types are fixed per field: I32 for 1, String for 2, I64 for 3 and String for 4. A
	      // mismatched type on read skips the field and leaves it unchanged.
	      switch (field.ID)
	      {
	        case 1:
	          if (field.Type == Thrift.Protocol.TType.I32) {
	            RaceTimeInMillis = iprot.ReadI32();
	          } else { 
	            Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
	          }
	          break;
	        case 2:
	          if (field.Type == Thrift.Protocol.TType.String) {
	            // Payload and CountryCode share the String wire type. ReadBinary keeps raw bytes,
	            // while ReadString decodes text, so the choice of call decides how the same wire
	            // bytes are interpreted.
	            Payload = iprot.ReadBinary();
	          } else { 
	            Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
	          }
	          break;
	        case 3:
	          if (field.Type == Thrift.Protocol.TType.I64) {
	            TimeCreated = iprot.ReadI64();
	          } else { 
	            Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
	          }
	          break;
	        case 4:
	          if (field.Type == Thrift.Protocol.TType.String) {
	            CountryCode = iprot.ReadString();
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
	  }

	  public void Write(Thrift.Protocol.TProtocol oprot) {
	    Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("RaceDetails");
	    oprot.WriteStructBegin(struc);
	    Thrift.Protocol.TField field = new Thrift.Protocol.TField();
	    // Fields are written in ascending ID order. Read accepts any order, so this order only
	    // keeps the output bytes consistent.
	    if (__isset.raceTimeInMillis) {
	      field.Name = "raceTimeInMillis";
	      field.Type = Thrift.Protocol.TType.I32;
	      field.ID = 1;
	      oprot.WriteFieldBegin(field);
	      oprot.WriteI32(RaceTimeInMillis);
	      oprot.WriteFieldEnd();
	    }
	    if (Payload != null && __isset.payload) {
	      field.Name = "payload";
	      field.Type = Thrift.Protocol.TType.String;
	      field.ID = 2;
	      oprot.WriteFieldBegin(field);
	      oprot.WriteBinary(Payload);
	      oprot.WriteFieldEnd();
	    }
	    if (__isset.timeCreated) {
	      field.Name = "timeCreated";
	      field.Type = Thrift.Protocol.TType.I64;
	      field.ID = 3;
	      oprot.WriteFieldBegin(field);
	      oprot.WriteI64(TimeCreated);
	      oprot.WriteFieldEnd();
	    }
	    // A null CountryCode is omitted even when flagged, while an empty string is written as a
	    // zero-length string.
	    if (CountryCode != null && __isset.countryCode) {
	      field.Name = "countryCode";
	      field.Type = Thrift.Protocol.TType.String;
	      field.ID = 4;
	      oprot.WriteFieldBegin(field);
	      oprot.WriteString(CountryCode);
	      oprot.WriteFieldEnd();
	    }
	    oprot.WriteFieldStop();
	    oprot.WriteStructEnd();
	  }

	  public override string ToString() {
	    System.Text.StringBuilder __sb = new System.Text.StringBuilder("RaceDetails(");
	    bool __first = true;
	    // With RaceTimeInMillis = 9876 and CountryCode = "US" set, the text is
	    // "RaceDetails(RaceTimeInMillis: 9876, CountryCode: US)".
	    if (__isset.raceTimeInMillis) {
	      if(!__first) { __sb.Append(", "); }
	      __first = false;
	      __sb.Append("RaceTimeInMillis: ");
	      __sb.Append(RaceTimeInMillis);
	    }
	    if (Payload != null && __isset.payload) {
	      if(!__first) { __sb.Append(", "); }
	      __first = false;
	      __sb.Append("Payload: ");
	      // Appending the byte array adds its type name, not the payload bytes.
	      __sb.Append(Payload);
	    }
	    if (__isset.timeCreated) {
	      if(!__first) { __sb.Append(", "); }
	      __first = false;
	      __sb.Append("TimeCreated: ");
	      __sb.Append(TimeCreated);
	    }
	    if (CountryCode != null && __isset.countryCode) {
	      if(!__first) { __sb.Append(", "); }
	      __first = false;
	      __sb.Append("CountryCode: ");
	      __sb.Append(CountryCode);
	    }
	    __sb.Append(")");
	    return __sb.ToString();
	  }

	}
}
