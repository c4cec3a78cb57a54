/*
 * Pairs two opaque byte arrays, a serialized race context and its signature, and moves them to and
 * from a Thrift protocol as fields 1 and 2. Setters mark presence in __isset, Write emits each
 * array only when it is non-null and marked, and Read fills them back through the same setters.
 * The type neither parses nor checks the bytes; they pass through unchanged.
 */
namespace com.cyrevex.dragracing.protocol.ladder
{
	/// <summary>
	/// raceContext - serialized RaceContext
	/// signature - server signature for serialized RaceContext
	/// </summary>

	[System.Serializable]
	public class RaceContextSigned : Thrift.Protocol.TAbstractBase, Thrift.Protocol.TBase
	{
	  private byte[] _raceContext;
	  private byte[] _signature;

	  public Isset __isset;
	  [System.Serializable]
	  public struct Isset {
	    public bool raceContext;
	    public bool signature;
	  }

	  public RaceContextSigned() {
	  }

	  public byte[] RaceContext
	  {
	    get 
	 {
	      return _raceContext;
	    }
	    set 
	 {
	      __isset.raceContext = true;
	      this._raceContext = value;
	    }
	  }

	  public byte[] Signature
	  {
	    get 
	 {
	      return _signature;
	    }
	    set 
	 {
	      __isset.signature = true;
	      this._signature = value;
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
	      switch (field.ID)
	      {
	        case 1:
	          // Binary values travel under Thrift's String wire type, so the check is for String
	          // and the value is read with ReadBinary as raw bytes.
	          if (field.Type == Thrift.Protocol.TType.String) {
	            RaceContext = iprot.ReadBinary();
	          } else { 
	            Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
	          }
	          break;
	        case 2:
	          if (field.Type == Thrift.Protocol.TType.String) {
	            Signature = iprot.ReadBinary();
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
	    Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("RaceContextSigned");
	    oprot.WriteStructBegin(struc);
	    Thrift.Protocol.TField field = new Thrift.Protocol.TField();
	    // An empty array is still written, as a zero-length binary value. Only null or unmarked
	    // arrays are left out.
	    if (RaceContext != null && __isset.raceContext) {
	      field.Name = "raceContext";
	      field.Type = Thrift.Protocol.TType.String;
	      field.ID = 1;
	      oprot.WriteFieldBegin(field);
	      oprot.WriteBinary(RaceContext);
	      oprot.WriteFieldEnd();
	    }
	    if (Signature != null && __isset.signature) {
	      field.Name = "signature";
	      field.Type = Thrift.Protocol.TType.String;
	      field.ID = 2;
	      oprot.WriteFieldBegin(field);
	      oprot.WriteBinary(Signature);
	      oprot.WriteFieldEnd();
	    }
	    oprot.WriteFieldStop();
	    oprot.WriteStructEnd();
	  }

	  public override string ToString() {
	    System.Text.StringBuilder __sb = new System.Text.StringBuilder("RaceContextSigned(");
	    bool __first = true;
	    if (RaceContext != null && __isset.raceContext) {
	      if(!__first) { __sb.Append(", "); }
	      __first = false;
	      __sb.Append("RaceContext: ");
	      // StringBuilder.Append on a byte array takes the object overload and adds the array's
	      // type name, not its bytes, so neither array's contents appear in this text.
	      __sb.Append(RaceContext);
	    }
	    if (Signature != null && __isset.signature) {
	      if(!__first) { __sb.Append(", "); }
	      __first = false;
	      __sb.Append("Signature: ");
	      __sb.Append(Signature);
	    }
	    __sb.Append(")");
	    return __sb.ToString();
	  }

	}
}
