/*
 * Carries a car class and a list of strings for a championship day, and reads and writes them as
 * Thrift fields 1 and 2. Setters flag each field in __isset. Write and ToString emit the class
 * when it is flagged, and the list only when it is both flagged and non-null. Read fills both
 * fields through the setters, so decoded fields come back flagged.
 */
using com.cyrevex.dragracing.protocol.common;

namespace com.cyrevex.dragracing.protocol.championship {

  [System.Serializable]
  public class ChampionshipDay : Thrift.Protocol.TAbstractBase, Thrift.Protocol.TBase {
    private CarClass _bonusCarClass;

    private System.Collections.Generic.List<string> _bonusCars;

    [System.Serializable]
    public struct Isset {
      public bool bonusCarClass;

      public bool bonusCars;
    }

    public ChampionshipDay() {
    }

    public CarClass BonusCarClass {
      get {
        return _bonusCarClass;
      }
      set {
        __isset.bonusCarClass = true;
        this._bonusCarClass = value;
      }
    }

    public System.Collections.Generic.List<string> BonusCars {
      get {
        return _bonusCars;
      }
      set {
        __isset.bonusCars = true;
        this._bonusCars = value;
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
            if (field.Type == Thrift.Protocol.TType.I32) {
              // The class travels as a plain I32 and is cast to CarClass. A C# enum cast accepts
              // any int, so a number with no named CarClass member is stored as it is.
              BonusCarClass = (CarClass)iprot.ReadI32();
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == Thrift.Protocol.TType.List) {
              {
                // A new list replaces any earlier one, so elements are never appended to a list
                // from a previous read. It is filled with exactly the count given in the list
                // header, and a count of 0 yields an empty list that is still flagged as set.
                BonusCars = new System.Collections.Generic.List<string>();
                Thrift.Protocol.TList _list224 = iprot.ReadListBegin();
                for( int _i225 = 0; _i225 < _list224.Count; ++_i225)
                {
                  string _elem226;
                  _elem226 = iprot.ReadString();
                  BonusCars.Add(_elem226);
                }
                iprot.ReadListEnd();
              }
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
      Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("ChampionshipDay");
      oprot.WriteStructBegin(struc);
      Thrift.Protocol.TField field = new Thrift.Protocol.TField();
      if (__isset.bonusCarClass) {
        field.Name = "bonusCarClass";
        field.Type = Thrift.Protocol.TType.I32;
        field.ID = 1;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32((int)BonusCarClass);
        oprot.WriteFieldEnd();
      }
      // Both conditions must hold, so assigning null sets the flag but still leaves the field off
      // the wire.
      if (BonusCars != null && __isset.bonusCars) {
        field.Name = "bonusCars";
        field.Type = Thrift.Protocol.TType.List;
        field.ID = 2;
        oprot.WriteFieldBegin(field);
        {
          // The header states the element type String and the count up front, and the reader uses
          // that count to know how many strings follow.
          oprot.WriteListBegin(new Thrift.Protocol.TList(Thrift.Protocol.TType.String, BonusCars.Count));
          foreach (string _iter227 in BonusCars)
          {
            oprot.WriteString(_iter227);
          }
          oprot.WriteListEnd();
        }
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      System.Text.StringBuilder __sb = new System.Text.StringBuilder("ChampionshipDay(");
      bool __first = true;
      if (__isset.bonusCarClass) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("BonusCarClass: ");
        __sb.Append(BonusCarClass);
      }
      if (BonusCars != null && __isset.bonusCars) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("BonusCars: ");
        // StringBuilder.Append on a List uses the list's own ToString, which gives its type name
        // rather than the strings it holds.
        __sb.Append(BonusCars);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
