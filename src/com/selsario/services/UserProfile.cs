using System;
using System.Text;
using Thrift.Protocol;

namespace com.selsario.services
{

  /// <summary>
  /// Player data sent to the support service: a serialized record, and who sends it.
  /// </summary>
  [Serializable]
  public partial class UserProfile : TBase
  {
    private string _deviceId;
    private string _name;
    private string _socialId;

    /// <summary>
    /// Data is required and has no presence flag, so Write always sends it, whether or not it was
    /// assigned.
    /// </summary>
    public byte[] Data { get; set; }

    public string DeviceId
    {
      get
      {
        return _deviceId;
      }
      set
      {
        __isset.deviceId = true;
        this._deviceId = value;
      }
    }

    public string Name
    {
      get
      {
        return _name;
      }
      set
      {
        __isset.name = true;
        this._name = value;
      }
    }

    public string SocialId
    {
      get
      {
        return _socialId;
      }
      set
      {
        __isset.socialId = true;
        this._socialId = value;
      }
    }


    /// <summary>
    /// These flags cover only the three optional strings. Read tracks Data with a local flag
    /// instead.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool deviceId;
      public bool name;
      public bool socialId;
    }

    public UserProfile() {
    }

    public UserProfile(byte[] data) : this() {
      this.Data = data;
    }

    /// <summary>
    /// Fields may come in any order. Unknown ids and fields of an unexpected type are skipped, and
    /// a repeated id keeps the last value. Optional fields that are not found keep their previous
    /// values and flags.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      bool isset_data = false;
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
              Data = iprot.ReadBinary();
              isset_data = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == TType.String) {
              DeviceId = iprot.ReadString();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == TType.String) {
              Name = iprot.ReadString();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 4:
            if (field.Type == TType.String) {
              SocialId = iprot.ReadString();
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
      // A profile with no data, or with data not sent as binary, fails with INVALID_DATA, and only
      // after the struct end has been read.
      if (!isset_data)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("UserProfile");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      field.Name = "data";
      field.Type = TType.String;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      oprot.WriteBinary(Data);
      oprot.WriteFieldEnd();
      // Optional strings are sent only when both set and non-null. An empty string is still sent.
      if (DeviceId != null && __isset.deviceId) {
        field.Name = "deviceId";
        field.Type = TType.String;
        field.ID = 2;
        oprot.WriteFieldBegin(field);
        oprot.WriteString(DeviceId);
        oprot.WriteFieldEnd();
      }
      if (Name != null && __isset.name) {
        field.Name = "name";
        field.Type = TType.String;
        field.ID = 3;
        oprot.WriteFieldBegin(field);
        oprot.WriteString(Name);
        oprot.WriteFieldEnd();
      }
      if (SocialId != null && __isset.socialId) {
        field.Name = "socialId";
        field.Type = TType.String;
        field.ID = 4;
        oprot.WriteFieldBegin(field);
        oprot.WriteString(SocialId);
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("UserProfile(");
      bool __first = true;
      if(!__first) { __sb.Append(", "); }
      __first = false;
      __sb.Append("Data: ");
      // This prints the array type name, not the bytes. The optional fields follow only when
      // present.
      __sb.Append(Data);
      if (DeviceId != null && __isset.deviceId) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("DeviceId: ");
        __sb.Append(DeviceId);
      }
      if (Name != null && __isset.name) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Name: ");
        __sb.Append(Name);
      }
      if (SocialId != null && __isset.socialId) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("SocialId: ");
        __sb.Append(SocialId);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
