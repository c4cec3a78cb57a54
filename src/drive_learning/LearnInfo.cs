using System;
using System.Collections.Generic;
using Thrift.Protocol;

namespace drive_learning
{

  /// <summary>
  /// One learning sample: the car's features and the road ahead of it.
  /// </summary>
  [Serializable]
  public partial class LearnInfo : TBase
  {
    public Car Car { get; set; }

    public List<double> RoadPoints { get; set; }

    public LearnInfo() {
    }

    /// <summary>
    /// Fields missing from the stream stay as they are, so a new LearnInfo can come back with Car
    /// or RoadPoints null.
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
        if (field.ID == 1 && field.Type == TType.Struct) {
          Car = new Car();
          Car.Read(iprot);
        } else if (field.ID == 2 && field.Type == TType.List) {
          // A repeated list field replaces the earlier list. A list with a count of zero gives an
          // empty list that is not null.
          RoadPoints = new List<double>();
          TList list = iprot.ReadListBegin();
          for (int i = 0; i < list.Count; ++i)
          {
            RoadPoints.Add(iprot.ReadDouble());
          }
          iprot.ReadListEnd();
        } else { 
          TProtocolUtil.Skip(iprot, field.Type);
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      oprot.WriteStructBegin(new TStruct("LearnInfo"));
      // One TField is reused, and each block sets Name, Type and ID before writing.
      TField field = new TField();
      // Null members are left out of the stream, which is why they read back as null.
      if (Car != null) {
        field.Name = "car";
        field.Type = TType.Struct;
        field.ID = 1;
        oprot.WriteFieldBegin(field);
        Car.Write(oprot);
        oprot.WriteFieldEnd();
      }
      if (RoadPoints != null) {
        field.Name = "roadPoints";
        field.Type = TType.List;
        field.ID = 2;
        oprot.WriteFieldBegin(field);
        oprot.WriteListBegin(new TList(TType.Double, RoadPoints.Count));
        foreach (double point in RoadPoints)
        {
          oprot.WriteDouble(point);
        }
        oprot.WriteListEnd();
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

  }

}
