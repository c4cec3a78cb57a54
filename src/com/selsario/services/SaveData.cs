/*
 * Serializes two Thrift replies, one for a login and one for a save download. Each has required
 * enum fields that Read insists on and Write always emits, plus optional fields tracked in an
 * Isset struct whose flags only the property setters raise. Read walks fields by ID until a Stop
 * field, skipping unknown IDs or mismatched types, then throws if a required field never arrived.
 * Write emits the required fields first, then each optional field whose flag is set and, for
 * references, is non-null. ToString applies the same presence rule.
 */
using System;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace com.selsario.services
{
  [Serializable]
  public class LoginServiceResponse : TAbstractBase, TBase
  {
    /// <summary>
    /// These backing fields hold the optional fields; assigning them directly would skip the
    /// __isset flag, so Write would omit the value.
    /// </summary>
    private string _AccessToken;
    private long _ServerTimeStamp;

    /// <summary>
    /// The two required fields have no flag and are always written; if never assigned they go out
    /// as the enum's zero value and false.
    /// </summary>
    public LoginServiceResult LoginResult { get; set; }

    public bool IsEmailConfirmed { get; set; }

    public string AccessToken
    {
      get
      {
        return _AccessToken;
      }
      set
      {
        // The flag is raised even for null, but Write and ToString also test for null, so a null
        // token is still left out.
        __isset.AccessToken = true;
        this._AccessToken = value;
      }
    }

    public long ServerTimeStamp
    {
      get
      {
        return _ServerTimeStamp;
      }
      set
      {
        __isset.ServerTimeStamp = true;
        this._ServerTimeStamp = value;
      }
    }

    public LoginServiceResponse()
    {
    }

    public LoginServiceResponse(LoginServiceResult LoginResult, bool IsEmailConfirmed) : this()
    {
      this.LoginResult = LoginResult;
      this.IsEmailConfirmed = IsEmailConfirmed;
    }

    [Serializable]
    public struct Isset
    {
      public bool AccessToken;
      public bool ServerTimeStamp;
    }

    /// <summary>
    /// A flag is public, so clearing it drops the optional field from Write and ToString without
    /// touching the stored value.
    /// </summary>
    public Isset __isset;

    public void Read (TProtocol iprot)
    {
      // These locals track only the required fields and are discarded after Read; the optional
      // fields are recorded through their setters instead.
      bool isset_LoginResult = false;
      bool isset_IsEmailConfirmed = false;
      TField field;
      iprot.ReadStructBegin();
      while (true)
      {
        field = iprot.ReadFieldBegin();
        // A Stop field ends the struct, so any field IDs may arrive in any order before it.
        if (field.Type == TType.Stop) { 
          break;
        }
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.I32) {
              // The cast does not check range, so a number the enum does not name is kept as that
              // raw value.
              LoginResult = (com.selsario.services.LoginServiceResult)iprot.ReadI32();
              isset_LoginResult = true;
            } else { 
              // A field with the right ID but the wrong wire type is skipped, which leaves a
              // required field unset and makes Read throw below.
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == TType.Bool) {
              IsEmailConfirmed = iprot.ReadBool();
              isset_IsEmailConfirmed = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == TType.String) {
              AccessToken = iprot.ReadString();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 4:
            if (field.Type == TType.I64) {
              ServerTimeStamp = iprot.ReadI64();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          default: 
            // Skipping unrecognised IDs lets a message carry extra fields without stopping the
            // parse.
            TProtocolUtil.Skip(iprot, field.Type);
            break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
      // These checks run after the whole struct is consumed; a message holding only field 3, for
      // example, is read fully and then rejected with INVALID_DATA.
      if (!isset_LoginResult)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_IsEmailConfirmed)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("LoginServiceResponse");
      oprot.WriteStructBegin(struc);
      // The single TField is reused, and each block overwrites Name, Type and ID before
      // WriteFieldBegin.
      TField field = new TField();
      field.Name = "LoginResult";
      field.Type = TType.I32;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      oprot.WriteI32((int)LoginResult);
      oprot.WriteFieldEnd();
      field.Name = "IsEmailConfirmed";
      field.Type = TType.Bool;
      field.ID = 2;
      oprot.WriteFieldBegin(field);
      oprot.WriteBool(IsEmailConfirmed);
      oprot.WriteFieldEnd();
      if (AccessToken != null && __isset.AccessToken) {
        field.Name = "AccessToken";
        field.Type = TType.String;
        field.ID = 3;
        oprot.WriteFieldBegin(field);
        oprot.WriteString(AccessToken);
        oprot.WriteFieldEnd();
      }
      // A long cannot be null, so the flag alone decides whether field 4 is written; a timestamp
      // of 0 that was set is still sent.
      if (__isset.ServerTimeStamp) {
        field.Name = "ServerTimeStamp";
        field.Type = TType.I64;
        field.ID = 4;
        oprot.WriteFieldBegin(field);
        oprot.WriteI64(ServerTimeStamp);
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      System.Text.StringBuilder __sb = new System.Text.StringBuilder("LoginServiceResponse(");
      // The separator comes straight after the opening bracket, so the output reads like
      // "LoginServiceResponse(, LoginResult: X, IsEmailConfirmed: True)".
      __sb.Append(", LoginResult: ");
      __sb.Append(LoginResult);
      __sb.Append(", IsEmailConfirmed: ");
      __sb.Append(IsEmailConfirmed);
      if (AccessToken != null && __isset.AccessToken) {
        __sb.Append(", AccessToken: ");
        __sb.Append(AccessToken);
      }
      if (__isset.ServerTimeStamp) {
        __sb.Append(", ServerTimeStamp: ");
        __sb.Append(ServerTimeStamp);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

  /// <summary>
  /// Reply to a save download: a required Result and optional SaveData bytes, following the same
  /// Isset rules as the login reply.
  /// </summary>
  [Serializable]
  public class PullSaveResponse : TAbstractBase, TBase
  {
    private byte[] _SaveData;

    public SaveServiceResult Result { get; set; }

    public byte[] SaveData
    {
      get
      {
        return _SaveData;
      }
      set
      {
        __isset.SaveData = true;
        this._SaveData = value;
      }
    }

    public PullSaveResponse()
    {
    }

    public PullSaveResponse(SaveServiceResult Result) : this()
    {
      this.Result = Result;
    }

    [Serializable]
    public struct Isset
    {
      public bool SaveData;
    }

    public Isset __isset;

    public void Read (TProtocol iprot)
    {
      bool isset_Result = false;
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
              Result = (com.selsario.services.SaveServiceResult)iprot.ReadI32();
              isset_Result = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            // Binary data travels under the Thrift String type, so the type test here is String
            // while ReadBinary returns the raw bytes.
            if (field.Type == TType.String) {
              SaveData = iprot.ReadBinary();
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
      // Only Result is required; a reply with no field 2 is valid and leaves SaveData null with
      // its flag unset.
      if (!isset_Result)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("PullSaveResponse");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      field.Name = "Result";
      field.Type = TType.I32;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      oprot.WriteI32((int)Result);
      oprot.WriteFieldEnd();
      if (SaveData != null && __isset.SaveData) {
        field.Name = "SaveData";
        field.Type = TType.String;
        field.ID = 2;
        oprot.WriteFieldBegin(field);
        oprot.WriteBinary(SaveData);
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      System.Text.StringBuilder __sb = new System.Text.StringBuilder("PullSaveResponse(");
      __sb.Append(", Result: ");
      __sb.Append(Result);
      if (SaveData != null && __isset.SaveData) {
        __sb.Append(", SaveData: ");
        // A byte array goes through Append(object), which prints its type name rather than its
        // contents.
        __sb.Append(SaveData);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
