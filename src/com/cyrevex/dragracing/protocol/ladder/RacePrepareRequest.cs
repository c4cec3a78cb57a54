/*
 * Wraps a single optional PlayerId struct as field 1 and moves it over a Thrift protocol. Setting
 * PlayerId flags it in __isset. Write and ToString include it only when it is flagged and
 * non-null, and Read sets it through the setter when field 1 arrives as a Struct.
 */
namespace com.cyrevex.dragracing.protocol.ladder
{
	/// <summary>
	/// Structure that carries client's request
	/// </summary>

	[System.Serializable]
	public class RacePrepareRequest : Thrift.Protocol.TAbstractBase, Thrift.Protocol.TBase
	{
	  private com.cyrevex.dragracing.protocol.common.PlayerId _playerId;

	  public Isset __isset;
	  [System.Serializable]
	  public struct Isset {
	    public bool playerId;
	  }

	  public RacePrepareRequest() {
	  }

	  public com.cyrevex.dragracing.protocol.common.PlayerId PlayerId
	  {
	    get 
	 {
	      return _playerId;
	    }
	    set 
	 {
	      __isset.playerId = true;
	      this._playerId = value;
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
	      // Anything other than ID 1 with the Struct type is skipped, so an empty struct, which is
	      // just a Stop marker, leaves PlayerId null with its flag off.
	      switch (field.ID)
	      {
	        case 1:
	          if (field.Type == Thrift.Protocol.TType.Struct) {
	            PlayerId = new com.cyrevex.dragracing.protocol.common.PlayerId();
	            PlayerId.Read(iprot);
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
	    Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("RacePrepareRequest");
	    oprot.WriteStructBegin(struc);
	    Thrift.Protocol.TField field = new Thrift.Protocol.TField();
	    // Without a flagged, non-null PlayerId, only the Stop marker is written, producing an
	    // empty struct.
	    if (PlayerId != null && __isset.playerId) {
	      field.Name = "playerId";
	      field.Type = Thrift.Protocol.TType.Struct;
	      field.ID = 1;
	      oprot.WriteFieldBegin(field);
	      PlayerId.Write(oprot);
	      oprot.WriteFieldEnd();
	    }
	    oprot.WriteFieldStop();
	    oprot.WriteStructEnd();
	  }

	  public override string ToString() {
	    System.Text.StringBuilder __sb = new System.Text.StringBuilder("RacePrepareRequest(");
	    // With no PlayerId, the text is just "RacePrepareRequest()".
	    bool __first = true;
	    if (PlayerId != null && __isset.playerId) {
	      if(!__first) { __sb.Append(", "); }
	      __first = false;
	      __sb.Append("PlayerId: ");
	      __sb.Append(PlayerId== null ? "<null>" : PlayerId.ToString());
	    }
	    __sb.Append(")");
	    return __sb.ToString();
	  }

	}
}
