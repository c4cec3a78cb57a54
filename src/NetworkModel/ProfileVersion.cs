/*
 * Carries save-version metadata as a Thrift struct: an int version, a save ID and a warning flag
 * as required fields 1–3, plus an optional binary OnlineUid (4) and string StrId (5). Read loops
 * over incoming fields until Stop, skipping unknown IDs and mismatched types, then throws
 * TProtocolException if a required field was missing. Write always emits fields 1–3, and emits 4
 * and 5 only when non-null with their __isset flag raised by the setter; ToString applies the same
 * filter.
 */
using System;
using System.Text;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport
;

namespace NetworkModel
{
  [Serializable]
  public class ProfileVersion : TAbstractBase, TBase
  {
    private byte[] _onlineUid;
    private string _strId;

    public int SaverVersion { get; set; }

    public string UniqSaveId { get; set; }

    public bool UnsupportedOldBuildWarning { get; set; }

    public byte[] OnlineUid
    {
      get
      {
        return _onlineUid;
      }
      set
      {
        __isset.onlineUid = true;
        this._onlineUid = value;
      }
    }

    public string StrId
    {
      get
      {
        return _strId;
      }
      set
      {
        __isset.strId = true;
        this._strId = value;
      }
    }


    public Isset __isset;
    [Serializable]
    public struct Isset
    {
      public bool onlineUid;
      public bool strId;
    }

    /// <summary>
    /// No optional flag starts raised, so a new object writes only fields 1–3, with SaverVersion at
    /// 0 and the warning flag false.
    /// </summary>
    public ProfileVersion() {
    }

    public ProfileVersion(int saverVersion, string uniqSaveId, bool unsupportedOldBuildWarning) : this() {
      this.SaverVersion = saverVersion;
      this.UniqSaveId = uniqSaveId;
      this.UnsupportedOldBuildWarning = unsupportedOldBuildWarning;
    }

    /// <summary>
    /// The int and bool members have no null state, so the local isset_ flags are the only record
    /// of their absence; a 0 or false actually received on the wire counts as present.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      bool isset_saverVersion = false;
      bool isset_uniqSaveId = false;
      bool isset_unsupportedOldBuildWarning = false;
      TField field;
      iprot.ReadStructBegin();
      while (true) {
        field = iprot.ReadFieldBegin();
        if (field.Type == TType.Stop) {
          break;
        }
        switch (field.ID) {
          case 1:
            if (field.Type == TType.I32) {
              SaverVersion = iprot.ReadI32();
              isset_saverVersion = true;
            } else {
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == TType.String) {
              UniqSaveId = iprot.ReadString();
              isset_uniqSaveId = true;
            } else {
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == TType.Bool) {
              UnsupportedOldBuildWarning = iprot.ReadBool();
              isset_unsupportedOldBuildWarning = true;
            } else {
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 4:
            // Thrift carries binary under the String wire type, so String is the type checked here
            // while ReadBinary takes the bytes.
            if (field.Type == TType.String) {
              OnlineUid = iprot.ReadBinary();
            } else {
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 5:
            if (field.Type == TType.String) {
              StrId = iprot.ReadString();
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
      // Checked after the whole struct is consumed; fields read before a throw stay assigned on
      // this object.
      if (!isset_saverVersion)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_uniqSaveId)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_unsupportedOldBuildWarning)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("ProfileVersion");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      field.Name = "saverVersion";
      field.Type = TType.I32;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      oprot.WriteI32(SaverVersion);
      oprot.WriteFieldEnd();
      field.Name = "uniqSaveId";
      field.Type = TType.String;
      field.ID = 2;
      oprot.WriteFieldBegin(field);
      oprot.WriteString(UniqSaveId);
      oprot.WriteFieldEnd();
      field.Name = "unsupportedOldBuildWarning";
      field.Type = TType.Bool;
      field.ID = 3;
      oprot.WriteFieldBegin(field);
      oprot.WriteBool(UnsupportedOldBuildWarning);
      oprot.WriteFieldEnd();
      // A null array is left out even with its flag set, which is the state left by assigning null
      // through the setter.
      if (OnlineUid != null && __isset.onlineUid) {
        field.Name = "onlineUid";
        field.Type = TType.String;
        field.ID = 4;
        oprot.WriteFieldBegin(field);
        oprot.WriteBinary(OnlineUid);
        oprot.WriteFieldEnd();
      }
      if (StrId != null && __isset.strId) {
        field.Name = "strId";
        field.Type = TType.String;
        field.ID = 5;
        oprot.WriteFieldBegin(field);
        oprot.WriteString(StrId);
        oprot.WriteFieldEnd();
      }
      // Closes the field list so that Read's loop on the other end meets Stop and ends.
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("ProfileVersion(");
      __sb.Append(", SaverVersion: ");
      __sb.Append(SaverVersion);
      __sb.Append(", UniqSaveId: ");
      __sb.Append(UniqSaveId);
      __sb.Append(", UnsupportedOldBuildWarning: ");
      __sb.Append(UnsupportedOldBuildWarning);
      if (OnlineUid != null && __isset.onlineUid) {
        __sb.Append(", OnlineUid: ");
        __sb.Append(OnlineUid);
      }
      if (StrId != null && __isset.strId) {
        __sb.Append(", StrId: ");
        __sb.Append(StrId);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
