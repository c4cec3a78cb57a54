/*
 * Packs a car's model, three equipment switches and an upgrade byte array into a Thrift struct for
 * sending, and reads it back. All five fields are required: the full constructor sets them, Write
 * emits them unconditionally in id order 1 to 5, and Read throws once the struct ends if any is
 * absent. Upgrades travel as Thrift binary, which uses the string wire type, and are carried as
 * raw bytes with no interpretation here.
 */
using System;
using System.Text;
using Thrift.Protocol;

namespace NetworkModel
{

  /// <summary>
  /// Short form of a car sent with a ladder result; upgrades are the packed card grades.
  /// </summary>
  [Serializable]
  public partial class SCar : TBase
  {
    public string Model { get; set; }

    public bool RaceMod { get; set; }

    public bool TurboCharged { get; set; }

    public bool NitroSystem { get; set; }

    /// <summary>
    /// Holds the array by reference, and nothing in this class inspects the bytes.
    /// </summary>
    public byte[] Upgrades { get; set; }

    public SCar() {
    }

    public SCar(string model, bool raceMod, bool turboCharged, bool nitroSystem, byte[] upgrades) : this() {
      this.Model = model;
      this.RaceMod = raceMod;
      this.TurboCharged = turboCharged;
      this.NitroSystem = nitroSystem;
      this.Upgrades = upgrades;
    }

    /// <summary>
    /// Field 5 is accepted under the string type and read with ReadBinary, so the bytes are taken
    /// as they are and not decoded as text. Any other type for id 5 is skipped and leaves Upgrades
    /// missing.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      bool isset_model = false;
      bool isset_raceMod = false;
      bool isset_turboCharged = false;
      bool isset_nitroSystem = false;
      bool isset_upgrades = false;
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
            if (field.Type == TType.String) {
              Model = iprot.ReadString();
              isset_model = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == TType.Bool) {
              RaceMod = iprot.ReadBool();
              isset_raceMod = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == TType.Bool) {
              TurboCharged = iprot.ReadBool();
              isset_turboCharged = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 4:
            if (field.Type == TType.Bool) {
              NitroSystem = iprot.ReadBool();
              isset_nitroSystem = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 5:
            if (field.Type == TType.String) {
              Upgrades = iprot.ReadBinary();
              isset_upgrades = true;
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
      // Checks run after the struct end, so a failed read has consumed the struct and keeps the
      // fields it did read. Example: a stream with the model and the three switches but no
      // upgrades sets those four properties and then throws INVALID_DATA.
      if (!isset_model)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_raceMod)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_turboCharged)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_nitroSystem)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_upgrades)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
    }

    /// <summary>
    /// Model and Upgrades are passed straight to the protocol without null checks, so both need to
    /// be assigned before writing. The three booleans always go out, false included.
    /// </summary>
    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("SCar");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      field.Name = "model";
      field.Type = TType.String;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      oprot.WriteString(Model);
      oprot.WriteFieldEnd();
      field.Name = "raceMod";
      field.Type = TType.Bool;
      field.ID = 2;
      oprot.WriteFieldBegin(field);
      oprot.WriteBool(RaceMod);
      oprot.WriteFieldEnd();
      field.Name = "turboCharged";
      field.Type = TType.Bool;
      field.ID = 3;
      oprot.WriteFieldBegin(field);
      oprot.WriteBool(TurboCharged);
      oprot.WriteFieldEnd();
      field.Name = "nitroSystem";
      field.Type = TType.Bool;
      field.ID = 4;
      oprot.WriteFieldBegin(field);
      oprot.WriteBool(NitroSystem);
      oprot.WriteFieldEnd();
      field.Name = "upgrades";
      field.Type = TType.String;
      field.ID = 5;
      oprot.WriteFieldBegin(field);
      // Binary is written under the string type, the same type Read expects for id 5, so the two
      // sides stay in step.
      oprot.WriteBinary(Upgrades);
      oprot.WriteFieldEnd();
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("SCar(");
      bool __first = true;
      if(!__first) { __sb.Append(", "); }
      __first = false;
      __sb.Append("Model: ");
      __sb.Append(Model);
      if(!__first) { __sb.Append(", "); }
      __first = false;
      __sb.Append("RaceMod: ");
      __sb.Append(RaceMod);
      if(!__first) { __sb.Append(", "); }
      __first = false;
      __sb.Append("TurboCharged: ");
      __sb.Append(TurboCharged);
      if(!__first) { __sb.Append(", "); }
      __first = false;
      __sb.Append("NitroSystem: ");
      __sb.Append(NitroSystem);
      if(!__first) { __sb.Append(", "); }
      __first = false;
      __sb.Append("Upgrades: ");
      // The byte array is appended as an object, so its type name is printed rather than the byte
      // values.
      __sb.Append(Upgrades);
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
