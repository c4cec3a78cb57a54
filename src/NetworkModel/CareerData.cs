/*
 * Holds the career section as eleven Thrift fields, numbered 1 to 11 in the order the backing
 * fields are declared, each behind a property whose setter also raises its flag in __isset. Read
 * walks a protocol stream field by field and stores each recognised one through its setter,
 * building fresh lists, a map and nested structs; Write and ToString emit only flagged fields, in
 * ID order, and leave out flagged reference fields that are null. Nested CurrentChapter,
 * AchievementData, DailyQuestData and TimeStat values read and write themselves on the same
 * stream, so each leaves the stream positioned after its own part.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Thrift.Protocol;

namespace NetworkModel
{

  /// <summary>
  /// Career progress of the saved profile: fame, shown tips, best times, street race stages,
  /// chapter, achievements, daily quests and the rate-us popup counters.
  /// </summary>
  [Serializable]
  public partial class CareerData : TBase
  {
    /// <summary>
    /// Until assigned or read, reference fields are null rather than empty and value fields hold
    /// 0.0, false and 0, so code reading TipsShowed, TimeStats or StreetRaceStages of a fresh
    /// object must handle null.
    /// </summary>
    private double _fame;
    private List<string> _tipsShowed;
    private List<TimeStat> _timeStats;
    private Dictionary<string, int> _streetRaceStages;
    private CurrentChapter _currentChapter;
    private AchievementData _achievementData;
    private DailyQuestData _dailyQuest;
    private bool _gameWasRated;
    private int _rateUsWinCounter;
    private int _rateUsPopupCounter;
    /// <summary>
    /// Stored, read and written as a plain string with no parsing here; its format is whatever the
    /// callers put in.
    /// </summary>
    private string _rateUsTimestamp;

    public double Fame
    {
      get
      {
        return _fame;
      }
      // Every setter flags its field even when the value is unchanged or the default, and that
      // flag is what lets the value reach Write.
      set
      {
        __isset.fame = true;
        this._fame = value;
      }
    }

    public List<string> TipsShowed
    {
      get
      {
        return _tipsShowed;
      }
      // The setter keeps the list object it is given, so later changes made through any other
      // reference to that list also appear here and in the next Write.
      set
      {
        __isset.tipsShowed = true;
        this._tipsShowed = value;
      }
    }

    public List<TimeStat> TimeStats
    {
      get
      {
        return _timeStats;
      }
      set
      {
        __isset.timeStats = true;
        this._timeStats = value;
      }
    }

    public Dictionary<string, int> StreetRaceStages
    {
      get
      {
        return _streetRaceStages;
      }
      set
      {
        __isset.streetRaceStages = true;
        this._streetRaceStages = value;
      }
    }

    public CurrentChapter CurrentChapter
    {
      get
      {
        return _currentChapter;
      }
      set
      {
        __isset.currentChapter = true;
        this._currentChapter = value;
      }
    }

    public AchievementData AchievementData
    {
      get
      {
        return _achievementData;
      }
      set
      {
        __isset.achievementData = true;
        this._achievementData = value;
      }
    }

    public DailyQuestData DailyQuest
    {
      get
      {
        return _dailyQuest;
      }
      set
      {
        __isset.dailyQuest = true;
        this._dailyQuest = value;
      }
    }

    public bool GameWasRated
    {
      get
      {
        return _gameWasRated;
      }
      set
      {
        __isset.gameWasRated = true;
        this._gameWasRated = value;
      }
    }

    public int RateUsWinCounter
    {
      get
      {
        return _rateUsWinCounter;
      }
      set
      {
        __isset.rateUsWinCounter = true;
        this._rateUsWinCounter = value;
      }
    }

    public int RateUsPopupCounter
    {
      get
      {
        return _rateUsPopupCounter;
      }
      set
      {
        __isset.rateUsPopupCounter = true;
        this._rateUsPopupCounter = value;
      }
    }

    public string RateUsTimestamp
    {
      get
      {
        return _rateUsTimestamp;
      }
      set
      {
        __isset.rateUsTimestamp = true;
        this._rateUsTimestamp = value;
      }
    }


    /// <summary>
    /// Public and held by value: clearing a flag on __isset directly drops that field from Write
    /// and ToString, but changing a copy of the struct changes nothing here.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool fame;
      public bool tipsShowed;
      public bool timeStats;
      public bool streetRaceStages;
      public bool currentChapter;
      public bool achievementData;
      public bool dailyQuest;
      public bool gameWasRated;
      public bool rateUsWinCounter;
      public bool rateUsPopupCounter;
      public bool rateUsTimestamp;
    }

    public CareerData() {
    }

    /// <summary>
    /// A known ID with its expected wire type is stored; anything else, including a known ID sent
    /// with another type, is skipped whole by TProtocolUtil.Skip so reading stays aligned. Fields
    /// missing from the stream keep their current values and flags.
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
            if (field.Type == TType.Double) {
              Fame = iprot.ReadDouble();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == TType.List) {
              {
                // A new list replaces the old one before filling, so reading into the same object
                // twice replaces rather than appends.
                TipsShowed = new List<string>();
                TList _list0 = iprot.ReadListBegin();
                // The count from the list header drives the loop; an empty list still leaves
                // TipsShowed flagged and non-null.
                for( int _i1 = 0; _i1 < _list0.Count; ++_i1)
                {
                  string _elem2;
                  _elem2 = iprot.ReadString();
                  TipsShowed.Add(_elem2);
                }
                iprot.ReadListEnd();
              }
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == TType.List) {
              {
                TimeStats = new List<TimeStat>();
                TList _list3 = iprot.ReadListBegin();
                for( int _i4 = 0; _i4 < _list3.Count; ++_i4)
                {
                  TimeStat _elem5;
                  // Each TimeStat starts empty and reads its own struct from the stream before
                  // being added, so list order follows stream order.
                  _elem5 = new TimeStat();
                  _elem5.Read(iprot);
                  TimeStats.Add(_elem5);
                }
                iprot.ReadListEnd();
              }
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 4:
            if (field.Type == TType.Map) {
              {
                // Keys are strings and values 32-bit stage numbers; a key repeated in the stream
                // keeps the later value because the indexer overwrites.
                StreetRaceStages = new Dictionary<string, int>();
                TMap _map6 = iprot.ReadMapBegin();
                for( int _i7 = 0; _i7 < _map6.Count; ++_i7)
                {
                  string _key8;
                  int _val9;
                  _key8 = iprot.ReadString();
                  _val9 = iprot.ReadI32();
                  StreetRaceStages[_key8] = _val9;
                }
                iprot.ReadMapEnd();
              }
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 5:
            if (field.Type == TType.Struct) {
              // The new CurrentChapter is assigned, and so flagged, before its own Read runs; if
              // that nested read throws, a partly filled object stays in place.
              CurrentChapter = new CurrentChapter();
              CurrentChapter.Read(iprot);
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 6:
            if (field.Type == TType.Struct) {
              AchievementData = new AchievementData();
              AchievementData.Read(iprot);
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 7:
            if (field.Type == TType.Struct) {
              // Only the ID and wire type are checked when reading; the field name dailyQuest and
              // the type DailyQuestData play no part here.
              DailyQuest = new DailyQuestData();
              DailyQuest.Read(iprot);
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 8:
            if (field.Type == TType.Bool) {
              GameWasRated = iprot.ReadBool();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 9:
            if (field.Type == TType.I32) {
              RateUsWinCounter = iprot.ReadI32();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 10:
            if (field.Type == TType.I32) {
              RateUsPopupCounter = iprot.ReadI32();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 11:
            if (field.Type == TType.String) {
              RateUsTimestamp = iprot.ReadString();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          // Unknown IDs are skipped whole, keeping the stream at the next field.
          default: 
            TProtocolUtil.Skip(iprot, field.Type);
            break;
        }
        // Called after every field, skipped or stored, to keep field framing balanced.
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    /// <summary>
    /// Fields go out in ID order, each with the name, wire type and ID that Read matches on the way
    /// back in.
    /// </summary>
    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("CareerData");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      if (__isset.fame) {
        field.Name = "fame";
        field.Type = TType.Double;
        field.ID = 1;
        oprot.WriteFieldBegin(field);
        oprot.WriteDouble(Fame);
        oprot.WriteFieldEnd();
      }
      // Reference fields need both a non-null value and the flag; a TipsShowed set to null is left
      // out, and a later Read of this output keeps whatever its target already held.
      if (TipsShowed != null && __isset.tipsShowed) {
        field.Name = "tipsShowed";
        field.Type = TType.List;
        field.ID = 2;
        oprot.WriteFieldBegin(field);
        {
          // The header carries element type and count, taken from the list at this moment, then
          // the elements follow.
          oprot.WriteListBegin(new TList(TType.String, TipsShowed.Count));
          foreach (string _iter10 in TipsShowed)
          {
            oprot.WriteString(_iter10);
          }
          oprot.WriteListEnd();
        }
        oprot.WriteFieldEnd();
      }
      if (TimeStats != null && __isset.timeStats) {
        field.Name = "timeStats";
        field.Type = TType.List;
        field.ID = 3;
        oprot.WriteFieldBegin(field);
        {
          // TimeStat elements are written as nested structs, each by its own Write.
          oprot.WriteListBegin(new TList(TType.Struct, TimeStats.Count));
          foreach (TimeStat _iter11 in TimeStats)
          {
            _iter11.Write(oprot);
          }
          oprot.WriteListEnd();
        }
        oprot.WriteFieldEnd();
      }
      if (StreetRaceStages != null && __isset.streetRaceStages) {
        field.Name = "streetRaceStages";
        field.Type = TType.Map;
        field.ID = 4;
        oprot.WriteFieldBegin(field);
        {
          // Key type string, value type I32 and the count come first; pairs follow the
          // dictionary's enumeration order, and changing the dictionary during this walk would
          // throw.
          oprot.WriteMapBegin(new TMap(TType.String, TType.I32, StreetRaceStages.Count));
          foreach (string _iter12 in StreetRaceStages.Keys)
          {
            oprot.WriteString(_iter12);
            oprot.WriteI32(StreetRaceStages[_iter12]);
          }
          oprot.WriteMapEnd();
        }
        oprot.WriteFieldEnd();
      }
      // Nested structs write their own fields and Stop marker between this field's begin and end.
      if (CurrentChapter != null && __isset.currentChapter) {
        field.Name = "currentChapter";
        field.Type = TType.Struct;
        field.ID = 5;
        oprot.WriteFieldBegin(field);
        CurrentChapter.Write(oprot);
        oprot.WriteFieldEnd();
      }
      if (AchievementData != null && __isset.achievementData) {
        field.Name = "achievementData";
        field.Type = TType.Struct;
        field.ID = 6;
        oprot.WriteFieldBegin(field);
        AchievementData.Write(oprot);
        oprot.WriteFieldEnd();
      }
      if (DailyQuest != null && __isset.dailyQuest) {
        field.Name = "dailyQuest";
        field.Type = TType.Struct;
        field.ID = 7;
        oprot.WriteFieldBegin(field);
        DailyQuest.Write(oprot);
        oprot.WriteFieldEnd();
      }
      // Value fields have no null test: a flagged false or 0 is still written.
      if (__isset.gameWasRated) {
        field.Name = "gameWasRated";
        field.Type = TType.Bool;
        field.ID = 8;
        oprot.WriteFieldBegin(field);
        oprot.WriteBool(GameWasRated);
        oprot.WriteFieldEnd();
      }
      if (__isset.rateUsWinCounter) {
        field.Name = "rateUsWinCounter";
        field.Type = TType.I32;
        field.ID = 9;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(RateUsWinCounter);
        oprot.WriteFieldEnd();
      }
      if (__isset.rateUsPopupCounter) {
        field.Name = "rateUsPopupCounter";
        field.Type = TType.I32;
        field.ID = 10;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(RateUsPopupCounter);
        oprot.WriteFieldEnd();
      }
      if (RateUsTimestamp != null && __isset.rateUsTimestamp) {
        field.Name = "rateUsTimestamp";
        field.Type = TType.String;
        field.ID = 11;
        oprot.WriteFieldBegin(field);
        oprot.WriteString(RateUsTimestamp);
        oprot.WriteFieldEnd();
      }
      // The Stop marker closes the struct and is what ends Read's loop.
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// Lists flagged fields in ID order, separated by commas, e.g. Fame 120 and GameWasRated true
    /// give CareerData(Fame: 120, GameWasRated: True); lists and the map print through their own
    /// ToString, which gives the type name rather than the contents.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("CareerData(");
      bool __first = true;
      if (__isset.fame) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Fame: ");
        // StringBuilder formats the double with the current culture, so a fractional fame may
        // print with a comma as the decimal separator.
        __sb.Append(Fame);
      }
      if (TipsShowed != null && __isset.tipsShowed) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("TipsShowed: ");
        __sb.Append(TipsShowed);
      }
      if (TimeStats != null && __isset.timeStats) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("TimeStats: ");
        __sb.Append(TimeStats);
      }
      if (StreetRaceStages != null && __isset.streetRaceStages) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("StreetRaceStages: ");
        __sb.Append(StreetRaceStages);
      }
      if (CurrentChapter != null && __isset.currentChapter) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("CurrentChapter: ");
        // Nested structs contribute whatever their own ToString returns.
        __sb.Append(CurrentChapter== null ? "<null>" : CurrentChapter.ToString());
      }
      if (AchievementData != null && __isset.achievementData) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("AchievementData: ");
        __sb.Append(AchievementData== null ? "<null>" : AchievementData.ToString());
      }
      if (DailyQuest != null && __isset.dailyQuest) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("DailyQuest: ");
        __sb.Append(DailyQuest== null ? "<null>" : DailyQuest.ToString());
      }
      if (__isset.gameWasRated) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("GameWasRated: ");
        __sb.Append(GameWasRated);
      }
      if (__isset.rateUsWinCounter) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("RateUsWinCounter: ");
        __sb.Append(RateUsWinCounter);
      }
      if (__isset.rateUsPopupCounter) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("RateUsPopupCounter: ");
        __sb.Append(RateUsPopupCounter);
      }
      // RateUsTimestamp is printed as stored, without quotes, so an empty string shows as nothing
      // after the label.
      if (RateUsTimestamp != null && __isset.rateUsTimestamp) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("RateUsTimestamp: ");
        __sb.Append(RateUsTimestamp);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
