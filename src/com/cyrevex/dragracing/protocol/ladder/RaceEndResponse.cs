/*
 * Carries an integer reward, a signed race context and a Player struct over a Thrift protocol as
 * fields 1 to 3. Setters mark fields in __isset. Write emits RaceReward whenever it is flagged,
 * and emits the two structs only when they are also non-null. ToString prints under the same
 * tests. Read rebuilds nested structs by creating fresh instances and delegating to their own
 * Read.
 */
namespace com.cyrevex.dragracing.protocol.ladder
{
	/// <summary>
	/// Structure that carries server's response
	/// </summary>

	[System.Serializable]
	public class RaceEndResponse : Thrift.Protocol.TAbstractBase, Thrift.Protocol.TBase
	{
	  private int _raceReward;
	  private RaceContextSigned _raceContextSigned;
	  private Player _player;

	  /// <summary>
	  /// A reward of 0 that was assigned is written as I32 0. One never assigned is left out, and a
	  /// reader sees 0 with raceReward false.
	  /// </summary>
	  public Isset __isset;
	  [System.Serializable]
	  public struct Isset {
	    public bool raceReward;
	    public bool raceContextSigned;
	    public bool player;
	  }

	  public RaceEndResponse() {
	  }

	  public int RaceReward
	  {
	    get 
	 {
	      return _raceReward;
	    }
	    set 
	 {
	      __isset.raceReward = true;
	      this._raceReward = value;
	    }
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
	      switch (field.ID)
	      {
	        case 1:
	          if (field.Type == Thrift.Protocol.TType.I32) {
	            RaceReward = iprot.ReadI32();
	          } else { 
	            Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
	          }
	          break;
	        case 2:
	          if (field.Type == Thrift.Protocol.TType.Struct) {
	            // A fresh RaceContextSigned replaces any earlier one, and its Read consumes the
	            // nested struct through its own Stop marker before this loop continues.
	            RaceContextSigned = new RaceContextSigned();
	            RaceContextSigned.Read(iprot);
	          } else { 
	            Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
	          }
	          break;
	        case 3:
	          if (field.Type == Thrift.Protocol.TType.Struct) {
	            // Player is rebuilt the same way; a field 3 sent with a non-Struct type is skipped
	            // and leaves Player unchanged.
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
	    Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("RaceEndResponse");
	    oprot.WriteStructBegin(struc);
	    Thrift.Protocol.TField field = new Thrift.Protocol.TField();
	    // The int field needs only its flag, unlike the two struct fields below, which must also
	    // be non-null.
	    if (__isset.raceReward) {
	      field.Name = "raceReward";
	      field.Type = Thrift.Protocol.TType.I32;
	      field.ID = 1;
	      oprot.WriteFieldBegin(field);
	      oprot.WriteI32(RaceReward);
	      oprot.WriteFieldEnd();
	    }
	    if (RaceContextSigned != null && __isset.raceContextSigned) {
	      field.Name = "raceContextSigned";
	      field.Type = Thrift.Protocol.TType.Struct;
	      field.ID = 2;
	      oprot.WriteFieldBegin(field);
	      RaceContextSigned.Write(oprot);
	      oprot.WriteFieldEnd();
	    }
	    if (Player != null && __isset.player) {
	      field.Name = "player";
	      field.Type = Thrift.Protocol.TType.Struct;
	      field.ID = 3;
	      oprot.WriteFieldBegin(field);
	      Player.Write(oprot);
	      oprot.WriteFieldEnd();
	    }
	    oprot.WriteFieldStop();
	    oprot.WriteStructEnd();
	  }

	  public override string ToString() {
	    System.Text.StringBuilder __sb = new System.Text.StringBuilder("RaceEndResponse(");
	    bool __first = true;
	    // With RaceReward = 150 and only Player otherwise set, the output is
	    // "RaceEndResponse(RaceReward: 150, Player: " followed by Player's own text and ")".
	    if (__isset.raceReward) {
	      if(!__first) { __sb.Append(", "); }
	      __first = false;
	      __sb.Append("RaceReward: ");
	      __sb.Append(RaceReward);
	    }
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
