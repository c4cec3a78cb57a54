/*
 * Holds one 32-bit reward value and moves it to and from a Thrift protocol stream as a struct with
 * a single field, ID 1. The Reward setter raises __isset.reward. Write and ToString include the
 * field only when that flag is true, so an assigned reward of 0 is still sent while one never set
 * is left out. Read fills the value through the same setter, so a decoded object reports the field
 * as present.
 */
using System;
using System.Text;
using Thrift.Protocol;

namespace com.cyrevex.dragracing.protocol.ladder
{

  /// <summary>
  /// Daily ladder reward that the player collected.
  /// </summary>
  [Serializable]
  public partial class CollectedReward : TBase
  {
    private int _reward;

    public int Reward
    {
      get
      {
        return _reward;
      }
      set
      {
        __isset.reward = true;
        this._reward = value;
      }
    }


    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool reward;
    }

    public CollectedReward() {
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
            if (field.Type == TType.I32) {
              // Assigning through the property rather than _reward marks the field as set. A field
              // 1 of any other wire type is skipped and leaves the reward unset.
              Reward = iprot.ReadI32();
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
      TStruct struc = new TStruct("CollectedReward");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      if (__isset.reward) {
        field.Name = "reward";
        field.Type = TType.I32;
        field.ID = 1;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(Reward);
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("CollectedReward(");
      bool __first = true;
      if (__isset.reward) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Reward: ");
        __sb.Append(Reward);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
