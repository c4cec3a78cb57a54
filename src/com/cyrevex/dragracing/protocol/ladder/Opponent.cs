/*
 * Carries one ladder opponent: a byte id plus four 32-bit numbers for Rank, DailyReward,
 * NextReward and NextRewardRank. Each setter raises its own __isset flag. Write and ToString
 * include a field only when its flag is set, so unset numbers are left out rather than sent as 0.
 * Read takes fields 1 to 5 in any order, assigns those whose wire type matches through the
 * setters, and skips the rest, including unknown IDs.
 */
using System;
using System.Text;
using Thrift.Protocol;

namespace com.cyrevex.dragracing.protocol.ladder
{

  /// <summary>
  /// Ladder opponent of a race context with its rank and rewards.
  /// </summary>
  [Serializable]
  public partial class Opponent : TBase
  {
    /// <summary>
    /// Raw bytes sent as a Thrift binary. The value is written only when it is non-null and
    /// flagged.
    /// </summary>
    private byte[] _id;
    private int _rank;
    private int _dailyReward;
    private int _nextReward;
    private int _nextRewardRank;

    public byte[] Id
    {
      get
      {
        return _id;
      }
      set
      {
        __isset.id = true;
        this._id = value;
      }
    }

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


    /// <summary>
    /// Public flags, one per field, that Write and ToString consult. Clearing one drops that field
    /// from output while the stored value stays.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool id;
      public bool rank;
      public bool dailyReward;
      public bool nextReward;
      public bool nextRewardRank;
    }

    public Opponent() {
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
            if (field.Type == TType.String) {
              // Thrift binary values share the String wire type, so the check is against
              // TType.String while the value is read as raw bytes.
              Id = iprot.ReadBinary();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == TType.I32) {
              // Rank is accepted only as I32. Any other type for ID 2 is skipped, and Rank stays 0
              // and unflagged.
              Rank = iprot.ReadI32();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == TType.I32) {
              DailyReward = iprot.ReadI32();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 4:
            if (field.Type == TType.I32) {
              NextReward = iprot.ReadI32();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 5:
            if (field.Type == TType.I32) {
              NextRewardRank = iprot.ReadI32();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          // Unknown field IDs are skipped whole, so a message from a sender with extra fields can
          // still be read.
          default: 
            TProtocolUtil.Skip(iprot, field.Type);
            break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("Opponent");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // The id needs both a reference and its flag. Assigning null through the setter raises the
      // flag yet still keeps the field off the wire.
      if (Id != null && __isset.id) {
        field.Name = "id";
        field.Type = TType.String;
        field.ID = 1;
        oprot.WriteFieldBegin(field);
        oprot.WriteBinary(Id);
        oprot.WriteFieldEnd();
      }
      // Numeric fields test only the flag: a Rank assigned 0 is written, while a Rank never
      // assigned is not.
      if (__isset.rank) {
        field.Name = "rank";
        field.Type = TType.I32;
        field.ID = 2;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(Rank);
        oprot.WriteFieldEnd();
      }
      if (__isset.dailyReward) {
        field.Name = "dailyReward";
        field.Type = TType.I32;
        field.ID = 3;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(DailyReward);
        oprot.WriteFieldEnd();
      }
      if (__isset.nextReward) {
        field.Name = "nextReward";
        field.Type = TType.I32;
        field.ID = 4;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(NextReward);
        oprot.WriteFieldEnd();
      }
      if (__isset.nextRewardRank) {
        field.Name = "nextRewardRank";
        field.Type = TType.I32;
        field.ID = 5;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(NextRewardRank);
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("Opponent(");
      bool __first = true;
      if (Id != null && __isset.id) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Id: ");
        __sb.Append(Id);
      }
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
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
