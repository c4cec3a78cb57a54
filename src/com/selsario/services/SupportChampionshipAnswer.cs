using System;
using System.Text;
using Thrift.Protocol;

namespace com.selsario.services
{

  /// <summary>
  /// Answer to a championship support request: the request id and the winner code.
  /// </summary>
  [Serializable]
  public partial class SupportChampionshipAnswer : TBase
  {
    private string _requestId;
    private string _championshipCode;

    public string RequestId
    {
      get
      {
        return _requestId;
      }
      set
      {
        __isset.requestId = true;
        this._requestId = value;
      }
    }

    public string ChampionshipCode
    {
      get
      {
        return _championshipCode;
      }
      set
      {
        __isset.championshipCode = true;
        this._championshipCode = value;
      }
    }


    /// <summary>
    /// The setters set these presence flags. Read sets them only for fields it finds and never
    /// clears them.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool requestId;
      public bool championshipCode;
    }

    public SupportChampionshipAnswer() {
    }

    /// <summary>
    /// Both fields are optional, so Read never fails for a missing field. An empty struct leaves
    /// both properties as they were, and fields that are unknown or of the wrong type are skipped.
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
              RequestId = iprot.ReadString();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == TType.String) {
              ChampionshipCode = iprot.ReadString();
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
      TStruct struc = new TStruct("SupportChampionshipAnswer");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // A field is sent only when it is both set and non-null. Assigning null marks it set but
      // still omits it, so the receiver sees it as absent.
      if (RequestId != null && __isset.requestId) {
        field.Name = "requestId";
        field.Type = TType.String;
        field.ID = 1;
        oprot.WriteFieldBegin(field);
        oprot.WriteString(RequestId);
        oprot.WriteFieldEnd();
      }
      if (ChampionshipCode != null && __isset.championshipCode) {
        field.Name = "championshipCode";
        field.Type = TType.String;
        field.ID = 2;
        oprot.WriteFieldBegin(field);
        oprot.WriteString(ChampionshipCode);
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("SupportChampionshipAnswer(");
      bool __first = true;
      // ToString follows the same rule, so an answer with neither field prints as
      // "SupportChampionshipAnswer()".
      if (RequestId != null && __isset.requestId) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("RequestId: ");
        __sb.Append(RequestId);
      }
      if (ChampionshipCode != null && __isset.championshipCode) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("ChampionshipCode: ");
        __sb.Append(ChampionshipCode);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
