/*
 * Bundles three optional parts, a ChampionshipStatus, a ChampionshipResult and an extra string, as
 * Thrift fields 1, 2 and 3. Property setters raise the matching __isset flag. Write sends a part
 * only when it is flagged and non-null, hands nested structs to their own Write, and ends with the
 * stop marker. Read loops until that marker, builds fresh nested objects through their Read
 * methods, and skips unknown ids or wrong wire types. ToString prints the same parts Write would
 * send.
 */
using System;
using System.Text;
using Thrift.Protocol;

namespace com.cyrevex.dragracing.protocol.championship
{

  /// <summary>
  /// Current championship status and the result of the last one.
  /// </summary>
  [Serializable]
  public partial class ChampionshipStatusResponse : TBase
  {
    /// <summary>
    /// Null when no field 1 arrived or when it arrived with a non-struct type.
    /// </summary>
    private ChampionshipStatus _status;
    /// <summary>
    /// Null when no field 2 arrived as a struct. It is independent of Status: either, both or
    /// neither may be present.
    /// </summary>
    private ChampionshipResult _lastResult;
    private string _extra;

    public ChampionshipStatus Status
    {
      get
      {
        return _status;
      }
      set
      {
        __isset.status = true;
        this._status = value;
      }
    }

    public ChampionshipResult LastResult
    {
      get
      {
        return _lastResult;
      }
      set
      {
        __isset.lastResult = true;
        this._lastResult = value;
      }
    }

    public string Extra
    {
      get
      {
        return _extra;
      }
      set
      {
        __isset.extra = true;
        this._extra = value;
      }
    }


    /// <summary>
    /// Read never clears these flags, so a reused instance keeps flags from earlier reads or
    /// assignments.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool status;
      public bool lastResult;
      public bool extra;
    }

    public ChampionshipStatusResponse() {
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
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.Struct) {
              // The property assignment sets __isset.status before the nested Read runs. If that
              // Read throws partway, the flag stays set on a partly filled Status.
              Status = new ChampionshipStatus();
              Status.Read(iprot);
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == TType.Struct) {
              // Handled the same way as Status: a new ChampionshipResult replaces any earlier one
              // and reads itself from the stream.
              LastResult = new ChampionshipResult();
              LastResult.Read(iprot);
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == TType.String) {
              Extra = iprot.ReadString();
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
      TStruct struc = new TStruct("ChampionshipStatusResponse");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // A part set to null is left out even though its flag is set.
      if (Status != null && __isset.status) {
        field.Name = "status";
        field.Type = TType.Struct;
        field.ID = 1;
        oprot.WriteFieldBegin(field);
        Status.Write(oprot);
        oprot.WriteFieldEnd();
      }
      if (LastResult != null && __isset.lastResult) {
        field.Name = "lastResult";
        field.Type = TType.Struct;
        field.ID = 2;
        oprot.WriteFieldBegin(field);
        LastResult.Write(oprot);
        oprot.WriteFieldEnd();
      }
      if (Extra != null && __isset.extra) {
        field.Name = "extra";
        field.Type = TType.String;
        field.ID = 3;
        oprot.WriteFieldBegin(field);
        oprot.WriteString(Extra);
        oprot.WriteFieldEnd();
      }
      // With nothing set, the message is just the stop marker.
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("ChampionshipStatusResponse(");
      bool __first = true;
      if (Status != null && __isset.status) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Status: ");
        // Nested parts print through their own ToString, so the output nests their field lists.
        __sb.Append(Status== null ? "<null>" : Status.ToString());
      }
      if (LastResult != null && __isset.lastResult) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("LastResult: ");
        __sb.Append(LastResult== null ? "<null>" : LastResult.ToString());
      }
      if (Extra != null && __isset.extra) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Extra: ");
        __sb.Append(Extra);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
