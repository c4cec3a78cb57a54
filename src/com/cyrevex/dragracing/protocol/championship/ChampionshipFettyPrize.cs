/*
 * Pairs a championship code string with a WasSendToInstagram flag and moves them through a Thrift
 * protocol as fields 1 and 2. Property setters record each assignment in __isset, and Read assigns
 * through those setters. Write and ToString output only recorded fields, and the string field is
 * output only when it is also non-null.
 */
namespace com.cyrevex.dragracing.protocol.championship {

  [System.Serializable]
  public class ChampionshipFettyPrize : Thrift.Protocol.TAbstractBase, Thrift.Protocol.TBase {
    private string _championshipCode;

    /// <summary>
    /// A default false can't be told apart from an explicit false unless __isset.wasSendToInstagram
    /// is checked.
    /// </summary>
    private bool _wasSendToInstagram;

    [System.Serializable]
    public struct Isset {
      public bool championshipCode;

      public bool wasSendToInstagram;
    }

    public ChampionshipFettyPrize() {
    }

    public string ChampionshipCode {
      get {
        return _championshipCode;
      }
      set {
        __isset.championshipCode = true;
        this._championshipCode = value;
      }
    }

    public bool WasSendToInstagram {
      get {
        return _wasSendToInstagram;
      }
      set {
        __isset.wasSendToInstagram = true;
        this._wasSendToInstagram = value;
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
            // Field 1 must carry the String wire type and field 2 the Bool type. On a mismatch the
            // value is skipped, and the property and its flag stay untouched.
            if (field.Type == Thrift.Protocol.TType.String) {
              ChampionshipCode = iprot.ReadString();
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == Thrift.Protocol.TType.Bool) {
              WasSendToInstagram = iprot.ReadBool();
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
      Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("ChampionshipFettyPrize");
      oprot.WriteStructBegin(struc);
      Thrift.Protocol.TField field = new Thrift.Protocol.TField();
      // A null code is omitted even when flagged, so the reader's __isset.championshipCode stays
      // false.
      if (ChampionshipCode != null && __isset.championshipCode) {
        field.Name = "championshipCode";
        field.Type = Thrift.Protocol.TType.String;
        field.ID = 1;
        oprot.WriteFieldBegin(field);
        oprot.WriteString(ChampionshipCode);
        oprot.WriteFieldEnd();
      }
      // Only the flag matters for the bool, so an explicit false is written as field 2 with the
      // value false, while a never-assigned one is omitted.
      if (__isset.wasSendToInstagram) {
        field.Name = "wasSendToInstagram";
        field.Type = Thrift.Protocol.TType.Bool;
        field.ID = 2;
        oprot.WriteFieldBegin(field);
        oprot.WriteBool(WasSendToInstagram);
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      // Setting only WasSendToInstagram = true gives "ChampionshipFettyPrize(WasSendToInstagram:
      // True)", because a C# bool is appended as True or False.
      System.Text.StringBuilder __sb = new System.Text.StringBuilder("ChampionshipFettyPrize(");
      bool __first = true;
      if (ChampionshipCode != null && __isset.championshipCode) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("ChampionshipCode: ");
        __sb.Append(ChampionshipCode);
      }
      if (__isset.wasSendToInstagram) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("WasSendToInstagram: ");
        __sb.Append(WasSendToInstagram);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
