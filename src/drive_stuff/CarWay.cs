using System;
using System.Collections.Generic;
using Thrift.Protocol;

namespace drive_stuff
{

  /// <summary>
  /// A car's recorded way, step by step.
  /// </summary>
  [Serializable]
  public partial class CarWay : TBase
  {
    public List<CarPosition> Way { get; set; }

    public CarWay() {
    }

    public CarWay(List<CarPosition> way) : this() {
      this.Way = way;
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
        if (field.ID == 1 && field.Type == TType.List) {
          // Each list field makes a new list holding as many fresh CarPositions as the list header
          // counts.
          Way = new List<CarPosition>();
          TList list = iprot.ReadListBegin();
          for (int i = 0; i < list.Count; ++i)
          {
            CarPosition elem = new CarPosition();
            elem.Read(iprot);
            Way.Add(elem);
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
      oprot.WriteStructBegin(new TStruct("CarWay"));
      // A null Way writes no field and reads back as null. An empty list writes a field with a
      // count of zero and reads back empty.
      if (Way != null) {
        TField field = new TField();
        field.Name = "way";
        field.Type = TType.List;
        field.ID = 1;
        oprot.WriteFieldBegin(field);
        // The count goes out before the elements. Changing Way during the write makes the foreach
        // throw.
        oprot.WriteListBegin(new TList(TType.Struct, Way.Count));
        foreach (CarPosition elem in Way)
        {
          elem.Write(oprot);
        }
        oprot.WriteListEnd();
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

  }

}
