/*
 * Holds four 32-bit integer results of a championship bonus and converts them to and from a Thrift
 * protocol stream. Each property setter marks its field in __isset, and Write and ToString emit
 * only marked fields, so an unassigned value is left off the wire rather than sent as zero. Read
 * walks the incoming fields until the stop marker and routes each one to its setter by field ID,
 * and the setter then sets the flag. A round trip therefore keeps both the values and which of
 * them were present.
 */
namespace com.cyrevex.dragracing.protocol.championship {
  /**
   * Bonus response
   */
  [System.Serializable]
  public class ChampionshipBonusResponse : Thrift.Protocol.TAbstractBase, Thrift.Protocol.TBase {
    /**
     * rank in championship done
     */
    private int _rank;

    /**
     * total score in championship
     */
    private int _scoreTotal;

    /**
     * count of participants
     */
    private int _participants;

    /**
     * Percent of bought boosters
     */
    private int _bonusPurchasedBoosterInPercent;

    /// <summary>
    /// One flag per field, set by the matching property setter and never cleared by the code here.
    /// It tells "assigned 0" apart from "never assigned", since both read back as 0 through the
    /// property.
    /// </summary>
    [System.Serializable]
    public struct Isset {
      public bool rank;

      public bool scoreTotal;

      public bool participants;

      public bool bonusPurchasedBoosterInPercent;
    }

    public ChampionshipBonusResponse() {
    }

    public int Rank {
      get {
        return _rank;
      }
      set {
        // The flag is set before the value is stored so that Write includes the field. Assigning
        // Rank = 0 still sends field 1 with the value 0.
        __isset.rank = true;
        this._rank = value;
      }
    }

    public int ScoreTotal {
      get {
        return _scoreTotal;
      }
      set {
        __isset.scoreTotal = true;
        this._scoreTotal = value;
      }
    }

    public int Participants {
      get {
        return _participants;
      }
      set {
        __isset.participants = true;
        this._participants = value;
      }
    }

    public int BonusPurchasedBoosterInPercent {
      get {
        return _bonusPurchasedBoosterInPercent;
      }
      set {
        __isset.bonusPurchasedBoosterInPercent = true;
        this._bonusPurchasedBoosterInPercent = value;
      }
    }


    public Isset __isset;

    /// <summary>
    /// Fields may arrive in any order and are matched by ID, not by position. Read does not reset
    /// existing values or flags, so on a reused object a field missing from the input keeps its
    /// earlier value and its set flag.
    /// </summary>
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
            // A field with the expected ID but a different wire type is skipped instead of read,
            // which leaves Rank and its flag as they were.
            if (field.Type == Thrift.Protocol.TType.I32) {
              Rank = iprot.ReadI32();
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == Thrift.Protocol.TType.I32) {
              ScoreTotal = iprot.ReadI32();
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == Thrift.Protocol.TType.I32) {
              Participants = iprot.ReadI32();
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 4:
            if (field.Type == Thrift.Protocol.TType.I32) {
              BonusPurchasedBoosterInPercent = iprot.ReadI32();
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          // Unknown IDs are skipped whole, so input from a sender with extra fields can still be
          // read.
          default: 
            Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(Thrift.Protocol.TProtocol oprot) {
      Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("ChampionshipBonusResponse");
      oprot.WriteStructBegin(struc);
      // One TField is reused for all four fields, so Name, Type and ID are all overwritten before
      // each WriteFieldBegin. The IDs 1 to 4 used here must match the cases in Read.
      Thrift.Protocol.TField field = new Thrift.Protocol.TField();
      if (__isset.rank) {
        field.Name = "rank";
        field.Type = Thrift.Protocol.TType.I32;
        field.ID = 1;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(Rank);
        oprot.WriteFieldEnd();
      }
      if (__isset.scoreTotal) {
        field.Name = "scoreTotal";
        field.Type = Thrift.Protocol.TType.I32;
        field.ID = 2;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(ScoreTotal);
        oprot.WriteFieldEnd();
      }
      if (__isset.participants) {
        field.Name = "participants";
        field.Type = Thrift.Protocol.TType.I32;
        field.ID = 3;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(Participants);
        oprot.WriteFieldEnd();
      }
      if (__isset.bonusPurchasedBoosterInPercent) {
        field.Name = "bonusPurchasedBoosterInPercent";
        field.Type = Thrift.Protocol.TType.I32;
        field.ID = 4;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(BonusPurchasedBoosterInPercent);
        oprot.WriteFieldEnd();
      }
      // The stop marker ends the field list, and Read's loop depends on it to exit.
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      System.Text.StringBuilder __sb = new System.Text.StringBuilder("ChampionshipBonusResponse(");
      // __first puts ", " before every emitted field except the first. With only Rank = 3 and
      // Participants = 10 set, the result is "ChampionshipBonusResponse(Rank: 3, Participants:
      // 10)"; with nothing set it is "ChampionshipBonusResponse()".
      bool __first = true;
      if (__isset.rank) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Rank: ");
        __sb.Append(Rank);
      }
      if (__isset.scoreTotal) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("ScoreTotal: ");
        __sb.Append(ScoreTotal);
      }
      if (__isset.participants) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Participants: ");
        __sb.Append(Participants);
      }
      if (__isset.bonusPurchasedBoosterInPercent) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("BonusPurchasedBoosterInPercent: ");
        __sb.Append(BonusPurchasedBoosterInPercent);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
