using System;
using Thrift.Protocol;

namespace drive_learning
{

  /// <summary>
  /// Features of a car for learning to drive it: grip, gear type, mass and its front share, the
  /// torque figures and the tyre size, each scaled to a small range.
  /// </summary>
  [Serializable]
  public partial class Car : TBase
  {
    public double Friction { get; set; }

    public short GearType { get; set; }

    public double Mass { get; set; }

    public double MassPercantage { get; set; }

    public double RpmMaxTorque { get; set; }

    public double Torque { get; set; }

    public double TyreSize { get; set; }

    public Car() {
    }

    /// <summary>
    /// Fields may arrive in any order. An ID missing from the stream keeps its current value, which
    /// is 0 on a new Car.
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
        // A field is taken only when both its ID and its type match. A known ID with another type,
        // or an unknown ID, is skipped, so reading still works across schema changes.
        if (field.ID == 2 && field.Type == TType.I16) {
          GearType = iprot.ReadI16();
        } else if (field.Type == TType.Double && field.ID >= 1 && field.ID <= 7 && field.ID != 2) {
          double value = iprot.ReadDouble();
          switch (field.ID)
          {
            case 1: Friction = value; break;
            case 3: Mass = value; break;
            case 4: MassPercantage = value; break;
            case 5: RpmMaxTorque = value; break;
            case 6: Torque = value; break;
            // Only ID 7 reaches here, because the guard admits double IDs 1 to 7 except 2.
            default: TyreSize = value; break;
          }
        } else { 
          TProtocolUtil.Skip(iprot, field.Type);
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    /// <summary>
    /// All seven fields are always written, so an unset value goes out as 0 and cannot be told
    /// apart from a real 0.
    /// </summary>
    public void Write(TProtocol oprot) {
      oprot.WriteStructBegin(new TStruct("Car"));
      WriteDouble(oprot, "friction", 1, Friction);
      TField field = new TField();
      field.Name = "gearType";
      field.Type = TType.I16;
      field.ID = 2;
      oprot.WriteFieldBegin(field);
      oprot.WriteI16(GearType);
      oprot.WriteFieldEnd();
      WriteDouble(oprot, "mass", 3, Mass);
      WriteDouble(oprot, "massPercantage", 4, MassPercantage);
      WriteDouble(oprot, "rpmMaxTorque", 5, RpmMaxTorque);
      WriteDouble(oprot, "torque", 6, Torque);
      WriteDouble(oprot, "tyreSize", 7, TyreSize);
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    static void WriteDouble(TProtocol oprot, string name, short id, double value) {
      TField field = new TField();
      field.Name = name;
      field.Type = TType.Double;
      field.ID = id;
      oprot.WriteFieldBegin(field);
      oprot.WriteDouble(value);
      oprot.WriteFieldEnd();
    }

  }

}
