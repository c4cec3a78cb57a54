/*
 * Holds a point of three doubles and carries it through a Thrift protocol. Write sends X, Y and Z
 * as double fields 1, 2 and 3, then a stop marker. Read loops over incoming fields until it meets
 * that stop marker and sets the coordinate that matches each field ID. A coordinate missing from
 * the input keeps its current value, which is zero for a newly constructed object.
 */
using System;
using Thrift.Protocol;

namespace drive_stuff
{

  /// <summary>
  /// A world position.
  /// </summary>
  [Serializable]
  public partial class Position3d : TBase
  {
    public double X { get; set; }

    public double Y { get; set; }

    public double Z { get; set; }

    public Position3d() {
    }

    public Position3d(double x, double y, double z) : this() {
      this.X = x;
      this.Y = y;
      this.Z = z;
    }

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
        // A field with ID 1 to 3 but another type, or any other ID, is skipped, so extra or
        // retyped fields are read past instead of failing.
        if (field.Type == TType.Double && field.ID >= 1 && field.ID <= 3) {
          double value = iprot.ReadDouble();
          if (field.ID == 1) X = value; else if (field.ID == 2) Y = value; else Z = value;
        } else { 
          TProtocolUtil.Skip(iprot, field.Type);
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      oprot.WriteStructBegin(new TStruct("Position3d"));
      WriteDouble(oprot, "x", 1, X);
      WriteDouble(oprot, "y", 2, Y);
      WriteDouble(oprot, "z", 3, Z);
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
