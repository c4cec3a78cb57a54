/*
 * Carries a selected game and a pending daily reward between memory and a Thrift stream. Each
 * property setter raises a flag in __isset, and Write and ToString check those flags, so only
 * fields that were assigned, directly or by Read, are emitted. Reading an object and then writing
 * it therefore reproduces the same set of fields.
 */
using System;
using System.Text;
using Thrift.Protocol;

namespace NetworkModel
{

  /// <summary>
  /// Online ladder state of the saved progress events: the selected game and the pending daily
  /// reward.
  /// </summary>
  [Serializable]
  public partial class OnlineLadder : TBase
  {
    private SelectedGame _selected;
    private int _possibleDailyReward;

    public SelectedGame Selected
    {
      get
      {
        return _selected;
      }
      set
      {
        __isset.selected = true;
        this._selected = value;
      }
    }

    public int PossibleDailyReward
    {
      get
      {
        return _possibleDailyReward;
      }
      set
      {
        __isset.possibleDailyReward = true;
        this._possibleDailyReward = value;
      }
    }


    /// <summary>
    /// There is one flag per optional field. A flag turns true on any assignment, even of null or
    /// 0, and nothing here turns it back off.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool selected;
      public bool possibleDailyReward;
    }

    public OnlineLadder() {
    }

    /// <summary>
    /// Properties are assigned through their setters, so every field found in the stream also sets
    /// its flag, and a Selected struct is read into a new SelectedGame object. Absent fields keep
    /// their previous value and flag.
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
            if (field.Type == TType.Struct) {
              Selected = new SelectedGame();
              Selected.Read(iprot);
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == TType.I32) {
              PossibleDailyReward = iprot.ReadI32();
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
      TStruct struc = new TStruct("OnlineLadder");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // Selected needs both a set flag and a non-null value, so assigning null marks it set but
      // still keeps it off the wire.
      if (Selected != null && __isset.selected) {
        field.Name = "selected";
        field.Type = TType.Struct;
        field.ID = 1;
        oprot.WriteFieldBegin(field);
        Selected.Write(oprot);
        oprot.WriteFieldEnd();
      }
      // A reward that was never assigned is omitted entirely, whereas an assigned 0 is written.
      if (__isset.possibleDailyReward) {
        field.Name = "possibleDailyReward";
        field.Type = TType.I32;
        field.ID = 2;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(PossibleDailyReward);
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("OnlineLadder(");
      bool __first = true;
      if (Selected != null && __isset.selected) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Selected: ");
        __sb.Append(Selected== null ? "<null>" : Selected.ToString());
      }
      if (__isset.possibleDailyReward) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("PossibleDailyReward: ");
        __sb.Append(PossibleDailyReward);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
