/*
 * Thrift struct for a championship bonus request with three optional fields: binary request and
 * championship ids and a nested PlayerId. Each setter marks its flag in __isset. Write emits only
 * fields that are set and non-null, and Read fills fields by id through the setters, which also
 * sets their flags. Field ids 1, 2 and 3 and their wire types must stay the same in Read and Write
 * and match the peer that decodes the message.
 */
using System;
using System.Text;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace com.cyrevex.dragracing.protocol.championship
{
  [Serializable]
  public class ChampionshipBonusRequest : TAbstractBase, TBase {
    private byte[] _requestId;
    private com.cyrevex.dragracing.protocol.common.PlayerId _playerId;
    private byte[] _championshipId;

    public ChampionshipBonusRequest() {
    }

    public byte[] RequestId {
      get {
        return _requestId;
      }
      set {
        __isset.requestId = true;
        this._requestId = value;
      }
    }

    public com.cyrevex.dragracing.protocol.common.PlayerId PlayerId {
      get {
        return _playerId;
      }
      set {
        __isset.playerId = true;
        this._playerId = value;
      }
    }

    public byte[] ChampionshipId {
      get {
        return _championshipId;
      }
      set {
        __isset.championshipId = true;
        this._championshipId = value;
      }
    }


    /// <summary>
    /// Presence flags that only the setters change, always to true; after assigning null the flag
    /// stays true, but Write and ToString still omit the field because they also test for null.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool requestId;
      public bool playerId;
      public bool championshipId;
    }

    /// <summary>
    /// Reads fields until the Stop marker. A known id with an unexpected wire type is skipped, as
    /// is any unknown id, so messages with added or changed fields still parse.
    /// </summary>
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
            if (field.Type == TType.String) {
              RequestId = iprot.ReadBinary();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == TType.Struct) {
              // A fresh PlayerId is assigned first so that its own Read fills it from the nested
              // struct.
              PlayerId = new com.cyrevex.dragracing.protocol.common.PlayerId();
              PlayerId.Read(iprot);
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == TType.String) {
              ChampionshipId = iprot.ReadBinary();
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

    /// <summary>
    /// Reuses one TField, setting name, type and id for each field, and ends with a Stop field so a
    /// reader's loop terminates.
    /// </summary>
    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("ChampionshipBonusRequest");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      if (RequestId != null && __isset.requestId) {
        field.Name = "requestId";
        field.Type = TType.String;
        field.ID = 1;
        oprot.WriteFieldBegin(field);
        oprot.WriteBinary(RequestId);
        oprot.WriteFieldEnd();
      }
      if (PlayerId != null && __isset.playerId) {
        field.Name = "playerId";
        field.Type = TType.Struct;
        field.ID = 2;
        oprot.WriteFieldBegin(field);
        PlayerId.Write(oprot);
        oprot.WriteFieldEnd();
      }
      if (ChampionshipId != null && __isset.championshipId) {
        field.Name = "championshipId";
        field.Type = TType.String;
        field.ID = 3;
        oprot.WriteFieldBegin(field);
        oprot.WriteBinary(ChampionshipId);
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// Lists only present fields, comma-separated; appending a byte[] writes the array's type name,
    /// not its bytes.
    /// </summary>
    public override string ToString() {
      var __sb = new StringBuilder("ChampionshipBonusRequest(");
      bool __first = true;
      if (RequestId != null && __isset.requestId) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("RequestId: ");
        __sb.Append(RequestId);
      }
      if (PlayerId != null && __isset.playerId) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("PlayerId: ");
        __sb.Append(PlayerId== null ? "<null>" : PlayerId.ToString());
      }
      if (ChampionshipId != null && __isset.championshipId) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("ChampionshipId: ");
        __sb.Append(ChampionshipId);
      }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

}
