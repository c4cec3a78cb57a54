/*
 * Records one step of a race, a gear with its over-rev count, switch rpm and switch time, and
 * serialises it through a Thrift protocol. All four fields are required: Read fails when any is
 * missing, and Write always emits all of them in id order 1 to 4. Instances appear inside
 * RaceInfo, both as list entries and as the nitro moment.
 */
using System;
using System.Text;
using Thrift.Protocol;

namespace NetworkModel
{

  /// <summary>
  /// One driver action in a ladder race: the gear, the over-revs counted before it, the rpm
  /// and the seconds since the previous action.
  /// </summary>
  [Serializable]
  public partial class RaceOpperation : TBase
  {
    public int Gear { get; set; }

    public int Overrevs { get; set; }

    public double SwitchRpm { get; set; }

    public double SwitchTime { get; set; }

    public RaceOpperation() {
    }

    /// <summary>
    /// Sets every required field, so an instance built this way always passes the checks a reader
    /// applies.
    /// </summary>
    public RaceOpperation(int gear, int overrevs, double switchRpm, double switchTime) : this() {
      this.Gear = gear;
      this.Overrevs = overrevs;
      this.SwitchRpm = switchRpm;
      this.SwitchTime = switchTime;
    }

    /// <summary>
    /// Ids 1 and 2 must arrive as 32-bit integers and ids 3 and 4 as doubles. Any other type for
    /// those ids is skipped, and the field then counts as missing.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      bool isset_gear = false;
      bool isset_overrevs = false;
      bool isset_switchRpm = false;
      bool isset_switchTime = false;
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
              Gear = iprot.ReadI32();
              isset_gear = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == TType.I32) {
              Overrevs = iprot.ReadI32();
              isset_overrevs = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == TType.Double) {
              SwitchRpm = iprot.ReadDouble();
              isset_switchRpm = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 4:
            if (field.Type == TType.Double) {
              SwitchTime = iprot.ReadDouble();
              isset_switchTime = true;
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
      // The checks run after the struct end, so values read before a missing field remain on this
      // object. Example: gear 3 and switch rpm 6500 without overrevs throws INVALID_DATA after
      // Gear and SwitchRpm have been set.
      if (!isset_gear)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_overrevs)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_switchRpm)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_switchTime)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
    }

    /// <summary>
    /// No field is skipped, so a default instance writes gear 0, overrevs 0 and zero doubles, which
    /// read back as a valid step.
    /// </summary>
    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("RaceOpperation");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      field.Name = "gear";
      field.Type = TType.I32;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      oprot.WriteI32(Gear);
      oprot.WriteFieldEnd();
      field.Name = "overrevs";
      field.Type = TType.I32;
      field.ID = 2;
      oprot.WriteFieldBegin(field);
      oprot.WriteI32(Overrevs);
      oprot.WriteFieldEnd();
      field.Name = "switchRpm";
      field.Type = TType.Double;
      field.ID = 3;
      oprot.WriteFieldBegin(field);
      oprot.WriteDouble(SwitchRpm);
      oprot.WriteFieldEnd();
      field.Name = "switchTime";
      field.Type = TType.Double;
      field.ID = 4;
      oprot.WriteFieldBegin(field);
      oprot.WriteDouble(SwitchTime);
      oprot.WriteFieldEnd();
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// Every field is always printed, e.g. RaceOpperation(Gear: 2, Overrevs: 0, SwitchRpm: 7200,
    /// SwitchTime: 1.25), with doubles in current-culture format.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("RaceOpperation(");
      bool __first = true;
      if(!__first) { __sb.Append(", "); }
      __first = false;
      __sb.Append("Gear: ");
      __sb.Append(Gear);
      if(!__first) { __sb.Append(", "); }
      __first = false;
      __sb.Append("Overrevs: ");
      __sb.Append(Overrevs);
      if(!__first) { __sb.Append(", "); }
      __first = false;
      __sb.Append("SwitchRpm: ");
      __sb.Append(SwitchRpm);
      if(!__first) { __sb.Append(", "); }
      __first = false;
      __sb.Append("SwitchTime: ");
      __sb.Append(SwitchTime);
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
