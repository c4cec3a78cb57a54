/*
 * Carries three optional integers, Cls, Category and Grade, over a Thrift protocol, with the same
 * flag scheme as SolutionAction. Setters mark __isset, Read fills the fields through the setters,
 * and Write and ToString emit only the flagged fields. It is read and written in place as field 3
 * of SolutionAction.
 */
using System;
using System.Text;
using Thrift.Protocol;

namespace NetworkModel.Support
{

  /// <summary>
  /// Upgrade card that a support solution adds: car class, category and grade as numbers.
  /// </summary>
  [Serializable]
  public partial class UpgradeFix : TBase
  {
    /// <summary>
    /// Unset values read as 0, so a Grade of 0 and a missing Grade differ only in __isset.grade.
    /// </summary>
    private int _cls;
    private int _category;
    private int _grade;

    public int Cls
    {
      get
      {
        return _cls;
      }
      set
      {
        __isset.cls = true;
        this._cls = value;
      }
    }

    public int Category
    {
      get
      {
        return _category;
      }
      set
      {
        __isset.category = true;
        this._category = value;
      }
    }

    public int Grade
    {
      get
      {
        return _grade;
      }
      set
      {
        __isset.grade = true;
        this._grade = value;
      }
    }


    /// <summary>
    /// Flags start false; each turns true on the first assignment, and nothing in this class sets
    /// one back.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool cls;
      public bool category;
      public bool grade;
    }

    public UpgradeFix() {
    }

    /// <summary>
    /// Accepts only I32 for IDs 1 to 3, and skips any other type or ID. A struct with no fields
    /// leaves all three flags as they were.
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
            if (field.Type == TType.I32) {
              Cls = iprot.ReadI32();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == TType.I32) {
              Category = iprot.ReadI32();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == TType.I32) {
              Grade = iprot.ReadI32();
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
    /// With no flag set, the output is just the Stop marker, an empty struct that Read accepts.
    /// </summary>
    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("UpgradeFix");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      if (__isset.cls) {
        field.Name = "cls";
        field.Type = TType.I32;
        field.ID = 1;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(Cls);
        oprot.WriteFieldEnd();
      }
      if (__isset.category) {
        field.Name = "category";
        field.Type = TType.I32;
        field.ID = 2;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(Category);
        oprot.WriteFieldEnd();
      }
      if (__isset.grade) {
        field.Name = "grade";
        field.Type = TType.I32;
        field.ID = 3;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(Grade);
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// With nothing set this gives UpgradeFix(); with Cls 2 and Grade 4 set, it gives
    /// UpgradeFix(Cls: 2, Grade: 4).
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("UpgradeFix(");
      bool __first = true;
      if (__isset.cls) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Cls: ");
        __sb.Append(Cls);
      }
      if (__isset.category) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Category: ");
        __sb.Append(Category);
      }
      if (__isset.grade) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Grade: ");
        __sb.Append(Grade);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
