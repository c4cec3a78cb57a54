/*
 * Moves one championship result between the object and a Thrift protocol. Read fills the
 * properties from the stream field by field, Write sends only the fields whose __isset flag is on,
 * and ToString lists those same fields. The property setters are what turn the flags on, so a
 * caller's assignments, Read and Write all meet in the shared __isset state.
 */
using System;
using System.Text;
using Thrift.Protocol;

namespace com.cyrevex.dragracing.protocol.championship
{

  /// <summary>
  /// Final place of the player in a finished championship and the prize won.
  /// </summary>
  [Serializable]
  public partial class ChampionshipResult : TBase
  {
    /// <summary>
    /// Wire ids: 1 is Id (binary), 2 is Rank and 3 is Participants (both i32), and 4 is Prize
    /// (struct). Read and Write must use the same numbers and types.
    /// </summary>
    private byte[] _id;
    private int _rank;
    private int _participants;
    private ChampionshipPrize _prize;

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

    public ChampionshipPrize Prize
    {
      get
      {
        return _prize;
      }
      set
      {
        __isset.prize = true;
        this._prize = value;
      }
    }


    /// <summary>
    /// Each flag is set by its property setter and is never cleared in this class. A Rank of 0
    /// assigned through the property is still written, while a Rank never assigned is left out.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool id;
      public bool rank;
      public bool participants;
      public bool prize;
    }

    public ChampionshipResult() {
    }

    public void Read (TProtocol iprot)
    {
      TField field;
      iprot.ReadStructBegin();
      // The loop runs until the Stop marker. An unknown id, or a known id with an unexpected type,
      // is passed over with TProtocolUtil.Skip, so extra fields do not stop the read. Fields
      // missing from the stream keep their earlier values and flags, because nothing is reset
      // first.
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
              Id = iprot.ReadBinary();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == TType.I32) {
              Rank = iprot.ReadI32();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == TType.I32) {
              Participants = iprot.ReadI32();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 4:
            if (field.Type == TType.Struct) {
              // A new ChampionshipPrize is created and reads its own nested struct from the
              // current position in the same protocol.
              Prize = new ChampionshipPrize();
              Prize.Read(iprot);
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
      TStruct struc = new TStruct("ChampionshipResult");
      oprot.WriteStructBegin(struc);
      // One TField is reused for all fields. Name, Type and ID are reassigned before each
      // WriteFieldBegin.
      TField field = new TField();
      // Reference fields need both the flag and a non-null value. Assigning null through the
      // setter turns the flag on, yet nothing is written.
      if (Id != null && __isset.id) {
        field.Name = "id";
        field.Type = TType.String;
        field.ID = 1;
        oprot.WriteFieldBegin(field);
        oprot.WriteBinary(Id);
        oprot.WriteFieldEnd();
      }
      if (__isset.rank) {
        field.Name = "rank";
        field.Type = TType.I32;
        field.ID = 2;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(Rank);
        oprot.WriteFieldEnd();
      }
      if (__isset.participants) {
        field.Name = "participants";
        field.Type = TType.I32;
        field.ID = 3;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(Participants);
        oprot.WriteFieldEnd();
      }
      if (Prize != null && __isset.prize) {
        field.Name = "prize";
        field.Type = TType.Struct;
        field.ID = 4;
        oprot.WriteFieldBegin(field);
        Prize.Write(oprot);
        oprot.WriteFieldEnd();
      }
      // The Stop field closes the struct and is what ends the field loop on the reading side.
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("ChampionshipResult(");
      bool __first = true;
      if (Id != null && __isset.id) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Id: ");
        // The byte array goes through Append(object), so the text holds the array's type name
        // rather than its bytes.
        __sb.Append(Id);
      }
      if (__isset.rank) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Rank: ");
        __sb.Append(Rank);
      }
      if (__isset.participants) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Participants: ");
        __sb.Append(Participants);
      }
      if (Prize != null && __isset.prize) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Prize: ");
        __sb.Append(Prize== null ? "<null>" : Prize.ToString());
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
