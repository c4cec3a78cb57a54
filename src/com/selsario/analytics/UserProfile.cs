/*
 * Holds a snapshot of player state in eleven fields and serializes it with a Thrift TProtocol. The
 * fields are a string id, six 32-bit counters, two nested Currency structs, a nested
 * BasePaymentInfo struct and a byte array. Every field is required: Write emits all eleven in ID
 * order with no presence checks. Read throws INVALID_DATA after the struct ends if any field did
 * not arrive with its expected wire type. Nested structs are read and written by their own Read
 * and Write on the same protocol, between this struct's field header and field end.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using System.Xml.XPath;

namespace com.selsario.analytics {
  /// <summary>
  /// Данные о текущем состоянии игрока.
  /// </summary>
  [Serializable]
  public class UserProfile : Thrift.Protocol.TAbstractBase, Thrift.Protocol.TBase
  {

    /// <summary>
    /// Leaves Uid, both currencies, PayInfo and Ext_profile null. Write calls the nested structs'
    /// Write directly, so they must be assigned, by the full constructor or by Read, before
    /// writing.
    /// </summary>
    public UserProfile() {
    }

    /// <summary>
    /// Stores each argument as given, keeping the nested objects and the byte array as references;
    /// no argument is checked.
    /// </summary>
    public UserProfile(string uid, int ingame_time, int sessions, int tutor_step, int level, com.selsario.analytics.Currency currency_premium, com.selsario.analytics.Currency currency_common, int cars, int cars_race, com.selsario.analytics.BasePaymentInfo payInfo, byte[] ext_profile) : this() {
      this.Uid = uid;
      this.Ingame_time = ingame_time;
      this.Sessions = sessions;
      this.Tutor_step = tutor_step;
      this.Level = level;
      this.Currency_premium = currency_premium;
      this.Currency_common = currency_common;
      this.Cars = cars;
      this.Cars_race = cars_race;
      this.PayInfo = payInfo;
      this.Ext_profile = ext_profile;
    }

    public string Uid { get; set; }

    public int Ingame_time { get; set; }

    public int Sessions { get; set; }

    public int Tutor_step { get; set; }

    public int Level { get; set; }

    public Currency Currency_premium { get; set; }

    public Currency Currency_common { get; set; }

    public int Cars { get; set; }

    public int Cars_race { get; set; }

    public BasePaymentInfo PayInfo { get; set; }

    /// <summary>
    /// extended user profile
    /// </summary>
    public byte[] Ext_profile { get; set; }

    public void Read (Thrift.Protocol.TProtocol iprot)
    {
      // There is one local flag per field because all eleven are required. A field whose ID
      // matches but whose wire type differs is skipped and leaves its flag false.
      bool isset_uid = false;
      bool isset_ingame_time = false;
      bool isset_sessions = false;
      bool isset_tutor_step = false;
      bool isset_level = false;
      bool isset_currency_premium = false;
      bool isset_currency_common = false;
      bool isset_cars = false;
      bool isset_cars_race = false;
      bool isset_payInfo = false;
      bool isset_ext_profile = false;
      iprot.ReadStructBegin();
      // Fields may arrive in any order because the switch dispatches on ID; a repeated ID
      // overwrites the earlier value.
      while (true)
      {
        Thrift.Protocol.TField field = iprot.ReadFieldBegin();
        if (field.Type == Thrift.Protocol.TType.Stop) { 
          break;
        }
        switch (field.ID)
        {
          case 1:
            if (field.Type == Thrift.Protocol.TType.String) {
              Uid = iprot.ReadString();
              isset_uid = true;
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == Thrift.Protocol.TType.I32) {
              Ingame_time = iprot.ReadI32();
              isset_ingame_time = true;
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == Thrift.Protocol.TType.I32) {
              Sessions = iprot.ReadI32();
              isset_sessions = true;
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 4:
            if (field.Type == Thrift.Protocol.TType.I32) {
              Tutor_step = iprot.ReadI32();
              isset_tutor_step = true;
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 5:
            if (field.Type == Thrift.Protocol.TType.I32) {
              Level = iprot.ReadI32();
              isset_level = true;
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 6:
            // A Struct-typed field 6 gets a new Currency that reads its own content from the same
            // protocol. An exception there leaves this profile partly filled with the fields read
            // so far.
            if (field.Type == Thrift.Protocol.TType.Struct) {
              Currency_premium = new Currency();
              Currency_premium.Read(iprot);
              isset_currency_premium = true;
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 7:
            if (field.Type == Thrift.Protocol.TType.Struct) {
              // Field 7 is handled the same way as field 6, with its own new Currency instance.
              Currency_common = new Currency();
              Currency_common.Read(iprot);
              isset_currency_common = true;
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 8:
            if (field.Type == Thrift.Protocol.TType.I32) {
              Cars = iprot.ReadI32();
              isset_cars = true;
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 9:
            if (field.Type == Thrift.Protocol.TType.I32) {
              Cars_race = iprot.ReadI32();
              isset_cars_race = true;
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 10:
            if (field.Type == Thrift.Protocol.TType.Struct) {
              // Payment data is also a nested struct; a new BasePaymentInfo replaces any earlier
              // object instead of updating it.
              PayInfo = new BasePaymentInfo();
              PayInfo.Read(iprot);
              isset_payInfo = true;
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          // Binary data travels under the String wire type, so the check is for String while the
          // value is read with ReadBinary into a byte array.
          case 11:
            if (field.Type == Thrift.Protocol.TType.String) {
              Ext_profile = iprot.ReadBinary();
              isset_ext_profile = true;
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          // Unknown IDs are skipped, so data from a writer with more fields still loads.
          default: 
            Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
      // The eleven checks run after ReadStructEnd in ID order, and the first absent field throws.
      // The error carries only INVALID_DATA, not the field name.
      if (!isset_uid)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
      if (!isset_ingame_time)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
      if (!isset_sessions)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
      if (!isset_tutor_step)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
      if (!isset_level)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
      if (!isset_currency_premium)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
      if (!isset_currency_common)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
      if (!isset_cars)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
      if (!isset_cars_race)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
      if (!isset_payInfo)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
      if (!isset_ext_profile)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
    }

    /// <summary>
    /// Writes every field unconditionally with one reused TField; there are no __isset checks
    /// because nothing here is optional.
    /// </summary>
    public void Write(Thrift.Protocol.TProtocol oprot) {
      Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("UserProfile");
      oprot.WriteStructBegin(struc);
      Thrift.Protocol.TField field = new Thrift.Protocol.TField();
      field.Name = "uid";
      field.Type = Thrift.Protocol.TType.String;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      oprot.WriteString(Uid);
      oprot.WriteFieldEnd();
      field.Name = "ingame_time";
      field.Type = Thrift.Protocol.TType.I32;
      field.ID = 2;
      oprot.WriteFieldBegin(field);
      oprot.WriteI32(Ingame_time);
      oprot.WriteFieldEnd();
      field.Name = "sessions";
      field.Type = Thrift.Protocol.TType.I32;
      field.ID = 3;
      oprot.WriteFieldBegin(field);
      oprot.WriteI32(Sessions);
      oprot.WriteFieldEnd();
      field.Name = "tutor_step";
      field.Type = Thrift.Protocol.TType.I32;
      field.ID = 4;
      oprot.WriteFieldBegin(field);
      oprot.WriteI32(Tutor_step);
      oprot.WriteFieldEnd();
      field.Name = "level";
      field.Type = Thrift.Protocol.TType.I32;
      field.ID = 5;
      oprot.WriteFieldBegin(field);
      oprot.WriteI32(Level);
      oprot.WriteFieldEnd();
      field.Name = "currency_premium";
      // For a nested struct the field header carries the Struct type, and the nested object writes
      // its own content before WriteFieldEnd.
      field.Type = Thrift.Protocol.TType.Struct;
      field.ID = 6;
      oprot.WriteFieldBegin(field);
      Currency_premium.Write(oprot);
      oprot.WriteFieldEnd();
      field.Name = "currency_common";
      field.Type = Thrift.Protocol.TType.Struct;
      field.ID = 7;
      oprot.WriteFieldBegin(field);
      Currency_common.Write(oprot);
      oprot.WriteFieldEnd();
      field.Name = "cars";
      field.Type = Thrift.Protocol.TType.I32;
      field.ID = 8;
      oprot.WriteFieldBegin(field);
      oprot.WriteI32(Cars);
      oprot.WriteFieldEnd();
      field.Name = "cars_race";
      field.Type = Thrift.Protocol.TType.I32;
      field.ID = 9;
      oprot.WriteFieldBegin(field);
      oprot.WriteI32(Cars_race);
      oprot.WriteFieldEnd();
      field.Name = "payInfo";
      field.Type = Thrift.Protocol.TType.Struct;
      field.ID = 10;
      oprot.WriteFieldBegin(field);
      // PayInfo.Write is called directly, so a null PayInfo throws NullReferenceException here,
      // after fields 1 to 9 have already gone to the protocol.
      PayInfo.Write(oprot);
      oprot.WriteFieldEnd();
      field.Name = "ext_profile";
      // This matches Read: the byte array is declared as String on the wire and written with
      // WriteBinary.
      field.Type = Thrift.Protocol.TType.String;
      field.ID = 11;
      oprot.WriteFieldBegin(field);
      oprot.WriteBinary(Ext_profile);
      oprot.WriteFieldEnd();
      // The stop marker ends Read's field loop on the other side.
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// Nested structs print &lt;null&gt; when unset, so a partly filled profile can still be turned
    /// into text even though Write would fail on it.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("UserProfile(");
      __sb.Append(", Uid: ");
      __sb.Append(Uid);
      __sb.Append(", Ingame_time: ");
      __sb.Append(Ingame_time);
      __sb.Append(", Sessions: ");
      __sb.Append(Sessions);
      __sb.Append(", Tutor_step: ");
      __sb.Append(Tutor_step);
      __sb.Append(", Level: ");
      __sb.Append(Level);
      __sb.Append(", Currency_premium: ");
      __sb.Append(Currency_premium== null ? "<null>" : Currency_premium.ToString());
      __sb.Append(", Currency_common: ");
      __sb.Append(Currency_common== null ? "<null>" : Currency_common.ToString());
      __sb.Append(", Cars: ");
      __sb.Append(Cars);
      __sb.Append(", Cars_race: ");
      __sb.Append(Cars_race);
      __sb.Append(", PayInfo: ");
      __sb.Append(PayInfo== null ? "<null>" : PayInfo.ToString());
      __sb.Append(", Ext_profile: ");
      // StringBuilder has no byte[] overload, so the array goes through Append(object), which
      // appends nothing for null.
      __sb.Append(Ext_profile);
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
