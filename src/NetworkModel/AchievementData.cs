/*
 * Holds a string-keyed map of counters and three best-time doubles, and moves them through a
 * Thrift protocol by field ID. Read fills the properties from an incoming struct. Write emits each
 * field whose __isset flag is on, and ToString prints the same fields. Every property setter turns
 * on its matching __isset flag, so assigning a value is what makes Write include it. The three
 * best-time fields start at 1000000000 with their flags already on, so a fresh object writes them
 * even if they are never assigned. Counters is written only after it is set to a non-null
 * dictionary.
 */
using System;
using Thrift;
using System.Collections.Generic;
using System.Text;
using Thrift.Protocol;
using Thrift.Transport;
namespace NetworkModel {
  [Serializable]
  public class AchievementData : TAbstractBase
    , TBase
  {
    /// <summary>
    /// Keyed counter values, sent as map field 1; null until assigned or read.
    /// </summary>
    private Dictionary<string, double> _counters;
    private double _bestReactionTime;
    private double _bestDrag1_2;
    private double _bestDrag1_4;

    public Dictionary<string, double> Counters {
      get {
        return _counters;
      }
      set {
        __isset.counters = true;
        this._counters = value;
      }
    }

    public double BestReactionTime {
      get {
        return _bestReactionTime;
      }
      set {
        __isset.bestReactionTime = true;
        this._bestReactionTime = value;
      }
    }

    public double BestDrag1_2 {
      get {
        return _bestDrag1_2;
      }
      set {
        __isset.bestDrag1_2 = true;
        this._bestDrag1_2 = value;
      }
    }

    public double BestDrag1_4 {
      get {
        return _bestDrag1_4;
      }
      set {
        __isset.bestDrag1_4 = true;
        this._bestDrag1_4 = value;
      }
    }


    /// <summary>
    /// Records which fields were assigned; Write and ToString check these flags rather than the
    /// values, so a field set to 0 is still sent.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool counters;
      public bool bestReactionTime;
      public bool bestDrag1_2;
      public bool bestDrag1_4;
    }

    /// <summary>
    /// Counters is left null with its flag false, so it is omitted until assigned.
    /// </summary>
    public AchievementData() {
      this._bestReactionTime = 1000000000;
      this.__isset.bestReactionTime = true;
      this._bestDrag1_2 = 1000000000;
      this.__isset.bestDrag1_2 = true;
      this._bestDrag1_4 = 1000000000;
      this.__isset.bestDrag1_4 = true;
    }


    /// <summary>
    /// Reads fields until the Stop marker. Each case accepts only its expected wire type, and a
    /// mismatched type or unknown ID is skipped so the stream stays aligned for the next field.
    /// Fields that are absent keep their current values, so best times not sent remain at
    /// 1000000000.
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
            if (field.Type == TType.Map) {
              {
                // A new dictionary replaces any earlier one, so a read map never merges with
                // existing counters; a key repeated within the map keeps its last value.
                Counters = new Dictionary<string, double>();
                TMap _map0 = iprot.ReadMapBegin();
                for( int _i1 = 0; _i1 < _map0.Count; ++_i1)
                {
                  string _key2;
                  double _val3;
                  _key2 = iprot.ReadString();
                  _val3 = iprot.ReadDouble();
                  Counters[_key2] = _val3;
                }
                iprot.ReadMapEnd();
              }
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == TType.Double) {
              BestReactionTime = iprot.ReadDouble();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == TType.Double) {
              BestDrag1_2 = iprot.ReadDouble();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 4:
            if (field.Type == TType.Double) {
              BestDrag1_4 = iprot.ReadDouble();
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
      TStruct struc = new TStruct("AchievementData");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // Requires both the flag and a non-null value; a flag left on with a null dictionary writes
      // nothing.
      if (Counters != null && __isset.counters) {
        field.Name = "counters";
        field.Type = TType.Map;
        field.ID = 1;
        oprot.WriteFieldBegin(field);
        {
          oprot.WriteMapBegin(new TMap(TType.String, TType.Double, Counters.Count));
          // The entry count was written up front from Counters.Count, so the number of pairs
          // written here matches it.
          foreach (string _iter4 in Counters.Keys)
          {
            oprot.WriteString(_iter4);
            oprot.WriteDouble(Counters[_iter4]);
          }
          oprot.WriteMapEnd();
        }
        oprot.WriteFieldEnd();
      }
      if (__isset.bestReactionTime) {
        field.Name = "bestReactionTime";
        field.Type = TType.Double;
        field.ID = 2;
        oprot.WriteFieldBegin(field);
        oprot.WriteDouble(BestReactionTime);
        oprot.WriteFieldEnd();
      }
      if (__isset.bestDrag1_2) {
        field.Name = "bestDrag1_2";
        field.Type = TType.Double;
        field.ID = 3;
        oprot.WriteFieldBegin(field);
        oprot.WriteDouble(BestDrag1_2);
        oprot.WriteFieldEnd();
      }
      if (__isset.bestDrag1_4) {
        field.Name = "bestDrag1_4";
        field.Type = TType.Double;
        field.ID = 4;
        oprot.WriteFieldBegin(field);
        oprot.WriteDouble(BestDrag1_4);
        oprot.WriteFieldEnd();
      }
      // The Stop marker ends the struct, which is what ends the loop in Read.
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("AchievementData(");
      bool __first = true;
      if (Counters != null && __isset.counters) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Counters: ");
        // Appending the dictionary uses its ToString, which gives the type name, not the entries.
        __sb.Append(Counters);
      }
      if (__isset.bestReactionTime) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("BestReactionTime: ");
        __sb.Append(BestReactionTime);
      }
      if (__isset.bestDrag1_2) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("BestDrag1_2: ");
        __sb.Append(BestDrag1_2);
      }
      if (__isset.bestDrag1_4) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("BestDrag1_4: ");
        __sb.Append(BestDrag1_4);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
