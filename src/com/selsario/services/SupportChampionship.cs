using System;
using System.Text;
using Thrift.Protocol;

namespace com.selsario.services
{

  /// <summary>
  /// Championship that a support request is about.
  /// </summary>
  [Serializable]
  public partial class SupportChampionship : TBase
  {
    /// <summary>
    /// This backing field lets the setter record presence in __isset, since an int has no null to
    /// mark absence.
    /// </summary>
    private int _championshipNumber;

    public byte[] ChampionshipId { get; set; }

    public int ChampionshipNumber
    {
      get
      {
        return _championshipNumber;
      }
      set
      {
        // Any assignment marks the number as present, zero included, and Write then sends it.
        __isset.championshipNumber = true;
        this._championshipNumber = value;
      }
    }


    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool championshipNumber;
    }

    public SupportChampionship() {
    }

    public SupportChampionship(byte[] championshipId) : this() {
      this.ChampionshipId = championshipId;
    }

    /// <summary>
    /// Only championshipId is required. When the number is absent, ChampionshipNumber and its flag
    /// keep whatever the instance already held.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      bool isset_championshipId = false;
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
              ChampionshipId = iprot.ReadBinary();
              isset_championshipId = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            // A number sent as any type but i32 is skipped and counts as absent.
            if (field.Type == TType.I32) {
              ChampionshipNumber = iprot.ReadI32();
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
      if (!isset_championshipId)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("SupportChampionship");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      field.Name = "championshipId";
      field.Type = TType.String;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      oprot.WriteBinary(ChampionshipId);
      oprot.WriteFieldEnd();
      // The number is written only when its flag is set, so a default 0 is never sent by itself.
      if (__isset.championshipNumber) {
        field.Name = "championshipNumber";
        field.Type = TType.I32;
        field.ID = 2;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(ChampionshipNumber);
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("SupportChampionship(");
      bool __first = true;
      if(!__first) { __sb.Append(", "); }
      __first = false;
      __sb.Append("ChampionshipId: ");
      __sb.Append(ChampionshipId);
      if (__isset.championshipNumber) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("ChampionshipNumber: ");
        __sb.Append(ChampionshipNumber);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
