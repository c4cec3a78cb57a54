/*
 * Holds a pair of 32-bit integers, a spend type and an amount, and converts them to and from the
 * Thrift wire format through a TProtocol. Write emits field 1 and then field 2 as I32, followed by
 * a stop marker. Read takes fields in whatever order they arrive until the stop marker, then
 * requires that both were seen. The two methods are linked only by the field IDs and types. If one
 * side changes an ID or type without the other, Read skips the value and then throws.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using System.Xml.XPath;

namespace com.selsario.analytics {
  /// <summary>
  /// Структура данных, предназначенная для хранения информации о было ли объявление показано, а так же расходе внутриигровой валюты.
  /// </summary>
  [Serializable]
  public class SpendInfo : Thrift.Protocol.TAbstractBase, Thrift.Protocol.TBase
  {

    /// <summary>
    /// Leaves both properties at zero; Read starts from an instance built this way and fills them
    /// in.
    /// </summary>
    public SpendInfo() {
    }

    /// <summary>
    /// Chains to the empty constructor, so any setup added there also runs for instances built with
    /// values.
    /// </summary>
    public SpendInfo(int spendType, int amount) : this() {
      this.SpendType = spendType;
      this.Amount = amount;
    }

    public int SpendType { get; set; }

    public int Amount { get; set; }

    public void Read (Thrift.Protocol.TProtocol iprot)
    {
      // These flags are locals, not object state, so each call to Read checks its own fields
      // afresh.
      bool isset_spendType = false;
      bool isset_amount = false;
      iprot.ReadStructBegin();
      while (true)
      {
        // Each pass reads one field header; only a Stop type ends the loop.
        Thrift.Protocol.TField field = iprot.ReadFieldBegin();
        if (field.Type == Thrift.Protocol.TType.Stop) { 
          break;
        }
        switch (field.ID)
        {
          case 1:
            // A known ID with the wrong wire type is skipped, not converted, and its flag stays
            // false, so Read then throws INVALID_DATA.
            if (field.Type == Thrift.Protocol.TType.I32) {
              SpendType = iprot.ReadI32();
              isset_spendType = true;
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == Thrift.Protocol.TType.I32) {
              Amount = iprot.ReadI32();
              isset_amount = true;
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          // Unknown IDs are skipped, so data from a writer with extra fields can still be read.
          default: 
            Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
      // Both fields are required. A missing one raises TProtocolException only after the whole
      // struct, including its end, has been consumed.
      if (!isset_spendType)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
      if (!isset_amount)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
    }

    /// <summary>
    /// Both fields are written unconditionally, reusing one TField whose Name, Type and ID are
    /// reset before each WriteFieldBegin.
    /// </summary>
    public void Write(Thrift.Protocol.TProtocol oprot) {
      Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("SpendInfo");
      oprot.WriteStructBegin(struc);
      Thrift.Protocol.TField field = new Thrift.Protocol.TField();
      field.Name = "spendType";
      field.Type = Thrift.Protocol.TType.I32;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      oprot.WriteI32(SpendType);
      oprot.WriteFieldEnd();
      field.Name = "amount";
      field.Type = Thrift.Protocol.TType.I32;
      field.ID = 2;
      oprot.WriteFieldBegin(field);
      oprot.WriteI32(Amount);
      oprot.WriteFieldEnd();
      // The stop marker is what Read's loop waits for to know the struct has no more fields.
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// For SpendType 3 and Amount 50 this yields SpendInfo(, SpendType: 3, Amount: 50).
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("SpendInfo(");
      __sb.Append(", SpendType: ");
      __sb.Append(SpendType);
      __sb.Append(", Amount: ");
      __sb.Append(Amount);
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
