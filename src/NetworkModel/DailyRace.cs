/*
 * Holds daily race state and converts it to and from the Thrift wire format. Read fills the end
 * timestamp and the element list, handing each element to DailyRaceElement.Read. It also fills the
 * boss map, used-car list and activation flag when they are present, and throws if the timestamp
 * or element list is missing. Write always writes fields 1 and 2, and writes the optional three
 * only when their Isset flags are on (and, for collections, when they are non-null). Nested
 * elements and used cars go through their own Write methods, so their required-field rules apply
 * inside this struct too.
 */
namespace NetworkModel {

  /// <summary>
  /// Model representing the details about the daily race.
  /// </summary>
  [global::System.Serializable]
  public class DailyRace : Thrift.Protocol.TAbstractBase, Thrift.Protocol.TBase {
    /// <summary>
    /// Backing fields for the optional members. Each reaches the wire only when its matching
    /// __isset flag is on.
    /// </summary>
    private global::System.Collections.Generic.Dictionary<int, long> _dailyBosses;
    private global::System.Collections.Generic.List<DailyRaceUsedCar> _usedCars;
    private bool _activated;

    /// <summary>
    /// Presence flags read by Write and ToString. Setters turn them on, and nothing in this class
    /// turns them off.
    /// </summary>
    public Isset __isset;
    [global::System.Serializable]
    public struct Isset {
      public bool dailyBosses;
      public bool usedCars;
      public bool activated;
    }

    public DailyRace() {
    }

    /// <summary>
    /// Sets only the two fields Read requires. The optional fields stay unset and are omitted by
    /// Write until assigned.
    /// </summary>
    public DailyRace(long lastDailyRaceEnd, global::System.Collections.Generic.List<DailyRaceElement> elements) : this() {
      this.LastDailyRaceEnd = lastDailyRaceEnd;
      this.Elements = elements;
    }

    /// <summary>
    /// Timestamp representing when the last daily race has ended
    /// </summary>
    public long LastDailyRaceEnd { get; set; }

    public global::System.Collections.Generic.List<DailyRaceElement> Elements { get; set; }

    /// <summary>
    /// contains key-value pair containing the carId (=key) of the last daily boss race (=value)
    /// </summary>
    public global::System.Collections.Generic.Dictionary<int, long> DailyBosses {
      get {
        return _dailyBosses;
      }
      // Assigning null still marks the field present, and Write then skips it through its null
      // check.
      set {
        __isset.dailyBosses = true;
        this._dailyBosses = value;
      }
    }

    /// <summary>
    /// contains the carId of used cars for daily race, DEPRECATED
    /// </summary>
    public global::System.Collections.Generic.List<DailyRaceUsedCar> UsedCars {
      get {
        return _usedCars;
      }
      set {
        __isset.usedCars = true;
        this._usedCars = value;
      }
    }

    /// <summary>
    /// if the player is activated or not
    /// </summary>
    public bool Activated {
      get {
        return _activated;
      }
      // Setting false still marks the field present, so an explicit false is written rather than
      // omitted.
      set {
        __isset.activated = true;
        this._activated = value;
      }
    }


