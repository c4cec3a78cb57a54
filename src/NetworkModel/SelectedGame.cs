/*
 * Carries a signed race context, a long time value, the decoded context and an optional player
 * over a Thrift protocol. Fields 1 to 3 are required: Read throws INVALID_DATA if any is missing,
 * and Write writes them with no null check. Field 4 is optional. Its presence is tracked by the
 * __isset.player flag, which the Player setter sets. Every nested struct reads and writes itself
 * on the same protocol stream.
 */
using System;
using System.Text;
using Thrift.Protocol;

namespace NetworkModel
{

  /// <summary>
  /// Ladder game chosen for the next race: the signed context from the server, the global time
  /// it was taken at, the decoded context and the player state.
  /// </summary>
  [Serializable]
  public partial class SelectedGame : TBase
  {
    /// <summary>
    /// This is a backing field, so that the Player setter can record presence in __isset.
    /// </summary>
    private com.cyrevex.dragracing.protocol.ladder.Player _player;

    public com.cyrevex.dragracing.protocol.ladder.RaceContextSigned SignedContext { get; set; }

    public long Time { get; set; }

    public com.cyrevex.dragracing.protocol.ladder.RaceContext Context { get; set; }

    public com.cyrevex.dragracing.protocol.ladder.Player Player
    {
      get
      {
        return _player;
      }
      set
      {
        // Any assignment marks the player as set, even null. Write and ToString also require a
        // non-null value before they emit it.
        __isset.player = true;
        this._player = value;
      }
    }


    /// <summary>
    /// All flags start false. A caller can clear player here to leave field 4 out of Write without
    /// nulling the value.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool player;
    }

    public SelectedGame() {
    }

    /// <summary>
    /// Covers only the three required fields. Player stays unset, so Write omits field 4 until it
    /// is assigned.
    /// </summary>
    public SelectedGame(com.cyrevex.dragracing.protocol.ladder.RaceContextSigned signedContext, long time, com.cyrevex.dragracing.protocol.ladder.RaceContext context) : this() {
      this.SignedContext = signedContext;
      this.Time = time;
      this.Context = context;
    }

    public void Read (TProtocol iprot)
    {
      bool isset_signedContext = false;
      bool isset_time = false;
      bool isset_context = false;
      TField field;
      iprot.ReadStructBegin();
      while (true)
      {
        field = iprot.ReadFieldBegin();
        if (field.Type == TType.Stop) { 
          break;
        }
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.Struct) {
              // A new instance replaces any earlier one and reads its nested struct in place.
              SignedContext = new com.cyrevex.dragracing.protocol.ladder.RaceContextSigned();
              SignedContext.Read(iprot);
              isset_signedContext = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == TType.I64) {
              Time = iprot.ReadI64();
              isset_time = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == TType.Struct) {
              Context = new com.cyrevex.dragracing.protocol.ladder.RaceContext();
              Context.Read(iprot);
              isset_context = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 4:
            if (field.Type == TType.Struct) {
              // The assignment goes through the setter, so reading field 4 sets __isset.player.
              // There is no local flag because the field is not required.
              Player = new com.cyrevex.dragracing.protocol.ladder.Player();
              Player.Read(iprot);
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          default: 
            TProtocolUtil.Skip(iprot, field.Type);
            break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
      // The required checks follow the full struct read. A missing field 4 never throws.
      if (!isset_signedContext)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_time)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_context)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("SelectedGame");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      field.Name = "signedContext";
      field.Type = TType.Struct;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      // There is no null check, so SignedContext and Context must both be assigned before Write is
      // called.
      SignedContext.Write(oprot);
      oprot.WriteFieldEnd();
      field.Name = "time";
      field.Type = TType.I64;
      field.ID = 2;
      oprot.WriteFieldBegin(field);
      oprot.WriteI64(Time);
      oprot.WriteFieldEnd();
      field.Name = "context";
      field.Type = TType.Struct;
      field.ID = 3;
      oprot.WriteFieldBegin(field);
      Context.Write(oprot);
      oprot.WriteFieldEnd();
      // Both the flag and non-null are needed. A Player set to null is therefore left out, while a
      // non-null Player whose flag was cleared is also left out.
      if (Player != null && __isset.player) {
        field.Name = "player";
        field.Type = TType.Struct;
        field.ID = 4;
        oprot.WriteFieldBegin(field);
        Player.Write(oprot);
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("SelectedGame(");
      bool __first = true;
      if(!__first) { __sb.Append(", "); }
      __first = false;
      __sb.Append("SignedContext: ");
      // Null nested values print as "<null>" instead of throwing.
      __sb.Append(SignedContext== null ? "<null>" : SignedContext.ToString());
      if(!__first) { __sb.Append(", "); }
      __first = false;
      __sb.Append("Time: ");
      __sb.Append(Time);
      if(!__first) { __sb.Append(", "); }
      __first = false;
      __sb.Append("Context: ");
      __sb.Append(Context== null ? "<null>" : Context.ToString());
      // Uses the same condition as Write, so the text lists the player only when it would be
      // serialized.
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
