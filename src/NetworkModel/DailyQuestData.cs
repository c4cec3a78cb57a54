/*
 * Holds daily quest state and converts it to and from the Thrift wire format. Read fills the
 * properties from a TProtocol stream by matching numeric field IDs, and throws if the counters,
 * running quests or start date are missing. Write emits those three every time. It adds the
 * platinum crate count and the reward map only when their Isset flags are on. The two optional
 * setters turn those flags on, so values assigned by Read or by a caller survive a later Write,
 * and ToString uses the same presence rules.
 */
namespace NetworkModel {

  /// <summary>
  /// Represents Daily quests
  /// </summary>
  [global::System.Serializable]
  public class DailyQuestData : Thrift.Protocol.TAbstractBase, Thrift.Protocol.TBase {
    /// <summary>
    /// Backing field for PlatinumCrates. Its default 0 can only be told apart from a received 0
    /// through __isset.platinumCrates.
    /// </summary>
    private int _platinumCrates;
    private global::System.Collections.Generic.Dictionary<string, bool> _giveReward;

    /// <summary>
    /// Records which optional fields have been assigned, and Write and ToString consult it. It is
    /// public and mutable, so clearing a flag drops that field from the next Write without touching
    /// the stored value.
    /// </summary>
    public Isset __isset;
    [global::System.Serializable]
    public struct Isset {
      public bool platinumCrates;
      public bool giveReward;
    }

    public DailyQuestData() {
    }

    /// <summary>
    /// Covers only the three fields Read requires. The optional ones stay unset, so Write omits
    /// them until they are assigned.
    /// </summary>
    public DailyQuestData(global::System.Collections.Generic.Dictionary<string, double> counters, global::System.Collections.Generic.List<string> runningQuests, long startQuestsDate) : this() {
      this.Counters = counters;
      this.RunningQuests = runningQuests;
      this.StartQuestsDate = startQuestsDate;
    }

    public global::System.Collections.Generic.Dictionary<string, double> Counters { get; set; }

    public global::System.Collections.Generic.List<string> RunningQuests { get; set; }

    /// <summary>
    /// The time when generate  
    /// </summary>
    public long StartQuestsDate { get; set; }

    public int PlatinumCrates {
      get {
        return _platinumCrates;
      }
      // Any assignment, including 0, marks the field present, so it will be written.
      set {
        __isset.platinumCrates = true;
        this._platinumCrates = value;
      }
    }

    public global::System.Collections.Generic.Dictionary<string, bool> GiveReward {
      get {
        return _giveReward;
      }
      // Assigning null still sets the flag, which is why Write and ToString also check for null.
      set {
        __isset.giveReward = true;
        this._giveReward = value;
      }
    }