    /// <summary>
    /// Loops over fields until Stop, matching by ID. Mismatched wire types are skipped, which for
    /// IDs 1 and 2 leads to the exception after the loop.
    /// </summary>
    public void Read (Thrift.Protocol.TProtocol iprot) {
      bool isset_lastDailyRaceEnd = false;
      bool isset_elements = false;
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
            if (field.Type == Thrift.Protocol.TType.I64) {
              LastDailyRaceEnd = iprot.ReadI64();
              isset_lastDailyRaceEnd = true;
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == Thrift.Protocol.TType.List) {
              {
                Elements = new global::System.Collections.Generic.List<DailyRaceElement>();
                Thrift.Protocol.TList _list68 = iprot.ReadListBegin();
                for( int _i69 = 0; _i69 < _list68.Count; ++_i69)
                {
                  DailyRaceElement _elem70;
                  _elem70 = new DailyRaceElement();
                  // Each element consumes its own nested struct from the same stream. A missing
                  // played or result field in any element throws here and aborts the whole read.
                  _elem70.Read(iprot);
                  Elements.Add(_elem70);
                }
                iprot.ReadListEnd();
              }
              isset_elements = true;
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == Thrift.Protocol.TType.Map) {
              {
                // Assigned through the setter, so the flag is on even when the received map is
                // empty.
                DailyBosses = new global::System.Collections.Generic.Dictionary<int, long>();
                Thrift.Protocol.TMap _map71 = iprot.ReadMapBegin();
                for( int _i72 = 0; _i72 < _map71.Count; ++_i72)
                {
                  int _key73;
                  long _val74;
                  _key73 = iprot.ReadI32();
                  _val74 = iprot.ReadI64();
                  // Duplicate car keys overwrite: keys 7→100 then 7→200 leave 7→200.
                  DailyBosses[_key73] = _val74;
                }
                iprot.ReadMapEnd();
              }
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 4:
            if (field.Type == Thrift.Protocol.TType.List) {
              {
                UsedCars = new global::System.Collections.Generic.List<DailyRaceUsedCar>();
                Thrift.Protocol.TList _list75 = iprot.ReadListBegin();
                for( int _i76 = 0; _i76 < _list75.Count; ++_i76)
                {
                  DailyRaceUsedCar _elem77;
                  _elem77 = new DailyRaceUsedCar();
                  _elem77.Read(iprot);
                  UsedCars.Add(_elem77);
                }
                iprot.ReadListEnd();
              }
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 5:
            if (field.Type == Thrift.Protocol.TType.Bool) {
              // Goes through the setter, so __isset.activated is turned on and the value is
              // written back.
              Activated = iprot.ReadBool();
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          // Unrecognised IDs are skipped, so data with extra fields still loads.
          default: 
            Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
      // Only fields 1 and 2 are required, and they are checked after ReadStructEnd.
      if (!isset_lastDailyRaceEnd)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
      if (!isset_elements)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
    }

    /// <summary>
    /// Elements is dereferenced without a null check, so it must be set before writing. Every
    /// element must also satisfy DailyRaceElement.Write.
    /// </summary>
    public void Write (Thrift.Protocol.TProtocol oprot) {
      Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("DailyRace");
      oprot.WriteStructBegin(struc);
      Thrift.Protocol.TField field = new Thrift.Protocol.TField();
      field.Name = "lastDailyRaceEnd";
      field.Type = Thrift.Protocol.TType.I64;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      oprot.WriteI64(LastDailyRaceEnd);
      oprot.WriteFieldEnd();
      field.Name = "elements";
      field.Type = Thrift.Protocol.TType.List;
      field.ID = 2;
      oprot.WriteFieldBegin(field);
      {
        // The list header declares Struct as the element type and takes its count from
        // Elements.Count.
        oprot.WriteListBegin(new Thrift.Protocol.TList(Thrift.Protocol.TType.Struct, Elements.Count));
        foreach (DailyRaceElement _iter78 in Elements)
        {
          _iter78.Write(oprot);
        }
        oprot.WriteListEnd();
      }
      oprot.WriteFieldEnd();
      // An assigned but empty map is still written, with count 0.
      if (DailyBosses != null && __isset.dailyBosses) {
        field.Name = "dailyBosses";
        field.Type = Thrift.Protocol.TType.Map;
        field.ID = 3;
        oprot.WriteFieldBegin(field);
        {
          oprot.WriteMapBegin(new Thrift.Protocol.TMap(Thrift.Protocol.TType.I32, Thrift.Protocol.TType.I64, DailyBosses.Count));
          foreach (int _iter79 in DailyBosses.Keys)
          {
            oprot.WriteI32(_iter79);
            oprot.WriteI64(DailyBosses[_iter79]);
          }
          oprot.WriteMapEnd();
        }
        oprot.WriteFieldEnd();
      }
      // Follows the same rule as DailyBosses: the list must be assigned and non-null.
      if (UsedCars != null && __isset.usedCars) {
        field.Name = "usedCars";
        field.Type = Thrift.Protocol.TType.List;
        field.ID = 4;
        oprot.WriteFieldBegin(field);
        {
          oprot.WriteListBegin(new Thrift.Protocol.TList(Thrift.Protocol.TType.Struct, UsedCars.Count));
          foreach (DailyRaceUsedCar _iter80 in UsedCars)
          {
            _iter80.Write(oprot);
          }
          oprot.WriteListEnd();
        }
        oprot.WriteFieldEnd();
      }
      // A bool cannot be null, so only the flag decides whether this field is written.
      if (__isset.activated) {
        field.Name = "activated";
        field.Type = Thrift.Protocol.TType.Bool;
        field.ID = 5;
        oprot.WriteFieldBegin(field);
        oprot.WriteBool(Activated);
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// Follows Write's presence rules, so optional fields appear only when they would be
    /// serialized.
    /// </summary>
    public override string ToString() {
      System.Text.StringBuilder __sb = new System.Text.StringBuilder("DailyRace(");
      __sb.Append(", LastDailyRaceEnd: ");
      __sb.Append(LastDailyRaceEnd);
      __sb.Append(", Elements: ");
      __sb.Append(Elements);
      if (DailyBosses != null && __isset.dailyBosses) {
        __sb.Append(", DailyBosses: ");
        __sb.Append(DailyBosses);
      }
      if (UsedCars != null && __isset.usedCars) {
        __sb.Append(", UsedCars: ");
        __sb.Append(UsedCars);
      }
      if (__isset.activated) {
        __sb.Append(", Activated: ");
        __sb.Append(Activated);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
