using System;
using Thrift.Protocol;

namespace drive_stuff
{

  /// <summary>
  /// One recorded step of a car: its track position and track, the time, and its world position.
  /// </summary>
  [Serializable]
  public partial class CarPosition : TBase
  {
    public double Position { get; set; }

    public double Time { get; set; }

    public int TrackId { get; set; }

    public Position3d Pos { get; set; }

    public CarPosition() {
    }

    public CarPosition(double position, double time, int trackId, Position3d pos) : this() {
      this.Position = position;
      this.Time = time;
      this.TrackId = trackId;
      this.Pos = pos;
    }

    /// <summary>
    /// Each field needs both its ID and its type to match. Anything else is skipped, and the
    /// property keeps its value.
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
        if (field.ID == 1 && field.Type == TType.Double) {
          Position = iprot.ReadDouble();
        } else if (field.ID == 2 && field.Type == TType.Double) {
          Time = iprot.ReadDouble();
        } else if (field.ID == 3 && field.Type == TType.I32) {
          TrackId = iprot.ReadI32();
        } else if (field.ID == 4 && field.Type == TType.Struct) {
          Pos = new Position3d();
          Pos.Read(iprot);
        } else { 
          TProtocolUtil.Skip(iprot, field.Type);
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      oprot.WriteStructBegin(new TStruct("CarPosition"));
      TField field = new TField();
      field.Name = "position";
      field.Type = TType.Double;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      oprot.WriteDouble(Position);
      oprot.WriteFieldEnd();
      // Type is still Double from the position field, so only Name and ID change here.
      field.Name = "time";
      field.ID = 2;
      oprot.WriteFieldBegin(field);
      oprot.WriteDouble(Time);
      oprot.WriteFieldEnd();
      field.Name = "trackId";
      // The type must be reset before the I32 field because the TField is shared.
      field.Type = TType.I32;
      field.ID = 3;
      oprot.WriteFieldBegin(field);
      oprot.WriteI32(TrackId);
      oprot.WriteFieldEnd();
      // Only Pos is optional. A null Pos writes no field and reads back as null.
      if (Pos != null) {
        field.Name = "pos";
        field.Type = TType.Struct;
        field.ID = 4;
        oprot.WriteFieldBegin(field);
        Pos.Write(oprot);
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

  }

}
