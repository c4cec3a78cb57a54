/*
 * Wraps a single PlayerId as Thrift field 1 of a ticket request. The PlayerId is serialized as a
 * nested struct: Read creates a fresh PlayerId and hands the stream to that object's own Read, and
 * Write calls PlayerId.Write between the field's begin and end markers. This class only frames the
 * field, while PlayerId handles the contents.
 */
using com.cyrevex.dragracing.protocol.common;

namespace com.cyrevex.dragracing.protocol.championship {

  [System.Serializable]
  public class ChampionshipGetTicketsRequest : Thrift.Protocol.TAbstractBase, Thrift.Protocol.TBase {
    private PlayerId _playerId;

    [System.Serializable]
    public struct Isset {
      public bool playerId;
    }

    public ChampionshipGetTicketsRequest() {
    }

    public PlayerId PlayerId {
      get {
        return _playerId;
      }
      set {
        __isset.playerId = true;
        this._playerId = value;
      }
    }


    public Isset __isset;

    public void Read (Thrift.Protocol.TProtocol iprot) {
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
              // A new instance is created on each read, so an earlier PlayerId object is replaced
              // rather than merged into.
              PlayerId = new PlayerId();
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
      Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("ChampionshipGetTicketsRequest");
      oprot.WriteStructBegin(struc);
      Thrift.Protocol.TField field = new Thrift.Protocol.TField();
      // Both a non-null value and the set flag are needed, so setting PlayerId to null flags it
      // but writes no field 1.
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
      System.Text.StringBuilder __sb = new System.Text.StringBuilder("ChampionshipGetTicketsRequest(");
      bool __first = true;
      if (PlayerId != null && __isset.playerId) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("PlayerId: ");
        // The nested text comes from PlayerId.ToString and is placed inside this object's
        // parentheses.
        __sb.Append(PlayerId == null ? "<null>" : PlayerId.ToString());
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
