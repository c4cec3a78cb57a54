/*
 * Holds an optional fuel amount and an optional count of extra fuel slots, and moves them through
 * a Thrift protocol. Each setter raises an __isset flag. Read assigns through the setters, so only
 * fields found on the wire are flagged, and Write and ToString include only flagged fields.
 */
using System;
using System.Text;
using Thrift.Protocol;

namespace NetworkModel
{

  /// <summary>
  /// Inventory part of the saved profile: stored fuel and extra fuel slots.
  /// </summary>
  [Serializable]
  public partial class Inventory : TBase
  {
    /// <summary>
    /// A zero here can mean either unset or set to zero; the __isset flags decide which.
    /// </summary>
    private double _gas;
    private int _additionalGasSlots;

    public double Gas
    {
      get
      {
        return _gas;
      }
      set
      {
        __isset.gas = true;
        this._gas = value;
      }
    }

    public int AdditionalGasSlots
    {
      get
      {
        return _additionalGasSlots;
      }
      set
      {
        __isset.additionalGasSlots = true;
        this._additionalGasSlots = value;
      }
    }


    /// <summary>
    /// Public flags: clearing one hides that field from Write and ToString without changing its
    /// stored value.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool gas;
      public bool additionalGasSlots;
    }

    public Inventory() {
    }

    /// <summary>
    /// No field is required, so an empty struct yields Gas 0 and AdditionalGasSlots 0, both
    /// unflagged.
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
              Gas = iprot.ReadDouble();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            // Field 2 must arrive as I32; a value sent with another type is skipped and stays
            // unflagged.
            if (field.Type == TType.I32) {
              AdditionalGasSlots = iprot.ReadI32();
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
      TStruct struc = new TStruct("Inventory");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // Written only when flagged, so a zero that was set is sent but a default zero is not.
      if (__isset.gas) {
        field.Name = "gas";
        field.Type = TType.Double;
        field.ID = 1;
        oprot.WriteFieldBegin(field);
        oprot.WriteDouble(Gas);
        oprot.WriteFieldEnd();
      }
      if (__isset.additionalGasSlots) {
        field.Name = "additionalGasSlots";
        field.Type = TType.I32;
        field.ID = 2;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(AdditionalGasSlots);
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// Only flagged fields appear; with neither set the result is "Inventory()".
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("Inventory(");
      bool __first = true;
      if (__isset.gas) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Gas: ");
        __sb.Append(Gas);
      }
      if (__isset.additionalGasSlots) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("AdditionalGasSlots: ");
        __sb.Append(AdditionalGasSlots);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
