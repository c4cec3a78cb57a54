/*
 * Holds a championship prize record of three optional fields and converts it to and from the
 * Thrift wire format. Each property setter marks its flag in __isset, and Write and ToString emit
 * only flagged fields, so a field that was never assigned is left out rather than sent as a
 * default. Read matches incoming fields by numeric ID (1 code, 2 sent flag, 3 screen count) and
 * assigns them through the setters, so decoded fields become flagged too. The constructor presets
 * the screen count to zero and flags it, so a fresh instance still writes field 3.
 */
namespace NetworkModel {
  using System;
  using System.Text;
  using Thrift;
  using Thrift.Collections;
  using Thrift.Protocol;
  using Thrift.Transport;

  [Serializable]
  public class ChampionshipFettyPrize : TAbstractBase, TBase
  {
    private string _championshipCode;
    private bool _wasSendCode;
    private short _showWinnerScreenTimes;

    public ChampionshipFettyPrize() {
      // Because the flag is set here, a new object writes ShowWinnerScreenTimes as 0 even when it
      // is never assigned.
      this._showWinnerScreenTimes = 0;
      this.__isset.showWinnerScreenTimes = true;
    }
    public string ChampionshipCode {
      get {
        return _championshipCode;
      }
      set {
        __isset.championshipCode = true;
        this._championshipCode = value;
      }
    }
    public bool WasSendCode {
      get {
        return _wasSendCode;
      }
      set {
        __isset.wasSendCode = true;
        this._wasSendCode = value;
      }
    }
    public short ShowWinnerScreenTimes {
      get {
        return _showWinnerScreenTimes;
      }
      set {
        __isset.showWinnerScreenTimes = true;
        this._showWinnerScreenTimes = value;
      }
    }
    /// <summary>
    /// These presence flags are public, so a caller can clear one to drop a field from Write and
    /// ToString without touching its stored value.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool championshipCode;
      public bool wasSendCode;
      public bool showWinnerScreenTimes;
    }

    public void Read (TProtocol iprot) {
      iprot.ReadStructBegin();
      while (true)
      {
        TField field = iprot.ReadFieldBegin();
        if (field.Type == TType.Stop) { 
          break;
        }
        // A field whose ID is unknown, or whose wire type differs from the expected one, is
        // skipped instead of failing, so data from a differing schema still decodes.
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.String) {
              ChampionshipCode = iprot.ReadString();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == TType.Bool) {
              WasSendCode = iprot.ReadBool();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == TType.I16) {
              ShowWinnerScreenTimes = iprot.ReadI16();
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
      TStruct struc = new TStruct("ChampionshipFettyPrize");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // A null code is omitted even when flagged, because assigning null through the setter still
      // sets the flag.
      if (ChampionshipCode != null && __isset.championshipCode) {
        field.Name = "championshipCode";
        field.Type = TType.String;
        field.ID = 1;
        oprot.WriteFieldBegin(field);
        oprot.WriteString(ChampionshipCode);
        oprot.WriteFieldEnd();
      }
      if (__isset.wasSendCode) {
        field.Name = "wasSendCode";
        field.Type = TType.Bool;
        field.ID = 2;
        oprot.WriteFieldBegin(field);
        oprot.WriteBool(WasSendCode);
        oprot.WriteFieldEnd();
      }
      if (__isset.showWinnerScreenTimes) {
        field.Name = "showWinnerScreenTimes";
        field.Type = TType.I16;
        field.ID = 3;
        oprot.WriteFieldBegin(field);
        oprot.WriteI16(ShowWinnerScreenTimes);
        oprot.WriteFieldEnd();
      }
      // The stop marker ends the struct, and Read's loop exits only when it reaches it.
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("ChampionshipFettyPrize(");
      bool __first = true;
      // This uses the same presence rules as Write, so a new object prints
      // "ChampionshipFettyPrize(ShowWinnerScreenTimes: 0)".
      if (ChampionshipCode != null && __isset.championshipCode) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("ChampionshipCode: ");
        __sb.Append(ChampionshipCode);
      }
      if (__isset.wasSendCode) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("WasSendCode: ");
        __sb.Append(WasSendCode);
      }
      if (__isset.showWinnerScreenTimes) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("ShowWinnerScreenTimes: ");
        __sb.Append(ShowWinnerScreenTimes);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
