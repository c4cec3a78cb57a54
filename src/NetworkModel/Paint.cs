/*
 * Describes a body paint as four double channels plus an integer coat type, and serialises them
 * through a Thrift protocol. All five fields are required: the full constructor sets them, Write
 * always emits them in id order 1 to 5, and Read throws when any is missing. No range is enforced
 * on the channels or the coat value when reading or writing.
 */
using System;
using System.Text;
using Thrift.Protocol;

namespace NetworkModel
{

  /// <summary>
  /// Custom body paint: colour channels in a, r, g, b order and the clear coat type.
  /// </summary>
  [Serializable]
  public partial class Paint : TBase
  {
    public double A { get; set; }

    public double R { get; set; }

    public double G { get; set; }

    public double B { get; set; }

    public int Coat { get; set; }

    public Paint() {
    }

    public Paint(double a, double r, double g, double b, int coat) : this() {
      this.A = a;
      this.R = r;
      this.G = g;
      this.B = b;
      this.Coat = coat;
    }

    /// <summary>
    /// A field counts as present only when it arrives with its expected type: double for ids 1 to 4
    /// and 32-bit integer for id 5. A field with the right id but the wrong type is skipped and is
    /// therefore still reported missing.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      bool isset_a = false;
      bool isset_r = false;
      bool isset_g = false;
      bool isset_b = false;
      bool isset_coat = false;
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
            if (field.Type == TType.Double) {
              A = iprot.ReadDouble();
              isset_a = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == TType.Double) {
              R = iprot.ReadDouble();
              isset_r = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == TType.Double) {
              G = iprot.ReadDouble();
              isset_g = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 4:
            if (field.Type == TType.Double) {
              B = iprot.ReadDouble();
              isset_b = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 5:
            if (field.Type == TType.I32) {
              Coat = iprot.ReadI32();
              isset_coat = true;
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
      // Validation runs after the struct end has been read, so a failing read has consumed the
      // whole struct and left the fields it did find assigned. For instance, a stream with a, r, g
      // and b but no coat sets the four channels and then throws INVALID_DATA.
      if (!isset_a)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_r)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_g)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_b)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_coat)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
    }

    /// <summary>
    /// Every field is written unconditionally, so a Paint made with the empty constructor goes out
    /// as four zero channels and coat 0, which a reader accepts.
    /// </summary>
    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("Paint");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      field.Name = "a";
      field.Type = TType.Double;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      oprot.WriteDouble(A);
      oprot.WriteFieldEnd();
      field.Name = "r";
      field.Type = TType.Double;
      field.ID = 2;
      oprot.WriteFieldBegin(field);
      oprot.WriteDouble(R);
      oprot.WriteFieldEnd();
      field.Name = "g";
      field.Type = TType.Double;
      field.ID = 3;
      oprot.WriteFieldBegin(field);
      oprot.WriteDouble(G);
      oprot.WriteFieldEnd();
      field.Name = "b";
      field.Type = TType.Double;
      field.ID = 4;
      oprot.WriteFieldBegin(field);
      oprot.WriteDouble(B);
      oprot.WriteFieldEnd();
      field.Name = "coat";
      field.Type = TType.I32;
      field.ID = 5;
      oprot.WriteFieldBegin(field);
      oprot.WriteI32(Coat);
      oprot.WriteFieldEnd();
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// Numbers pass through StringBuilder.Append, which formats them with the current culture, so a
    /// channel of 0.5 may show with a comma in some locales. The output looks like Paint(A: 1, R:
    /// 0.5, G: 0, B: 0, Coat: 2).
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("Paint(");
      bool __first = true;
      if(!__first) { __sb.Append(", "); }
      __first = false;
      __sb.Append("A: ");
      __sb.Append(A);
      if(!__first) { __sb.Append(", "); }
      __first = false;
      __sb.Append("R: ");
      __sb.Append(R);
      if(!__first) { __sb.Append(", "); }
      __first = false;
      __sb.Append("G: ");
      __sb.Append(G);
      if(!__first) { __sb.Append(", "); }
      __first = false;
      __sb.Append("B: ");
      __sb.Append(B);
      if(!__first) { __sb.Append(", "); }
      __first = false;
      __sb.Append("Coat: ");
      __sb.Append(Coat);
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
