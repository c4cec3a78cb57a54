/*
 * Holds a single car model string and converts it to and from the Thrift wire format. Read
 * requires the model field, and Write writes it unconditionally. DailyRace reads and writes a list
 * of these through its usedCars field.
 */
namespace NetworkModel {

  /// <summary>
  /// Model representing a used car id on a daily race.
  /// DEPRECATED
  /// </summary>
  [global::System.Serializable]
  public class DailyRaceUsedCar : Thrift.Protocol.TAbstractBase, Thrift.Protocol.TBase {
    public DailyRaceUsedCar() {
    }

    public DailyRaceUsedCar(string model) : this() {
      this.Model = model;
    }

    /// <summary>
    /// Car model
    /// </summary>
    public string Model { get; set; }


    /// <summary>
    /// Only field 1 is recognised. Any other ID, or field 1 with a non-string type, is skipped, and
    /// the required check then throws.
    /// </summary>
    public void Read (Thrift.Protocol.TProtocol iprot) {
      bool isset_model = false;
      Thrift.Protocol.TField field;
      iprot.ReadStructBegin();
      while (true)
      {
        field = iprot.ReadFieldBegin();
        if (field.Type == Thrift.Protocol.TType.Stop) { 
          break;
        }
        switch (field.ID)
        {
          case 1:
            if (field.Type == Thrift.Protocol.TType.String) {
              Model = iprot.ReadString();
              isset_model = true;
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          default: 
            Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
      // This check runs after ReadStructEnd, so the whole struct is consumed before the error is
      // raised.
      if (!isset_model)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
    }

    /// <summary>
    /// Model is written unconditionally, even if it was never assigned.
    /// </summary>
    public void Write (Thrift.Protocol.TProtocol oprot) {
      Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("DailyRaceUsedCar");
      oprot.WriteStructBegin(struc);
      Thrift.Protocol.TField field = new Thrift.Protocol.TField();
      field.Name = "model";
      field.Type = Thrift.Protocol.TType.String;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      oprot.WriteString(Model);
      oprot.WriteFieldEnd();
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// Model is appended as is, and a null value appends nothing.
    /// </summary>
    public override string ToString() {
      System.Text.StringBuilder __sb = new System.Text.StringBuilder("DailyRaceUsedCar(");
      __sb.Append(", Model: ");
      __sb.Append(Model);
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
