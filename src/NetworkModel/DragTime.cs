/*
 * Wraps one list of doubles, TypeTime, and reads and writes it as field 1 of a Thrift struct. The
 * field is required: Read throws if it never arrives, and Write always emits it, so TypeTime must
 * be non-null before writing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Thrift.Protocol;

namespace NetworkModel
{

  /// <summary>
  /// Race times of a car for one distance, one entry per time type.
  /// </summary>
  [Serializable]
  public partial class DragTime : TBase
  {
    public List<double> TypeTime { get; set; }

    public DragTime() {
    }

    /// <summary>
    /// Stores the given list reference as TypeTime; the list is not copied.
    /// </summary>
    public DragTime(List<double> typeTime) : this() {
      this.TypeTime = typeTime;
    }

    public void Read (TProtocol iprot)
    {
      // A local flag rather than a stored one: the class has no __isset, so this only tracks
      // whether field 1 was read during this call.
      bool isset_typeTime = false;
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
            // A field 1 of the wrong type is skipped and leaves the flag false, so Read then
            // throws.
            if (field.Type == TType.List) {
              {
                TypeTime = new List<double>();
                TList _list0 = iprot.ReadListBegin();
                for( int _i1 = 0; _i1 < _list0.Count; ++_i1)
                {
                  double _elem2;
                  _elem2 = iprot.ReadDouble();
                  TypeTime.Add(_elem2);
                }
                iprot.ReadListEnd();
              }
              isset_typeTime = true;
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
      // The check runs after ReadStructEnd, so the whole struct is consumed before INVALID_DATA is
      // thrown for a missing list.
      if (!isset_typeTime)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("DragTime");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      field.Name = "typeTime";
      field.Type = TType.List;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      {
        // For example, TypeTime [9.8, 10.1] writes the header (Double, 2) and then the two values;
        // an empty list writes a header with count 0.
        oprot.WriteListBegin(new TList(TType.Double, TypeTime.Count));
        foreach (double _iter3 in TypeTime)
        {
          oprot.WriteDouble(_iter3);
        }
        oprot.WriteListEnd();
      }
      oprot.WriteFieldEnd();
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("DragTime(");
      bool __first = true;
      // __first is always true at this point, so no separator is added before the only field.
      if(!__first) { __sb.Append(", "); }
      __first = false;
      __sb.Append("TypeTime: ");
      __sb.Append(TypeTime);
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
