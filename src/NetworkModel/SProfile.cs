/*
 * Reads and writes a short profile record on a Thrift protocol stream: a list of ints, a purchase
 * count, a list of cars and three doubles. Read walks the fields until the stop marker and
 * dispatches on each field id. It skips unknown or mistyped fields, then throws INVALID_DATA
 * unless all six fields arrived with the right type. Write always emits all six fields in id order
 * 1 to 6, so both lists must be non-null before it is called. Each car in the list reads and
 * writes itself on the same protocol through SCar.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Thrift.Protocol;

namespace NetworkModel
{

  /// <summary>
  /// Short form of the profile sent with a ladder result.
  /// </summary>
  [Serializable]
  public partial class SProfile : TBase
  {
    /// <summary>
    /// Field id 1. Write reads Tutorial.Count with no null check, so this list must be assigned
    /// before writing.
    /// </summary>
    public List<int> Tutorial { get; set; }

    public int PurchaseNumber { get; set; }

    /// <summary>
    /// Field id 3. Write reads Cars.Count with no null check, so this must also be non-null before
    /// writing.
    /// </summary>
    public List<SCar> Cars { get; set; }

    public double Premium { get; set; }

    public double Common { get; set; }

    public double Fame { get; set; }

    public SProfile() {
    }

    /// <summary>
    /// Sets every field that Read requires, so an instance built here can go to Write as long as
    /// both lists are non-null.
    /// </summary>
    public SProfile(List<int> tutorial, int purchaseNumber, List<SCar> cars, double premium, double common, double fame) : this() {
      this.Tutorial = tutorial;
      this.PurchaseNumber = purchaseNumber;
      this.Cars = cars;
      this.Premium = premium;
      this.Common = common;
      this.Fame = fame;
    }

    public void Read (TProtocol iprot)
    {
      // These presence flags are locals, so they only record what this call read from the stream.
      // Properties assigned earlier do not count toward the required-field checks at the end.
      bool isset_tutorial = false;
      bool isset_purchaseNumber = false;
      bool isset_cars = false;
      bool isset_premium = false;
      bool isset_common = false;
      bool isset_fame = false;
      TField field;
      iprot.ReadStructBegin();
      while (true)
      {
        field = iprot.ReadFieldBegin();
        // The stop marker ends the struct. Field order on the wire does not matter because
        // dispatch goes by id.
        if (field.Type == TType.Stop) { 
          break;
        }
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.List) {
              {
                // A new list replaces any earlier value each time field 1 appears. If the id
                // repeats, the last occurrence wins rather than the two being merged.
                Tutorial = new List<int>();
                TList _list0 = iprot.ReadListBegin();
                // The element count comes from the list header. Each element is one i32; for
                // example, a header count of 3 leads to three ReadI32 calls.
                for( int _i1 = 0; _i1 < _list0.Count; ++_i1)
                {
                  int _elem2;
                  _elem2 = iprot.ReadI32();
                  Tutorial.Add(_elem2);
                }
                iprot.ReadListEnd();
              }
              isset_tutorial = true;
            } else { 
              // A wrong wire type is consumed with Skip so the stream stays aligned for the next
              // field. The presence flag stays false, so the check after the loop then throws.
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == TType.I32) {
              PurchaseNumber = iprot.ReadI32();
              isset_purchaseNumber = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == TType.List) {
              {
                Cars = new List<SCar>();
                TList _list3 = iprot.ReadListBegin();
                for( int _i4 = 0; _i4 < _list3.Count; ++_i4)
                {
                  SCar _elem5;
                  // Each car gets a fresh instance that reads its own nested struct from the same
                  // protocol before being added.
                  _elem5 = new SCar();
                  _elem5.Read(iprot);
                  Cars.Add(_elem5);
                }
                iprot.ReadListEnd();
              }
              isset_cars = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 4:
            if (field.Type == TType.Double) {
              Premium = iprot.ReadDouble();
              isset_premium = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 5:
            if (field.Type == TType.Double) {
              Common = iprot.ReadDouble();
              isset_common = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 6:
            if (field.Type == TType.Double) {
              Fame = iprot.ReadDouble();
              isset_fame = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          // Unknown ids are skipped rather than rejected, so input carrying extra fields still
          // parses.
          default: 
            TProtocolUtil.Skip(iprot, field.Type);
            break;
        }
        // ReadFieldEnd is called after every field, including skipped ones, to keep the protocol's
        // field framing balanced.
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
      // The checks run only after ReadStructEnd, so the whole struct has been consumed before any
      // exception. Each missing field throws the same INVALID_DATA.
      if (!isset_tutorial)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_purchaseNumber)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_cars)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_premium)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_common)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_fame)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("SProfile");
      oprot.WriteStructBegin(struc);
      // A single TField is reused, and its Name, Type and ID are overwritten before each
      // WriteFieldBegin.
      TField field = new TField();
      field.Name = "tutorial";
      field.Type = TType.List;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      {
        // The list header declares the I32 element type and the count that Read's loop relies on.
        oprot.WriteListBegin(new TList(TType.I32, Tutorial.Count));
        foreach (int _iter6 in Tutorial)
        {
          oprot.WriteI32(_iter6);
        }
        oprot.WriteListEnd();
      }
      oprot.WriteFieldEnd();
      field.Name = "purchaseNumber";
      field.Type = TType.I32;
      field.ID = 2;
      oprot.WriteFieldBegin(field);
      oprot.WriteI32(PurchaseNumber);
      oprot.WriteFieldEnd();
      field.Name = "cars";
      field.Type = TType.List;
      field.ID = 3;
      oprot.WriteFieldBegin(field);
      {
        // Elements are declared as structs, and each SCar writes its own struct in turn.
        oprot.WriteListBegin(new TList(TType.Struct, Cars.Count));
        foreach (SCar _iter7 in Cars)
        {
          _iter7.Write(oprot);
        }
        oprot.WriteListEnd();
      }
      oprot.WriteFieldEnd();
      field.Name = "premium";
      field.Type = TType.Double;
      field.ID = 4;
      oprot.WriteFieldBegin(field);
      oprot.WriteDouble(Premium);
      oprot.WriteFieldEnd();
      field.Name = "common";
      field.Type = TType.Double;
      field.ID = 5;
      oprot.WriteFieldBegin(field);
      oprot.WriteDouble(Common);
      oprot.WriteFieldEnd();
      field.Name = "fame";
      field.Type = TType.Double;
      field.ID = 6;
      oprot.WriteFieldBegin(field);
      oprot.WriteDouble(Fame);
      oprot.WriteFieldEnd();
      // The stop marker is what ends the loop in Read on the receiving side.
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("SProfile(");
      bool __first = true;
      if(!__first) { __sb.Append(", "); }
      __first = false;
      __sb.Append("Tutorial: ");
      // The lists are appended through their own ToString, not element by element.
      __sb.Append(Tutorial);
      if(!__first) { __sb.Append(", "); }
      __first = false;
      __sb.Append("PurchaseNumber: ");
      __sb.Append(PurchaseNumber);
      if(!__first) { __sb.Append(", "); }
      __first = false;
      __sb.Append("Cars: ");
      __sb.Append(Cars);
      if(!__first) { __sb.Append(", "); }
      __first = false;
      __sb.Append("Premium: ");
      __sb.Append(Premium);
      if(!__first) { __sb.Append(", "); }
      __first = false;
      __sb.Append("Common: ");
      __sb.Append(Common);
      if(!__first) { __sb.Append(", "); }
      __first = false;
      __sb.Append("Fame: ");
      __sb.Append(Fame);
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
