/*
 * Holds the player's ladder standing: Rank, DailyReward, NextReward, NextRewardRank, a Cheater
 * flag and an optional nested CollectedReward. Setters raise per-field __isset flags, and Write
 * and ToString emit only flagged fields, in ID order 1 to 6. Read decodes fields by ID through the
 * setters and skips mismatched types and unknown IDs. The nested reward is read and written by
 * delegating to CollectedReward, so its single field travels inside field 6 as a sub-struct.
 */
using System;
using System.Text;
using Thrift.Protocol;

namespace com.cyrevex.dragracing.protocol.ladder
{

  /// <summary>
  /// Ladder state of the player: rank, rewards and the daily reward just collected.
  /// </summary>
  [Serializable]
  public partial class Player : TBase
  {
    private int _rank;
    private int _dailyReward;
    private int _nextReward;
    private int _nextRewardRank;
    /// <summary>
    /// Sent as a Thrift bool in field 5. When flagged, a false value is still written, just like a
    /// numeric 0.
    /// </summary>
    private bool _cheater;
    /// <summary>
    /// Optional nested struct, serialized only when it is both non-null and flagged.
    /// </summary>
    private CollectedReward _collectedDailyReward;

    public int Rank
    {
      get
      {
        return _rank;
      }
      set
      {
        __isset.rank = true;
        this._rank = value;
      }
    }

    public int DailyReward
    {
      get
      {
        return _dailyReward;
      }
      set
      {
        __isset.dailyReward = true;
        this._dailyReward = value;
      }
    }

    public int NextReward
    {
      get
      {
        return _nextReward;
      }
      set
      {
        __isset.nextReward = true;
        this._nextReward = value;
      }
    }

    public int NextRewardRank
    {
      get
      {
        return _nextRewardRank;
      }
      set
      {
        __isset.nextRewardRank = true;
        this._nextRewardRank = value;
      }
    }

    public bool Cheater
    {
      get
      {
        return _cheater;
      }
      set
      {
        __isset.cheater = true;
        this._cheater = value;
      }
    }

    public CollectedReward CollectedDailyReward
    {
      get
      {
        return _collectedDailyReward;
      }
      set
      {
        __isset.collectedDailyReward = true;
        this._collectedDailyReward = value;
      }
    }


    /// <summary>
    /// Per-field presence flags. Write and ToString read these rather than the values, so a default
    /// 0 or false is emitted only if it was assigned.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool rank;
      public bool dailyReward;
      public bool nextReward;
      public bool nextRewardRank;
      public bool cheater;
      public bool collectedDailyReward;
    }

    public Player() {
    }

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
            if (field.Type == TType.I32) {
              // Rank arrives as field 1 here, not field 2 as in Opponent. The two structs use
              // separate ID numbering.
              Rank = iprot.ReadI32();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == TType.I32) {
              DailyReward = iprot.ReadI32();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == TType.I32) {
              NextReward = iprot.ReadI32();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 4:
            if (field.Type == TType.I32) {
              NextRewardRank = iprot.ReadI32();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 5:
            if (field.Type == TType.Bool) {
              // ReadBool runs only when the wire type is Bool. A field 5 of another type leaves
              // Cheater false and unflagged.
              Cheater = iprot.ReadBool();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 6:
            if (field.Type == TType.Struct) {
              // A new CollectedReward is built for each field 6 seen, so a repeated field 6
              // replaces the earlier one. The setter flags it before the nested Read fills in its
              // Reward.
              CollectedDailyReward = new CollectedReward();
              CollectedDailyReward.Read(iprot);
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

    /// <summary>
    /// Fields are written in ID order. Read does not depend on that order, since it switches on
    /// each field's ID.
    /// </summary>
    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("Player");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      if (__isset.rank) {
        field.Name = "rank";
        field.Type = TType.I32;
        field.ID = 1;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(Rank);
        oprot.WriteFieldEnd();
      }
      if (__isset.dailyReward) {
        field.Name = "dailyReward";
        field.Type = TType.I32;
        field.ID = 2;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(DailyReward);
        oprot.WriteFieldEnd();
      }
      if (__isset.nextReward) {
        field.Name = "nextReward";
        field.Type = TType.I32;
        field.ID = 3;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(NextReward);
        oprot.WriteFieldEnd();
      }
      if (__isset.nextRewardRank) {
        field.Name = "nextRewardRank";
        field.Type = TType.I32;
        field.ID = 4;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(NextRewardRank);
        oprot.WriteFieldEnd();
      }
      if (__isset.cheater) {
        field.Name = "cheater";
        field.Type = TType.Bool;
        field.ID = 5;
        oprot.WriteFieldBegin(field);
        oprot.WriteBool(Cheater);
        oprot.WriteFieldEnd();
      }
      // Both checks are needed: the flag alone can be raised by assigning null, and calling Write
      // on a null reference would throw.
      if (CollectedDailyReward != null && __isset.collectedDailyReward) {
        field.Name = "collectedDailyReward";
        field.Type = TType.Struct;
        field.ID = 6;
        oprot.WriteFieldBegin(field);
        CollectedDailyReward.Write(oprot);
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("Player(");
      bool __first = true;
      if (__isset.rank) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Rank: ");
        __sb.Append(Rank);
      }
      if (__isset.dailyReward) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("DailyReward: ");
        __sb.Append(DailyReward);
      }
      if (__isset.nextReward) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("NextReward: ");
        __sb.Append(NextReward);
      }
      if (__isset.nextRewardRank) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("NextRewardRank: ");
        __sb.Append(NextRewardRank);
      }
      if (__isset.cheater) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Cheater: ");
        __sb.Append(Cheater);
      }
      // Uses the same non-null-and-flagged test as Write, so the text lists exactly the fields
      // that would be serialized.
      if (CollectedDailyReward != null && __isset.collectedDailyReward) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("CollectedDailyReward: ");
        __sb.Append(CollectedDailyReward== null ? "<null>" : CollectedDailyReward.ToString());
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
