/*
 * Carries one optional PlayerId as struct field 1. The setter raises the flag, and Write emits the
 * field only when it is flagged and non-null, then writes the stop marker. Read fills the field
 * from a struct-typed field 1 and skips everything else.
 */
using System;
using System.Text;
using Thrift.Protocol;

namespace com.cyrevex.dragracing.protocol.championship
{

  /// <summary>
  /// Asks for the championship status of one player.
  /// </summary>
  [Serializable]
  public partial class ChampionshipStatusRequest : TBase
  {
    private com.cyrevex.dragracing.protocol.common.PlayerId _playerId;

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


    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool playerId;
    }

    public ChampionshipStatusRequest() {
    }

    public void Read (TProtocol iprot)
    {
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
              // A fresh PlayerId is created and filled by its own Read, replacing any earlier one.
              // The setter raises the flag before that nested Read runs.
              PlayerId = new com.cyrevex.dragracing.protocol.common.PlayerId();
              PlayerId.Read(iprot);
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
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("ChampionshipStatusRequest");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // Without a PlayerId the request goes out as an empty struct, just the stop marker.
      if (PlayerId != null && __isset.playerId) {
        field.Name = "playerId";
        field.Type = TType.Struct;
        field.ID = 1;
        oprot.WriteFieldBegin(field);
        PlayerId.Write(oprot);
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// Prints PlayerId through its own ToString. When it is unset or null, the result is
    /// ChampionshipStatusRequest().
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("ChampionshipStatusRequest(");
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
