/*
 * Carries a signed race context and a Player struct as fields 1 and 2 over a Thrift protocol. Both
 * are references, so Write and ToString include each only when it is non-null and flagged in
 * __isset. Read creates fresh instances and lets each nested Read consume its own bytes up to its
 * Stop marker before this loop continues.
 */
namespace com.cyrevex.dragracing.protocol.ladder
{
	/// <summary>
	/// Structure that carries server's response
	/// </summary>

	[System.Serializable]
	public class RacePrepareResponse : Thrift.Protocol.TAbstractBase, Thrift.Protocol.TBase
	{
	  private RaceContextSigned _raceContextSigned;
	  private Player _player;

	  /// <summary>
	  /// Setting either property, even to null, turns its flag on and it stays on; Write still
	  /// omits a null value.
	  /// </summary>
	  public Isset __isset;
	  [System.Serializable]
	  public struct Isset {
	    public bool raceContextSigned;
	    public bool player;
	  }

	  public RacePrepareResponse() {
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

	  public Player Player
	  {
	    get 
	 {
	      return _player;
	    }
	    set 
	 {
	      __isset.player = true;
	      this._player = value;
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
	      // Matching needs both the ID and the Struct wire type. A field 1 sent as another type is
	      // skipped, leaving RaceContextSigned as it was.
	      switch (field.ID)
	      {
	        case 1:
	          if (field.Type == Thrift.Protocol.TType.Struct) {
	            RaceContextSigned = new RaceContextSigned();
	            RaceContextSigned.Read(iprot);
	          } else { 
	            Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
	          }
	          break;
	        case 2:
	          if (field.Type == Thrift.Protocol.TType.Struct) {
	            Player = new Player();
	            Player.Read(iprot);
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
	    Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("RacePrepareResponse");
	    oprot.WriteStructBegin(struc);
	    Thrift.Protocol.TField field = new Thrift.Protocol.TField();
	    // Fields are emitted in ID order. A response with neither field set is just the struct
	    // header and the Stop marker.
	    if (RaceContextSigned != null && __isset.raceContextSigned) {
	      field.Name = "raceContextSigned";
	      field.Type = Thrift.Protocol.TType.Struct;
	      field.ID = 1;
	      oprot.WriteFieldBegin(field);
	      RaceContextSigned.Write(oprot);
	      oprot.WriteFieldEnd();
	    }
	    if (Player != null && __isset.player) {
	      field.Name = "player";
	      field.Type = Thrift.Protocol.TType.Struct;
	      field.ID = 2;
	      oprot.WriteFieldBegin(field);
	      Player.Write(oprot);
	      oprot.WriteFieldEnd();
	    }
	    oprot.WriteFieldStop();
	    oprot.WriteStructEnd();
	  }

	  public override string ToString() {
	    System.Text.StringBuilder __sb = new System.Text.StringBuilder("RacePrepareResponse(");
	    bool __first = true;
	    // With only Player set, __first keeps a leading comma out of the output, giving
	    // "RacePrepareResponse(Player: " plus Player's text and ")".
	    if (RaceContextSigned != null && __isset.raceContextSigned) {
	      if(!__first) { __sb.Append(", "); }
	      __first = false;
	      __sb.Append("RaceContextSigned: ");
	      __sb.Append(RaceContextSigned== null ? "<null>" : RaceContextSigned.ToString());
	    }
	    if (Player != null && __isset.player) {
	      if(!__first) { __sb.Append(", "); }
	      __first = false;
	      __sb.Append("Player: ");
	      __sb.Append(Player== null ? "<null>" : Player.ToString());
	    }
	    __sb.Append(")");
	    return __sb.ToString();
	  }

	}
}
