/*
 * Holds one offer's car name, preset id and end time, and moves them to and from a Thrift protocol
 * stream. Read walks the fields by id until the stop marker, and Write emits them in id order 1 to
 * 3. Neither side requires any field.
 */
using System;
using System.Text;
using Thrift.Protocol;

namespace NetworkModel
{

  /// <summary>
  /// State of one offer, kept in the saved profile by offer name.
  /// </summary>
  [Serializable]
  public partial class OfferData : TBase
  {
    public OfferData() {
    }

    public string CarName { get; set; }

    public int PresetId { get; set; }

    /// <summary>
    /// When the offer ends, in UTC ticks.
    /// </summary>
    public long EndDate { get; set; }

    /// <summary>
    /// Fills this instance from the stream, and absent fields keep whatever they held before, so a
    /// fresh object ends with a null CarName and zeros. A known id with an unexpected wire type is
    /// skipped rather than rejected, and so is an unknown id.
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
              CarName = iprot.ReadString();
            } else {
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == TType.I32) {
              PresetId = iprot.ReadI32();
            } else {
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == TType.I64) {
              EndDate = iprot.ReadI64();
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
    /// CarName is left out when null, while PresetId and EndDate are always written, so a zero end
    /// date still goes out as field 3.
    /// </summary>
    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("OfferData");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      if (CarName != null) {
        field.Name = "carName";
        field.Type = TType.String;
        field.ID = 1;
        oprot.WriteFieldBegin(field);
        oprot.WriteString(CarName);
        oprot.WriteFieldEnd();
      }
      field.Name = "presetId";
      field.Type = TType.I32;
      field.ID = 2;
      oprot.WriteFieldBegin(field);
      oprot.WriteI32(PresetId);
      oprot.WriteFieldEnd();
      field.Name = "endDate";
      field.Type = TType.I64;
      field.ID = 3;
      oprot.WriteFieldBegin(field);
      oprot.WriteI64(EndDate);
      oprot.WriteFieldEnd();
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// A null CarName leaves an empty slot, e.g. OfferData(CarName: , PresetId: 4, EndDate: 0).
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("OfferData(");
      __sb.Append("CarName: ");
      __sb.Append(CarName);
      __sb.Append(", PresetId: ");
      __sb.Append(PresetId);
      __sb.Append(", EndDate: ");
      __sb.Append(EndDate);
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
