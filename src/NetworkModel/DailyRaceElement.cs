/*
 * Holds one daily race entry as two booleans and converts it to and from the Thrift wire format.
 * Both fields are required: Read throws if either is missing or arrives with a non-bool type, and
 * Write emits both unconditionally. DailyRace reads and writes a list of these.
 */
namespace NetworkModel {

  /// <summary>
  /// Model representing an element from the daily race.
  /// </summary>
  [global::System.Serializable]
  public class DailyRaceElement : Thrift.Protocol.TAbstractBase, Thrift.Protocol.TBase {
    public DailyRaceElement() {
    }

    /// <summary>
    /// Sets both required fields, which is everything Write needs.
    /// </summary>
    public DailyRaceElement(bool played, bool result) : this() {
      this.Played = played;
      this.Result = result;
    }

    /// <summary>
    /// The element might have been completed
    /// </summary>
    public bool Played { get; set; }

    /// <summary>
    /// Result of the race. Only win or lose is taken into account
    /// </summary>
    public bool Result { get; set; }


    /// <summary>
    /// Called once per list item by DailyRace.Read. It consumes up to this struct's own Stop
    /// marker, so the parent stream stays aligned.
    /// </summary>
    public void Read (Thrift.Protocol.TProtocol iprot) {
      // Local flags are needed because a false value cannot be told apart from a field that never
      // arrived.
      bool isset_played = false;
      bool isset_result = false;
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
            if (field.Type == Thrift.Protocol.TType.Bool) {
              Played = iprot.ReadBool();
              isset_played = true;
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == Thrift.Protocol.TType.Bool) {
              Result = iprot.ReadBool();
              isset_result = true;
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          // Unknown IDs are skipped, so extra fields do not break reading.
          default: 
            Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
      // For example, a struct carrying only field 1 passes the first check and throws INVALID_DATA
      // at the second.
      if (!isset_played)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
      if (!isset_result)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
    }

    /// <summary>
    /// There are no presence checks: both values are written even if never assigned, in which case
    /// they default to false.
    /// </summary>
    public void Write (Thrift.Protocol.TProtocol oprot) {
      Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("DailyRaceElement");
      oprot.WriteStructBegin(struc);
      Thrift.Protocol.TField field = new Thrift.Protocol.TField();
      field.Name = "played";
      field.Type = Thrift.Protocol.TType.Bool;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      oprot.WriteBool(Played);
      oprot.WriteFieldEnd();
      field.Name = "result";
      field.Type = Thrift.Protocol.TType.Bool;
      field.ID = 2;
      oprot.WriteFieldBegin(field);
      oprot.WriteBool(Result);
      oprot.WriteFieldEnd();
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      System.Text.StringBuilder __sb = new System.Text.StringBuilder("DailyRaceElement(");
      __sb.Append(", Played: ");
      __sb.Append(Played);
      __sb.Append(", Result: ");
      __sb.Append(Result);
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
