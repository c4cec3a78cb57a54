/*
 * Holds one player's championship state as twelve optional fields and moves it to and from a
 * Thrift protocol. Each property setter records in __isset that the field was assigned. Write then
 * emits only fields whose flag is set, and reference fields only when they are also non-null, in
 * id order 1 to 12, and ends with a stop marker. Read walks the incoming fields until that stop
 * marker and assigns through the same setters, so the flags reflect what arrived; it skips unknown
 * ids and mismatched wire types. ChampionshipDay and ChampionshipPrize entries nest through their
 * own Read and Write, and ToString lists the same fields Write would send.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Thrift.Protocol;

namespace com.cyrevex.dragracing.protocol.championship
{

  /// <summary>
  /// State of the current championship for the player; without an id no championship runs.
  /// </summary>
  [Serializable]
  public partial class ChampionshipStatus : TBase
  {
    /// <summary>
    /// Raw bytes, sent on the wire as a Thrift binary string under field id 1.
    /// </summary>
    private byte[] _id;
    private int _day;
    private List<ChampionshipDay> _days;
    private List<ChampionshipPrize> _prizes;
    /// <summary>
    /// Rank, Score and Participants are fields 5 to 7. They are plain 32-bit integers, and nothing
    /// here checks their range in either direction.
    /// </summary>
    private int _rank;
    private int _score;
    private int _participants;
    /// <summary>
    /// The three countdowns, fields 8 to 10, are bare second counts. Nothing here converts them or
    /// checks their sign, so zero or negative values pass through unchanged.
    /// </summary>
    private int _dayEndsInSeconds;
    private int _championshipEndsInSeconds;
    private int _startsInSeconds;
    /// <summary>
    /// Url and Extra are Thrift strings, fields 11 and 12. Like Id, Days and Prizes, they are
    /// written only when non-null as well as flagged.
    /// </summary>
    private string _url;
    private string _extra;

    public byte[] Id
    {
      get
      {
        return _id;
      }
      set
      {
        // Any assignment marks the field as set, including null. Write still leaves out a null Id
        // because it checks both the value and the flag.
        __isset.id = true;
        this._id = value;
      }
    }

    public int Day
    {
      get
      {
        return _day;
      }
      set
      {
        // For value fields the flag is the only way to tell an assigned 0 from the default 0. Day
        // = 0 is written; an untouched Day is not.
        __isset.day = true;
        this._day = value;
      }
    }

    public List<ChampionshipDay> Days
    {
      get
      {
        return _days;
      }
      set
      {
        __isset.days = true;
        this._days = value;
      }
    }

    public List<ChampionshipPrize> Prizes
    {
      get
      {
        return _prizes;
      }
      set
      {
        __isset.prizes = true;
        this._prizes = value;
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

    public int Score
    {
      get
      {
        return _score;
      }
      set
      {
        __isset.score = true;
        this._score = value;
      }
    }

    public int Participants
    {
      get
      {
        return _participants;
      }
      set
      {
        __isset.participants = true;
        this._participants = value;
      }
    }

    public int DayEndsInSeconds
    {
      get
      {
        return _dayEndsInSeconds;
      }
      set
      {
        __isset.dayEndsInSeconds = true;
        this._dayEndsInSeconds = value;
      }
    }

    public int ChampionshipEndsInSeconds
    {
      get
      {
        return _championshipEndsInSeconds;
      }
      set
      {
        __isset.championshipEndsInSeconds = true;
        this._championshipEndsInSeconds = value;
      }
    }

    public int StartsInSeconds
    {
      get
      {
        return _startsInSeconds;
      }
      set
      {
        __isset.startsInSeconds = true;
        this._startsInSeconds = value;
      }
    }

    public string Url
    {
      get
      {
        return _url;
      }
      set
      {
        __isset.url = true;
        this._url = value;
      }
    }

    public string Extra
    {
      get
      {
        return _extra;
      }
      set
      {
        __isset.extra = true;
        this._extra = value;
      }
    }


    /// <summary>
    /// Public, so callers can see which fields arrived or clear a flag to keep a field out of
    /// Write. Read never resets these flags, so a reused instance keeps flags from earlier reads or
    /// assignments.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool id;
      public bool day;
      public bool days;
      public bool prizes;
      public bool rank;
      public bool score;
      public bool participants;
      public bool dayEndsInSeconds;
      public bool championshipEndsInSeconds;
      public bool startsInSeconds;
      public bool url;
      public bool extra;
    }

    /// <summary>
    /// Starts with every field at its default and every flag false, so Write on a fresh instance
    /// emits only the stop marker.
    /// </summary>
    public ChampionshipStatus() {
    }

    /// <summary>
    /// Fills this instance from iprot, which must be positioned at the start of a
    /// ChampionshipStatus struct. Fields absent from the stream keep their current values and
    /// flags.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      TField field;
      iprot.ReadStructBegin();
      while (true)
      {
        field = iprot.ReadFieldBegin();
        // The stop marker ends the struct and is the only way out of the loop.
        if (field.Type == TType.Stop) { 
          break;
        }
        switch (field.ID)
        {
          case 1:
            // A known id with the wrong wire type is skipped, leaving the property and its flag as
            // they were. For example, field 2 sent as a string keeps Day at 0 and __isset.day
            // false on a fresh instance.
            if (field.Type == TType.String) {
              Id = iprot.ReadBinary();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == TType.I32) {
              Day = iprot.ReadI32();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == TType.List) {
              {
                // Each field 3 creates a new list, so a repeated field 3 keeps only the last list.
                // Each element is read as a full nested ChampionshipDay struct.
                Days = new List<ChampionshipDay>();
                TList _list0 = iprot.ReadListBegin();
                // Reads exactly the count in the list header. With a count of 0, Days ends up as
                // an empty list with its flag set, not null.
                for( int _i1 = 0; _i1 < _list0.Count; ++_i1)
                {
                  ChampionshipDay _elem2;
                  _elem2 = new ChampionshipDay();
                  _elem2.Read(iprot);
                  Days.Add(_elem2);
                }
                iprot.ReadListEnd();
              }
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 4:
            if (field.Type == TType.List) {
              {
                // Same handling as Days: a fresh list for each field 4, with each
                // ChampionshipPrize read through its own Read.
                Prizes = new List<ChampionshipPrize>();
                TList _list3 = iprot.ReadListBegin();
                for( int _i4 = 0; _i4 < _list3.Count; ++_i4)
                {
                  ChampionshipPrize _elem5;
                  _elem5 = new ChampionshipPrize();
                  _elem5.Read(iprot);
                  Prizes.Add(_elem5);
                }
                iprot.ReadListEnd();
              }
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 5:
            if (field.Type == TType.I32) {
              Rank = iprot.ReadI32();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 6:
            if (field.Type == TType.I32) {
              Score = iprot.ReadI32();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 7:
            if (field.Type == TType.I32) {
              Participants = iprot.ReadI32();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 8:
            if (field.Type == TType.I32) {
              DayEndsInSeconds = iprot.ReadI32();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 9:
            if (field.Type == TType.I32) {
              ChampionshipEndsInSeconds = iprot.ReadI32();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 10:
            if (field.Type == TType.I32) {
              StartsInSeconds = iprot.ReadI32();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 11:
            if (field.Type == TType.String) {
              Url = iprot.ReadString();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 12:
            if (field.Type == TType.String) {
              Extra = iprot.ReadString();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          // Unknown ids are skipped whole, so extra fields in the stream don't disturb the fields
          // that follow.
          default: 
            TProtocolUtil.Skip(iprot, field.Type);
            break;
        }
        // Called after every field, skipped ones included, to keep the protocol's field framing
        // balanced.
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    /// <summary>
    /// Each block sets name, type and id on the one reused TField before calling WriteFieldBegin.
    /// </summary>
    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("ChampionshipStatus");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // Reference fields need both a non-null value and a set flag; an Id set to null is left out.
      if (Id != null && __isset.id) {
        field.Name = "id";
        field.Type = TType.String;
        field.ID = 1;
        oprot.WriteFieldBegin(field);
        oprot.WriteBinary(Id);
        oprot.WriteFieldEnd();
      }
      // Value fields need only their flag.
      if (__isset.day) {
        field.Name = "day";
        field.Type = TType.I32;
        field.ID = 2;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(Day);
        oprot.WriteFieldEnd();
      }
      if (Days != null && __isset.days) {
        field.Name = "days";
        field.Type = TType.List;
        field.ID = 3;
        oprot.WriteFieldBegin(field);
        {
          // The element count goes into the list header before the elements, so Days must not
          // change while Write runs; foreach throws if the list is modified.
          oprot.WriteListBegin(new TList(TType.Struct, Days.Count));
          foreach (ChampionshipDay _iter6 in Days)
          {
            _iter6.Write(oprot);
          }
          oprot.WriteListEnd();
        }
        oprot.WriteFieldEnd();
      }
      if (Prizes != null && __isset.prizes) {
        field.Name = "prizes";
        field.Type = TType.List;
        field.ID = 4;
        oprot.WriteFieldBegin(field);
        {
          oprot.WriteListBegin(new TList(TType.Struct, Prizes.Count));
          foreach (ChampionshipPrize _iter7 in Prizes)
          {
            _iter7.Write(oprot);
          }
          oprot.WriteListEnd();
        }
        oprot.WriteFieldEnd();
      }
      if (__isset.rank) {
        field.Name = "rank";
        field.Type = TType.I32;
        field.ID = 5;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(Rank);
        oprot.WriteFieldEnd();
      }
      if (__isset.score) {
        field.Name = "score";
        field.Type = TType.I32;
        field.ID = 6;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(Score);
        oprot.WriteFieldEnd();
      }
      if (__isset.participants) {
        field.Name = "participants";
        field.Type = TType.I32;
        field.ID = 7;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(Participants);
        oprot.WriteFieldEnd();
      }
      if (__isset.dayEndsInSeconds) {
        field.Name = "dayEndsInSeconds";
        field.Type = TType.I32;
        field.ID = 8;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(DayEndsInSeconds);
        oprot.WriteFieldEnd();
      }
      if (__isset.championshipEndsInSeconds) {
        field.Name = "championshipEndsInSeconds";
        field.Type = TType.I32;
        field.ID = 9;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(ChampionshipEndsInSeconds);
        oprot.WriteFieldEnd();
      }
      if (__isset.startsInSeconds) {
        field.Name = "startsInSeconds";
        field.Type = TType.I32;
        field.ID = 10;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(StartsInSeconds);
        oprot.WriteFieldEnd();
      }
      if (Url != null && __isset.url) {
        field.Name = "url";
        field.Type = TType.String;
        field.ID = 11;
        oprot.WriteFieldBegin(field);
        oprot.WriteString(Url);
        oprot.WriteFieldEnd();
      }
      if (Extra != null && __isset.extra) {
        field.Name = "extra";
        field.Type = TType.String;
        field.ID = 12;
        oprot.WriteFieldBegin(field);
        oprot.WriteString(Extra);
        oprot.WriteFieldEnd();
      }
      // The stop marker is what lets a reader's field loop end.
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// Lists only the fields Write would emit, separated by commas. For example, with only Day = 3
    /// and Rank = 7 set, it returns ChampionshipStatus(Day: 3, Rank: 7).
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("ChampionshipStatus(");
      bool __first = true;
      if (Id != null && __isset.id) {
        // __first keeps the separator off the first printed field.
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Id: ");
        // Appending the byte array uses its object ToString, which gives the type name rather than
        // the bytes. The Days and Prizes lists below print the same way.
        __sb.Append(Id);
      }
      if (__isset.day) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Day: ");
        __sb.Append(Day);
      }
      if (Days != null && __isset.days) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Days: ");
        __sb.Append(Days);
      }
      if (Prizes != null && __isset.prizes) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Prizes: ");
        __sb.Append(Prizes);
      }
      if (__isset.rank) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Rank: ");
        __sb.Append(Rank);
      }
      if (__isset.score) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Score: ");
        __sb.Append(Score);
      }
      if (__isset.participants) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Participants: ");
        __sb.Append(Participants);
      }
      if (__isset.dayEndsInSeconds) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("DayEndsInSeconds: ");
        __sb.Append(DayEndsInSeconds);
      }
      if (__isset.championshipEndsInSeconds) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("ChampionshipEndsInSeconds: ");
        __sb.Append(ChampionshipEndsInSeconds);
      }
      if (__isset.startsInSeconds) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("StartsInSeconds: ");
        __sb.Append(StartsInSeconds);
      }
      if (Url != null && __isset.url) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Url: ");
        __sb.Append(Url);
      }
      if (Extra != null && __isset.extra) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Extra: ");
        __sb.Append(Extra);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
