/*
 * Holds a championship rank and a code string and maps them to Thrift fields 1 (I32) and 2
 * (String). Setters mark fields in __isset, and Read fills them through the setters while skipping
 * unknown IDs and mismatched types. Write and ToString emit the rank when it is flagged, and the
 * code when it is flagged and non-null.
 */
namespace com.cyrevex.dragracing.protocol.championship {

  [System.Serializable]
  public class ChampionshipPersonalPrize : Thrift.Protocol.TAbstractBase, Thrift.Protocol.TBase {
    private int _rank;

    private string _code;

    [System.Serializable]
    public struct Isset {
      public bool rank;

      public bool code;
    }

    public ChampionshipPersonalPrize() {
    }

    public int Rank {
      get {
        return _rank;
      }
      set {
        __isset.rank = true;
        this._rank = value;
      }
    }

    public string Code {
      get {
        return _code;
      }
      set {
        __isset.code = true;
        this._code = value;
      }
    }


    public Isset __isset;

    /// <summary>
    /// Read keeps whatever was already set. Reading input that holds only field 2 into an object
    /// with Rank = 5 leaves Rank at 5 and still flagged.
    /// </summary>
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
            if (field.Type == Thrift.Protocol.TType.I32) {
              Rank = iprot.ReadI32();
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == Thrift.Protocol.TType.String) {
              Code = iprot.ReadString();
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
      Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("ChampionshipPersonalPrize");
      oprot.WriteStructBegin(struc);
      Thrift.Protocol.TField field = new Thrift.Protocol.TField();
      // The int rank is written whenever it is flagged, including 0 or a negative value, while an
      // unassigned rank is simply absent.
      if (__isset.rank) {
        field.Name = "rank";
        field.Type = Thrift.Protocol.TType.I32;
        field.ID = 1;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(Rank);
        oprot.WriteFieldEnd();
      }
      // A null Code is left out even when flagged, so the peer sees no field 2.
      if (Code != null && __isset.code) {
        field.Name = "code";
        field.Type = Thrift.Protocol.TType.String;
        field.ID = 2;
        oprot.WriteFieldBegin(field);
        oprot.WriteString(Code);
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      System.Text.StringBuilder __sb = new System.Text.StringBuilder("ChampionshipPersonalPrize(");
      // With Rank = 2 and Code set to "A", the output is "ChampionshipPersonalPrize(Rank: 2, Code:
      // A)".
      bool __first = true;
      if (__isset.rank) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Rank: ");
        __sb.Append(Rank);
      }
      if (Code != null && __isset.code) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Code: ");
        __sb.Append(Code);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
