/*
 * Sends one best time, keyed by car class and distance, over a Thrift protocol. Unlike the support
 * structs, all three fields are required: Write always sends them, and Read rejects a struct that
 * lacks any of them. Plain auto-properties hold the values, with no per-field flags.
 */
using System;
using System.Text;
using Thrift.Protocol;

namespace NetworkModel
{

  /// <summary>
  /// Best race time for one car class and distance.
  /// </summary>
  [Serializable]
  public partial class TimeStat : TBase
  {
    /// <summary>
    /// No set flag exists here, so a property left at null or 0 is still written as it is.
    /// </summary>
    public string CarClass { get; set; }

    public string Distance { get; set; }

    public double BestTime { get; set; }

    public TimeStat() {
    }

    /// <summary>
    /// Fills all three fields at once, which is what Read requires of a valid struct.
    /// </summary>
    public TimeStat(string carClass, string distance, double bestTime) : this() {
      this.CarClass = carClass;
      this.Distance = distance;
      this.BestTime = bestTime;
    }

    public void Read (TProtocol iprot)
    {
      // These local flags track which required fields arrived during this one read; a field
      // skipped for a wrong type does not count.
      bool isset_carClass = false;
      bool isset_distance = false;
      bool isset_bestTime = false;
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
              CarClass = iprot.ReadString();
              isset_carClass = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == TType.String) {
              Distance = iprot.ReadString();
              isset_distance = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == TType.Double) {
              BestTime = iprot.ReadDouble();
              isset_bestTime = true;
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
      // The checks run only after ReadStructEnd, so the whole struct is consumed from the stream
      // before a missing field throws INVALID_DATA. Properties read before the throw keep their
      // new values.
      if (!isset_carClass)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_distance)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_bestTime)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
    }

    /// <summary>
    /// Writes the three fields in ID order with no checks, so the output always carries what Read
    /// requires.
    /// </summary>
    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("TimeStat");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      field.Name = "carClass";
      field.Type = TType.String;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      oprot.WriteString(CarClass);
      oprot.WriteFieldEnd();
      field.Name = "distance";
      field.Type = TType.String;
      field.ID = 2;
      oprot.WriteFieldBegin(field);
      oprot.WriteString(Distance);
      oprot.WriteFieldEnd();
      field.Name = "bestTime";
      field.Type = TType.Double;
      field.ID = 3;
      oprot.WriteFieldBegin(field);
      oprot.WriteDouble(BestTime);
      oprot.WriteFieldEnd();
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// Always prints all three fields, e.g. TimeStat(CarClass: c, Distance: d, BestTime: 12.5).
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("TimeStat(");
      bool __first = true;
      if(!__first) { __sb.Append(", "); }
      __first = false;
      __sb.Append("CarClass: ");
      __sb.Append(CarClass);
      if(!__first) { __sb.Append(", "); }
      __first = false;
      __sb.Append("Distance: ");
      __sb.Append(Distance);
      if(!__first) { __sb.Append(", "); }
      __first = false;
      __sb.Append("BestTime: ");
      __sb.Append(BestTime);
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
