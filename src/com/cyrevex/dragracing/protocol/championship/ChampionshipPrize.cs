/*
 * Holds one championship prize record and moves it to and from a Thrift protocol stream. Each
 * property setter records in the shared __isset struct that its value was assigned, and Write and
 * ToString check those flags so that only assigned fields are emitted. Read fills the object
 * through the same setters, so after decoding, the flags are set for exactly the fields that
 * arrived with the expected wire type. The numeric field IDs 1 to 8 tie Read and Write together,
 * and changing an ID on one side only breaks exchange with peers using the other.
 */
using System;
using System.Text;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace com.cyrevex.dragracing.protocol.championship
{
  [Serializable]
  public class ChampionshipPrize : TAbstractBase, TBase
  {
    /// <summary>
    /// The flags are public and can be changed directly. Clearing one hides that field from Write
    /// and ToString while its backing value stays. A new object starts with every flag false, so it
    /// serializes as an empty struct.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool rankInPercent;
      public bool car;
      public bool cash;
      public bool platinumCrates;
      public bool ironCrates;
      public bool silverMods;
      public bool nextChampionshipScoreBoostInPercent;
      public bool tickets;
    }

    public ChampionshipPrize() {
    }

    /// <summary>
    /// The setter raises the flag even for 0. An explicit RankInPercent = 0 is therefore written to
    /// the wire, while a never-assigned value of 0 is not.
    /// </summary>
    private int _rankInPercent;
    public int RankInPercent {
      get {
        return _rankInPercent;
      }
      set {
        __isset.rankInPercent = true;
        this._rankInPercent = value;
      }
    }

    /// <summary>
    /// Assigning null still raises the car flag. Write and ToString additionally test for null, so
    /// a null Car is omitted anyway.
    /// </summary>
    private string _car;
    public string Car {
      get {
        return _car;
      }
      set {
        __isset.car = true;
        this._car = value;
      }
    }

    private int _cash;
    public int Cash {
      get {
        return _cash;
      }
      set {
        __isset.cash = true;
        this._cash = value;
      }
    }

    private int _platinumCrates;
    public int PlatinumCrates {
      get {
        return _platinumCrates;
      }
      set {
        __isset.platinumCrates = true;
        this._platinumCrates = value;
      }
    }

    private int _ironCrates;
    public int IronCrates {
      get {
        return _ironCrates;
      }
      set {
        __isset.ironCrates = true;
        this._ironCrates = value;
      }
    }

    private int _silverMods;
    public int SilverMods {
      get {
        return _silverMods;
      }
      set {
        __isset.silverMods = true;
        this._silverMods = value;
      }
    }

    private int _nextChampionshipScoreBoostInPercent;
    public int NextChampionshipScoreBoostInPercent {
      get {
        return _nextChampionshipScoreBoostInPercent;
      }
      set {
        __isset.nextChampionshipScoreBoostInPercent = true;
        this._nextChampionshipScoreBoostInPercent = value;
      }
    }

    private int _tickets;
    public int Tickets {
      get {
        return _tickets;
      }
      set {
        __isset.tickets = true;
        this._tickets = value;
      }
    }

    /// <summary>
    /// Consumes fields until the stop marker and assigns each recognised one through its property.
    /// Read never resets the object first, so fields absent from the stream keep any earlier values
    /// and flags when an instance is reused.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      while (true)
      {
        TField field = iprot.ReadFieldBegin();
        // The stop field marks the end of the struct. Without this break the loop would keep
        // reading past it into whatever follows.
        if (field.Type == TType.Stop) { 
          break;
        }
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.I32) {
              RankInPercent = iprot.ReadI32();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == TType.String) {
              Car = iprot.ReadString();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == TType.I32) {
              Cash = iprot.ReadI32();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 4:
            if (field.Type == TType.I32) {
              PlatinumCrates = iprot.ReadI32();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 5:
            if (field.Type == TType.I32) {
              IronCrates = iprot.ReadI32();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 6:
            if (field.Type == TType.I32) {
              SilverMods = iprot.ReadI32();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 7:
            if (field.Type == TType.I32) {
              NextChampionshipScoreBoostInPercent = iprot.ReadI32();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 8:
            if (field.Type == TType.I32) {
              Tickets = iprot.ReadI32();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          // Unknown IDs are skipped rather than rejected, so a stream carrying extra fields still
          // decodes the eight known ones.
          default: 
            TProtocolUtil.Skip(iprot, field.Type);
            break;
        }
        // Each ReadFieldBegin is paired with ReadFieldEnd, matching the Begin/End pairs that Write
        // produces.
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    /// <summary>
    /// Emits flagged fields in ascending ID order. A single TField instance is reused, and its
    /// Name, Type and ID are overwritten before each WriteFieldBegin.
    /// </summary>
    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("ChampionshipPrize");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      if (__isset.rankInPercent) {
        field.Name = "rankInPercent";
        field.Type = TType.I32;
        field.ID = 1;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(RankInPercent);
        oprot.WriteFieldEnd();
      }
      // Both checks are needed. The flag alone would pass a null string to WriteString, and the
      // null test alone would write a Car that was never assigned.
      if (Car != null && __isset.car) {
        field.Name = "car";
        field.Type = TType.String;
        field.ID = 2;
        oprot.WriteFieldBegin(field);
        oprot.WriteString(Car);
        oprot.WriteFieldEnd();
      }
      if (__isset.cash) {
        field.Name = "cash";
        field.Type = TType.I32;
        field.ID = 3;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(Cash);
        oprot.WriteFieldEnd();
      }
      if (__isset.platinumCrates) {
        field.Name = "platinumCrates";
        field.Type = TType.I32;
        field.ID = 4;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(PlatinumCrates);
        oprot.WriteFieldEnd();
      }
      if (__isset.ironCrates) {
        field.Name = "ironCrates";
        field.Type = TType.I32;
        field.ID = 5;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(IronCrates);
        oprot.WriteFieldEnd();
      }
      if (__isset.silverMods) {
        field.Name = "silverMods";
        field.Type = TType.I32;
        field.ID = 6;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(SilverMods);
        oprot.WriteFieldEnd();
      }
      if (__isset.nextChampionshipScoreBoostInPercent) {
        field.Name = "nextChampionshipScoreBoostInPercent";
        field.Type = TType.I32;
        field.ID = 7;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(NextChampionshipScoreBoostInPercent);
        oprot.WriteFieldEnd();
      }
      if (__isset.tickets) {
        field.Name = "tickets";
        field.Type = TType.I32;
        field.ID = 8;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(Tickets);
        oprot.WriteFieldEnd();
      }
      // The stop marker is what ends the loop in Read. Omitting it would make a reader run on into
      // the following data.
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// Lists only flagged fields, separated by commas. For example, with only Cash = 500 and
    /// Tickets = 3 set, the result is "ChampionshipPrize(Cash: 500, Tickets: 3)", and an object
    /// with nothing set gives "ChampionshipPrize()".
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("ChampionshipPrize(");
      // __first suppresses the separator before whichever field happens to print first, since any
      // subset of fields may be present.
      bool __first = true;
      if (__isset.rankInPercent) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("RankInPercent: ");
        __sb.Append(RankInPercent);
      }
      // The same null-and-flag test as in Write keeps the text consistent with what would be
      // serialized.
      if (Car != null && __isset.car) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Car: ");
        __sb.Append(Car);
      }
      if (__isset.cash) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Cash: ");
        __sb.Append(Cash);
      }
      if (__isset.platinumCrates) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("PlatinumCrates: ");
        __sb.Append(PlatinumCrates);
      }
      if (__isset.ironCrates) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("IronCrates: ");
        __sb.Append(IronCrates);
      }
      if (__isset.silverMods) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("SilverMods: ");
        __sb.Append(SilverMods);
      }
      if (__isset.nextChampionshipScoreBoostInPercent) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("NextChampionshipScoreBoostInPercent: ");
        __sb.Append(NextChampionshipScoreBoostInPercent);
      }
      if (__isset.tickets) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Tickets: ");
        __sb.Append(Tickets);
      }
      __sb.Append(")");
      return __sb.ToString();
    }
  }

}
