/*
 * Records one level's name, time, reaction, last date, won flag and win count, all optional, and
 * moves them through a Thrift protocol. Every setter raises a matching __isset flag, and Read
 * assigns through those setters. Write and ToString emit only flagged fields, and they also skip
 * LevelName when it is null. IsWon and WinCount are stored and sent independently, with no check
 * tying one to the other.
 */
using System;
using System.Text;
using Thrift.Protocol;

namespace NetworkModel
{

  /// <summary>
  /// Result of the last run of one level and how many times it was won.
  /// </summary>
  [Serializable]
  public partial class LevelStats : TBase
  {
    /// <summary>
    /// Backing fields default to null, 0 and false until assigned; only __isset records whether a
    /// value was given.
    /// </summary>
    private string _levelName;
    private double _time;
    private double _reaction;
    private long _lastDate;
    private bool _isWon;
    private int _winCount;

    public string LevelName
    {
      get
      {
        return _levelName;
      }
      set
      {
        // The flag goes up even for null; Write still skips the name because it also tests for
        // null.
        __isset.levelName = true;
        this._levelName = value;
      }
    }

    public double Time
    {
      get
      {
        return _time;
      }
      set
      {
        __isset.time = true;
        this._time = value;
      }
    }

    public double Reaction
    {
      get
      {
        return _reaction;
      }
      set
      {
        __isset.reaction = true;
        this._reaction = value;
      }
    }

    public long LastDate
    {
      get
      {
        return _lastDate;
      }
      set
      {
        __isset.lastDate = true;
        this._lastDate = value;
      }
    }

    public bool IsWon
    {
      get
      {
        return _isWon;
      }
      set
      {
        __isset.isWon = true;
        this._isWon = value;
      }
    }

    public int WinCount
    {
      get
      {
        return _winCount;
      }
      set
      {
        __isset.winCount = true;
        this._winCount = value;
      }
    }


    /// <summary>
    /// One flag per field, in the same order as field IDs 1 to 6.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool levelName;
      public bool time;
      public bool reaction;
      public bool lastDate;
      public bool isWon;
      public bool winCount;
    }

    public LevelStats() {
    }

    /// <summary>
    /// Reads until Stop with no required fields; any field missing from the data keeps its default
    /// and stays unflagged.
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
              LevelName = iprot.ReadString();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == TType.Double) {
              Time = iprot.ReadDouble();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == TType.Double) {
              Reaction = iprot.ReadDouble();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 4:
            // LastDate must arrive as I64; an I32 or any other type is skipped, not converted.
            if (field.Type == TType.I64) {
              LastDate = iprot.ReadI64();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 5:
            if (field.Type == TType.Bool) {
              IsWon = iprot.ReadBool();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 6:
            if (field.Type == TType.I32) {
              WinCount = iprot.ReadI32();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          // Unknown IDs are skipped, so data carrying extra fields still reads.
          default: 
            TProtocolUtil.Skip(iprot, field.Type);
            break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    /// <summary>
    /// Emits the flagged fields in ID order and then Stop; a fresh LevelStats writes only the Stop
    /// marker.
    /// </summary>
    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("LevelStats");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // Both tests are needed, because a flagged null name would otherwise be passed to
      // WriteString.
      if (LevelName != null && __isset.levelName) {
        field.Name = "levelName";
        field.Type = TType.String;
        field.ID = 1;
        oprot.WriteFieldBegin(field);
        oprot.WriteString(LevelName);
        oprot.WriteFieldEnd();
      }
      if (__isset.time) {
        field.Name = "time";
        field.Type = TType.Double;
        field.ID = 2;
        oprot.WriteFieldBegin(field);
        oprot.WriteDouble(Time);
        oprot.WriteFieldEnd();
      }
      if (__isset.reaction) {
        field.Name = "reaction";
        field.Type = TType.Double;
        field.ID = 3;
        oprot.WriteFieldBegin(field);
        oprot.WriteDouble(Reaction);
        oprot.WriteFieldEnd();
      }
      if (__isset.lastDate) {
        field.Name = "lastDate";
        field.Type = TType.I64;
        field.ID = 4;
        oprot.WriteFieldBegin(field);
        oprot.WriteI64(LastDate);
        oprot.WriteFieldEnd();
      }
      // IsWon false is still written when flagged, so a reader can tell a set false from an absent
      // field.
      if (__isset.isWon) {
        field.Name = "isWon";
        field.Type = TType.Bool;
        field.ID = 5;
        oprot.WriteFieldBegin(field);
        oprot.WriteBool(IsWon);
        oprot.WriteFieldEnd();
      }
      if (__isset.winCount) {
        field.Name = "winCount";
        field.Type = TType.I32;
        field.ID = 6;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(WinCount);
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// With only IsWon true and WinCount 3 set, the result is "LevelStats(IsWon: True, WinCount:
    /// 3)"; __first keeps the separator off the first entry.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("LevelStats(");
      bool __first = true;
      if (LevelName != null && __isset.levelName) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("LevelName: ");
        __sb.Append(LevelName);
      }
      if (__isset.time) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Time: ");
        __sb.Append(Time);
      }
      if (__isset.reaction) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Reaction: ");
        __sb.Append(Reaction);
      }
      if (__isset.lastDate) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("LastDate: ");
        __sb.Append(LastDate);
      }
      if (__isset.isWon) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("IsWon: ");
        __sb.Append(IsWon);
      }
      if (__isset.winCount) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("WinCount: ");
        __sb.Append(WinCount);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
