/*
 * Bundles a signed race context, a RaceDetails struct and an opaque byte identifier, and moves
 * them over a Thrift protocol as fields 1 to 3. Nested structs are read by creating a fresh
 * instance and calling its own Read. They are written by calling their own Write between the field
 * header and footer, so their bytes sit inline in this struct's stream. Every field here is a
 * reference, so Write and ToString need each one both non-null and flagged in __isset.
 */
namespace com.cyrevex.dragracing.protocol.ladder
{
	/// <summary>
	/// Structure that carries client's request
	/// </summary>

	[System.Serializable]
	public class RaceEndRequest : Thrift.Protocol.TAbstractBase, Thrift.Protocol.TBase
	{
	  private RaceContextSigned _raceContextSigned;
	  private RaceDetails _raceDetails;
	  private byte[] _defeatedOpponentId;

	  public Isset __isset;
	  [System.Serializable]
	  public struct Isset {
	    public bool raceContextSigned;
	    public bool raceDetails;
	    public bool defeatedOpponentId;
	  }

	  public RaceEndRequest() {
	  }

	  public RaceContextSigned RaceContextSigned
	  {
	    get 
	 {
	      return _raceContextSigned;
	    }
	    set 
	 {
	      __isset.raceContextSigned = true;
	      this._raceContextSigned = value;
	    }
	  }

	  public RaceDetails RaceDetails
	  {
	    get 
	 {
	      return _raceDetails;
	    }
	    set 
	 {
	      __isset.raceDetails = true;
	      this._raceDetails = value;
	    }
	  }

	  public byte[] DefeatedOpponentId
	  {
	    get 
	 {
	      return _defeatedOpponentId;
	    }
	    set 
	 {
	      __isset.defeatedOpponentId = true;
	      this._defeatedOpponentId = value;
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
	          if (field.Type == Thrift.Protocol.TType.Struct) {
	            // A new instance replaces any earlier one. Its Read consumes the nested struct up
	            // to that struct's own Stop marker, and this loop then resumes at the next outer
	            // field.
	            RaceContextSigned = new RaceContextSigned();
	            RaceContextSigned.Read(iprot);
	          } else { 
	            Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
	          }
	          break;
	        case 2:
	          if (field.Type == Thrift.Protocol.TType.Struct) {
	            RaceDetails = new RaceDetails();
	            RaceDetails.Read(iprot);
	          } else { 
	            Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
	          }
	          break;
	        case 3:
	          if (field.Type == Thrift.Protocol.TType.String) {
	            // The identifier arrives as binary under the String wire type and is kept as raw
	            // bytes.
	            DefeatedOpponentId = iprot.ReadBinary();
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
	    Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("RaceEndRequest");
	    oprot.WriteStructBegin(struc);
	    Thrift.Protocol.TField field = new Thrift.Protocol.TField();
	    // A flagged but null RaceContextSigned is dropped here, so a reader sees field 1 absent
	    // and its flag off.
	    if (RaceContextSigned != null && __isset.raceContextSigned) {
	      field.Name = "raceContextSigned";
	      field.Type = Thrift.Protocol.TType.Struct;
	      field.ID = 1;
	      oprot.WriteFieldBegin(field);
	      RaceContextSigned.Write(oprot);
	      oprot.WriteFieldEnd();
	    }
	    if (RaceDetails != null && __isset.raceDetails) {
	      field.Name = "raceDetails";
	      field.Type = Thrift.Protocol.TType.Struct;
	      field.ID = 2;
	      oprot.WriteFieldBegin(field);
	      // RaceDetails writes its own header, fields and Stop marker, and WriteFieldEnd must
	      // follow only after that nested struct is complete.
	      RaceDetails.Write(oprot);
	      oprot.WriteFieldEnd();
	    }
	    if (DefeatedOpponentId != null && __isset.defeatedOpponentId) {
	      field.Name = "defeatedOpponentId";
	      field.Type = Thrift.Protocol.TType.String;
	      field.ID = 3;
	      oprot.WriteFieldBegin(field);
	      oprot.WriteBinary(DefeatedOpponentId);
	      oprot.WriteFieldEnd();
	    }
	    oprot.WriteFieldStop();
	    oprot.WriteStructEnd();
	  }

	  public override string ToString() {
	    System.Text.StringBuilder __sb = new System.Text.StringBuilder("RaceEndRequest(");
	    bool __first = true;
	    if (RaceContextSigned != null && __isset.raceContextSigned) {
	      if(!__first) { __sb.Append(", "); }
	      __first = false;
	      __sb.Append("RaceContextSigned: ");
	      __sb.Append(RaceContextSigned== null ? "<null>" : RaceContextSigned.ToString());
	    }
	    if (RaceDetails != null && __isset.raceDetails) {
	      if(!__first) { __sb.Append(", "); }
	      __first = false;
	      __sb.Append("RaceDetails: ");
	      __sb.Append(RaceDetails== null ? "<null>" : RaceDetails.ToString());
	    }
	    if (DefeatedOpponentId != null && __isset.defeatedOpponentId) {
	      if(!__first) { __sb.Append(", "); }
	      __first = false;
	      __sb.Append("DefeatedOpponentId: ");
	      // Appending the byte array adds its type name, not the identifier bytes.
	      __sb.Append(DefeatedOpponentId);
	    }
	    __sb.Append(")");
	    return __sb.ToString();
	  }

	}
}
