/*
 * Holds a race's list of gear changes and an optional nitro moment, each a RaceOpperation, and
 * moves them over a Thrift protocol. Gears is required: Read fails without it and Write always
 * sends it. NitroOn is tracked by __isset.nitroOn and written only when assigned and non-null.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Thrift.Protocol;

namespace NetworkModel
{

  /// <summary>
  /// Gear changes of a ladder race and the moment nitro was switched on.
  /// </summary>
  [Serializable]
  public partial class RaceInfo : TBase
  {
    private RaceOpperation _nitroOn;

    public List<RaceOpperation> Gears { get; set; }

    public RaceOpperation NitroOn
    {
      get
      {
        return _nitroOn;
      }
      set
      {
        __isset.nitroOn = true;
        this._nitroOn = value;
      }
    }


    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool nitroOn;
    }

    public RaceInfo() {
    }

    /// <summary>
    /// Stores the caller's list itself rather than a copy, so later changes to that list show up in
    /// what Write sends.
    /// </summary>
    public RaceInfo(List<RaceOpperation> gears) : this() {
      this.Gears = gears;
    }

    public void Read (TProtocol iprot)
    {
      bool isset_gears = false;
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
            if (field.Type == TType.List) {
              {
                // A new list is built each time field 1 arrives, so existing entries are dropped.
                // The header's count decides how many RaceOpperation structs are read, in order. A
                // count of 0 yields an empty list, which still satisfies the required check.
                Gears = new List<RaceOpperation>();
                TList _list0 = iprot.ReadListBegin();
                for( int _i1 = 0; _i1 < _list0.Count; ++_i1)
                {
                  RaceOpperation _elem2;
                  _elem2 = new RaceOpperation();
                  _elem2.Read(iprot);
                  Gears.Add(_elem2);
                }
                iprot.ReadListEnd();
              }
              isset_gears = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == TType.Struct) {
              NitroOn = new RaceOpperation();
              NitroOn.Read(iprot);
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
      // Only the presence of field 1 is checked, not its length or contents.
      if (!isset_gears)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("RaceInfo");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      field.Name = "gears";
      field.Type = TType.List;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      {
        // Gears must be non-null here. The list header records struct elements and the current
        // count, and the elements follow in list order.
        oprot.WriteListBegin(new TList(TType.Struct, Gears.Count));
        foreach (RaceOpperation _iter3 in Gears)
        {
          _iter3.Write(oprot);
        }
        oprot.WriteListEnd();
      }
      oprot.WriteFieldEnd();
      if (NitroOn != null && __isset.nitroOn) {
        field.Name = "nitroOn";
        field.Type = TType.Struct;
        field.ID = 2;
        oprot.WriteFieldBegin(field);
        NitroOn.Write(oprot);
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("RaceInfo(");
      bool __first = true;
      if(!__first) { __sb.Append(", "); }
      __first = false;
      __sb.Append("Gears: ");
      // Gears is appended as an object, so the list's own ToString is used and its entries are not
      // printed one by one.
      __sb.Append(Gears);
      if (NitroOn != null && __isset.nitroOn) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("NitroOn: ");
        __sb.Append(NitroOn== null ? "<null>" : NitroOn.ToString());
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
