/*
 * Carries two optional values over a Thrift protocol: a model string and a race boolean. Each
 * setter marks its __isset flag. Read assigns through those setters, so any field it reads is
 * written back. Nothing is required, so an empty struct is valid.
 */
using System;
using System.Text;
using Thrift.Protocol;

namespace NetworkModel.Support
{

  /// <summary>
  /// Car that a support solution adds, and whether it is the race version.
  /// </summary>
  [Serializable]
  public partial class CarFix : TBase
  {
    private string _model;
    private bool _race;

    public string Model
    {
      get
      {
        return _model;
      }
      set
      {
        // Any assignment, including null, marks the model as present.
        __isset.model = true;
        this._model = value;
      }
    }

    public bool Race
    {
      get
      {
        return _race;
      }
      set
      {
        __isset.race = true;
        this._race = value;
      }
    }


    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool model;
      public bool race;
    }

    public CarFix() {
    }

    /// <summary>
    /// Each known field is read only when its wire type matches. Mismatched and unknown fields are
    /// skipped, and there are no required checks afterward.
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
            if (field.Type == TType.String) {
              Model = iprot.ReadString();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == TType.Bool) {
              Race = iprot.ReadBool();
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

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("CarFix");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // A null model is left out even when flagged, so field 1 can be absent on the wire.
      if (Model != null && __isset.model) {
        field.Name = "model";
        field.Type = TType.String;
        field.ID = 1;
        oprot.WriteFieldBegin(field);
        oprot.WriteString(Model);
        oprot.WriteFieldEnd();
      }
      // Race needs only its flag. An explicit false is still written.
      if (__isset.race) {
        field.Name = "race";
        field.Type = TType.Bool;
        field.ID = 2;
        oprot.WriteFieldBegin(field);
        oprot.WriteBool(Race);
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// Uses the same conditions as Write, so the text matches what would be serialized.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("CarFix(");
      bool __first = true;
      if (Model != null && __isset.model) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Model: ");
        __sb.Append(Model);
      }
      if (__isset.race) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Race: ");
        __sb.Append(Race);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
