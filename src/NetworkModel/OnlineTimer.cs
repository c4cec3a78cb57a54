/*
 * Holds one timer's end time as a single 64-bit field and moves it to and from a Thrift stream.
 */
using System;
using System.Text;
using Thrift.Protocol;

namespace NetworkModel
{

  /// <summary>
  /// Online timer state, kept in the saved progress events by timer id.
  /// </summary>
  [Serializable]
  public partial class OnlineTimer : TBase
  {
    public OnlineTimer() {
    }

    /// <summary>
    /// Builds a timer ending at the given time, storing the value without any range check.
    /// </summary>
    public OnlineTimer(long endTime) : this() {
      this.EndTime = endTime;
    }

    /// <summary>
    /// Global time, in seconds, at which the timer ends
    /// </summary>
    public long EndTime { get; set; }

    /// <summary>
    /// Field 1 sets EndTime only when it arrives as a 64-bit integer. If it has another type or is
    /// absent, EndTime keeps its prior value, which is 0 for a new object.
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
            if (field.Type == TType.I64) {
              EndTime = iprot.ReadI64();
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
    /// EndTime is always written, so an unset timer goes out as 0 rather than being omitted.
    /// </summary>
    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("OnlineTimer");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      field.Name = "endTime";
      field.Type = TType.I64;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      oprot.WriteI64(EndTime);
      oprot.WriteFieldEnd();
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("OnlineTimer(");
      __sb.Append("EndTime: ");
      __sb.Append(EndTime);
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
