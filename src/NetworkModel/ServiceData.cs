/*
 * Carries five optional values over a Thrift protocol: a request id, its time, a profile check
 * flag, an ad info struct and an ad id flag. Each property setter marks its own __isset flag. Read
 * assigns through those setters, so any field present in the input is emitted again by Write.
 * Write and ToString emit only flagged fields, and reference fields must also be non-null. No
 * field is required, so an empty struct reads back as defaults with every flag false.
 */
using System;
using System.Text;
using Thrift.Protocol;

namespace NetworkModel
{

  /// <summary>
  /// Support service state: the open request id and its time in ticks, the profile check flag
  /// and the advertising id registration.
  /// </summary>
  [Serializable]
  public partial class ServiceData : TBase
  {
    /// <summary>
    /// These backing fields let each setter record presence alongside the value.
    /// </summary>
    private string _requestId;
    private long _requestTime;
    private bool _profileCheck;
    private AdInfo _adInfo;
    private bool _adIdRegistred;

    public string RequestId
    {
      get
      {
        return _requestId;
      }
      set
      {
        // Every setter marks its field as present, whatever value it stores, including null or
        // false.
        __isset.requestId = true;
        this._requestId = value;
      }
    }

    public long RequestTime
    {
      get
      {
        return _requestTime;
      }
      set
      {
        __isset.requestTime = true;
        this._requestTime = value;
      }
    }

    public bool ProfileCheck
    {
      get
      {
        return _profileCheck;
      }
      set
      {
        __isset.profileCheck = true;
        this._profileCheck = value;
      }
    }

    public AdInfo AdInfo
    {
      get
      {
        return _adInfo;
      }
      set
      {
        __isset.adInfo = true;
        this._adInfo = value;
      }
    }

    public bool AdIdRegistred
    {
      get
      {
        return _adIdRegistred;
      }
      set
      {
        __isset.adIdRegistred = true;
        this._adIdRegistred = value;
      }
    }


    /// <summary>
    /// The flags default to false. Clearing one here drops that field from Write and ToString
    /// without changing the stored value.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool requestId;
      public bool requestTime;
      public bool profileCheck;
      public bool adInfo;
      public bool adIdRegistred;
    }

    /// <summary>
    /// A fresh instance has no flags set, so Write on it produces only the struct begin, the stop
    /// marker and the struct end.
    /// </summary>
    public ServiceData() {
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
            if (field.Type == TType.String) {
              // Assigning through the property sets __isset.requestId, so this field is written
              // back later.
              RequestId = iprot.ReadString();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == TType.I64) {
              RequestTime = iprot.ReadI64();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == TType.Bool) {
              ProfileCheck = iprot.ReadBool();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 4:
            if (field.Type == TType.Struct) {
              // The nested struct gets a new instance that reads itself, replacing any earlier
              // AdInfo.
              AdInfo = new AdInfo();
              AdInfo.Read(iprot);
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 5:
            if (field.Type == TType.Bool) {
              AdIdRegistred = iprot.ReadBool();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          // Unknown ids are skipped so that extra fields in the input do not break parsing.
          default: 
            TProtocolUtil.Skip(iprot, field.Type);
            break;
        }
        iprot.ReadFieldEnd();
      }
      // No required checks follow. Any subset of the five fields, including none, is accepted.
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("ServiceData");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // A null RequestId is skipped even when its flag is set. For example, RequestId = null sets
      // requestId true, but nothing is written for field 1.
      if (RequestId != null && __isset.requestId) {
        field.Name = "requestId";
        field.Type = TType.String;
        field.ID = 1;
        oprot.WriteFieldBegin(field);
        oprot.WriteString(RequestId);
        oprot.WriteFieldEnd();
      }
      // Value-type fields need only the flag. An explicitly set RequestTime of 0 or ProfileCheck
      // of false is still written, which differs from leaving the field absent.
      if (__isset.requestTime) {
        field.Name = "requestTime";
        field.Type = TType.I64;
        field.ID = 2;
        oprot.WriteFieldBegin(field);
        oprot.WriteI64(RequestTime);
        oprot.WriteFieldEnd();
      }
      if (__isset.profileCheck) {
        field.Name = "profileCheck";
        field.Type = TType.Bool;
        field.ID = 3;
        oprot.WriteFieldBegin(field);
        oprot.WriteBool(ProfileCheck);
        oprot.WriteFieldEnd();
      }
      // The nested struct is written only when it is both flagged and non-null, and it then
      // serializes itself.
      if (AdInfo != null && __isset.adInfo) {
        field.Name = "adInfo";
        field.Type = TType.Struct;
        field.ID = 4;
        oprot.WriteFieldBegin(field);
        AdInfo.Write(oprot);
        oprot.WriteFieldEnd();
      }
      if (__isset.adIdRegistred) {
        field.Name = "adIdRegistred";
        field.Type = TType.Bool;
        field.ID = 5;
        oprot.WriteFieldBegin(field);
        oprot.WriteBool(AdIdRegistred);
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// Mirrors Write's conditions, so the string shows exactly the fields Write would emit.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("ServiceData(");
      bool __first = true;
      if (RequestId != null && __isset.requestId) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("RequestId: ");
        __sb.Append(RequestId);
      }
      if (__isset.requestTime) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("RequestTime: ");
        __sb.Append(RequestTime);
      }
      if (__isset.profileCheck) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("ProfileCheck: ");
        __sb.Append(ProfileCheck);
      }
      if (AdInfo != null && __isset.adInfo) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("AdInfo: ");
        __sb.Append(AdInfo== null ? "<null>" : AdInfo.ToString());
      }
      if (__isset.adIdRegistred) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("AdIdRegistred: ");
        __sb.Append(AdIdRegistred);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