    /// <summary>
    /// Reads fields in any order until the Stop marker. A field whose wire type differs from the
    /// expected one is skipped rather than failing, which leaves its required flag false and makes
    /// the final check throw. For example, counters sent as a list is skipped and INVALID_DATA is
    /// raised after the struct ends.
    /// </summary>
    public void Read (Thrift.Protocol.TProtocol iprot) {
      // Local presence flags for the required fields. The optional fields are tracked through
      // __isset by their property setters instead.
      bool isset_counters = false;
      bool isset_runningQuests = false;
      bool isset_startQuestsDate = false;
      Thrift.Protocol.TField field;
      iprot.ReadStructBegin();
      while (true)
      {
        field = iprot.ReadFieldBegin();
        if (field.Type == Thrift.Protocol.TType.Stop) { 
          break;
        }
        switch (field.ID)
        {
          case 1:
            if (field.Type == Thrift.Protocol.TType.Map) {
              {
                // A fresh dictionary replaces any earlier one, so a repeated field 1 keeps only
                // the last map.
                Counters = new global::System.Collections.Generic.Dictionary<string, double>();
                Thrift.Protocol.TMap _map4 = iprot.ReadMapBegin();
                for( int _i5 = 0; _i5 < _map4.Count; ++_i5)
                {
                  string _key6;
                  double _val7;
                  _key6 = iprot.ReadString();
                  _val7 = iprot.ReadDouble();
                  // The indexer overwrites duplicate keys: entries a=1 then a=2 leave a=2, and the
                  // final count is below the announced size.
                  Counters[_key6] = _val7;
                }
                iprot.ReadMapEnd();
              }
              isset_counters = true;
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == Thrift.Protocol.TType.List) {
              {
                RunningQuests = new global::System.Collections.Generic.List<string>();
                Thrift.Protocol.TList _list8 = iprot.ReadListBegin();
                for( int _i9 = 0; _i9 < _list8.Count; ++_i9)
                {
                  string _elem10;
                  _elem10 = iprot.ReadString();
                  RunningQuests.Add(_elem10);
                }
                iprot.ReadListEnd();
              }
              isset_runningQuests = true;
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == Thrift.Protocol.TType.I64) {
              StartQuestsDate = iprot.ReadI64();
              isset_startQuestsDate = true;
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 4:
            if (field.Type == Thrift.Protocol.TType.I32) {
              // Going through the setter turns on __isset.platinumCrates, so a value read in is
              // written back out.
              PlatinumCrates = iprot.ReadI32();
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 5:
            if (field.Type == Thrift.Protocol.TType.Map) {
              {
                GiveReward = new global::System.Collections.Generic.Dictionary<string, bool>();
                Thrift.Protocol.TMap _map11 = iprot.ReadMapBegin();
                for( int _i12 = 0; _i12 < _map11.Count; ++_i12)
                {
                  string _key13;
                  bool _val14;
                  _key13 = iprot.ReadString();
                  _val14 = iprot.ReadBool();
                  GiveReward[_key13] = _val14;
                }
                iprot.ReadMapEnd();
              }
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          // Unknown IDs are skipped, so data carrying extra fields can still be read.
          default: 
            Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
      // These checks run only after the whole struct is consumed, so the stream is already past
      // this struct when one throws.
      if (!isset_counters)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
      if (!isset_runningQuests)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
      if (!isset_startQuestsDate)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
    }

    /// <summary>
    /// Counters and RunningQuests are dereferenced without null checks, so both must be set before
    /// calling.
    /// </summary>
    public void Write (Thrift.Protocol.TProtocol oprot) {
      Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("DailyQuestData");
      oprot.WriteStructBegin(struc);
      Thrift.Protocol.TField field = new Thrift.Protocol.TField();
      field.Name = "counters";
      field.Type = Thrift.Protocol.TType.Map;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      {
        oprot.WriteMapBegin(new Thrift.Protocol.TMap(Thrift.Protocol.TType.String, Thrift.Protocol.TType.Double, Counters.Count));
        // Pairs go out in dictionary enumeration order. The header count is taken from
        // Counters.Count, so the dictionary must not change during the write.
        foreach (string _iter15 in Counters.Keys)
        {
          oprot.WriteString(_iter15);
          oprot.WriteDouble(Counters[_iter15]);
        }
        oprot.WriteMapEnd();
      }
      oprot.WriteFieldEnd();
      field.Name = "runningQuests";
      field.Type = Thrift.Protocol.TType.List;
      field.ID = 2;
      oprot.WriteFieldBegin(field);
      {
        oprot.WriteListBegin(new Thrift.Protocol.TList(Thrift.Protocol.TType.String, RunningQuests.Count));
        foreach (string _iter16 in RunningQuests)
        {
          oprot.WriteString(_iter16);
        }
        oprot.WriteListEnd();
      }
      oprot.WriteFieldEnd();
      field.Name = "startQuestsDate";
      field.Type = Thrift.Protocol.TType.I64;
      field.ID = 3;
      oprot.WriteFieldBegin(field);
      oprot.WriteI64(StartQuestsDate);
      oprot.WriteFieldEnd();
      if (__isset.platinumCrates) {
        field.Name = "platinumCrates";
        field.Type = Thrift.Protocol.TType.I32;
        field.ID = 4;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(PlatinumCrates);
        oprot.WriteFieldEnd();
      }
      // Both checks are needed, because after GiveReward = null the flag is true but the value is
      // null.
      if (GiveReward != null && __isset.giveReward) {
        field.Name = "giveReward";
        field.Type = Thrift.Protocol.TType.Map;
        field.ID = 5;
        oprot.WriteFieldBegin(field);
        {
          oprot.WriteMapBegin(new Thrift.Protocol.TMap(Thrift.Protocol.TType.String, Thrift.Protocol.TType.Bool, GiveReward.Count));
          foreach (string _iter17 in GiveReward.Keys)
          {
            oprot.WriteString(_iter17);
            oprot.WriteBool(GiveReward[_iter17]);
          }
          oprot.WriteMapEnd();
        }
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// Required fields are always listed, and optional ones only under Write's conditions.
    /// Collections are appended through their own ToString, which yields the type name rather than
    /// the contents.
    /// </summary>
    public override string ToString() {
      System.Text.StringBuilder __sb = new System.Text.StringBuilder("DailyQuestData(");
      __sb.Append(", Counters: ");
      __sb.Append(Counters);
      __sb.Append(", RunningQuests: ");
      __sb.Append(RunningQuests);
      __sb.Append(", StartQuestsDate: ");
      __sb.Append(StartQuestsDate);
      if (__isset.platinumCrates) {
        __sb.Append(", PlatinumCrates: ");
        __sb.Append(PlatinumCrates);
      }
      if (GiveReward != null && __isset.giveReward) {
        __sb.Append(", GiveReward: ");
        __sb.Append(GiveReward);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
