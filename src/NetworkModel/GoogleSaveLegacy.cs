/*
 * Holds the same four required fields as GoogleSave (a device id, two balances and a profile), but
 * with a ProfileLegacy and no optional amounts, and reads and writes them through a Thrift
 * protocol. Read requires all four fields and throws INVALID_DATA after the struct ends if any is
 * missing. Write emits all four in order, with the profile nested as a struct.
 */
using System;
using System.Text;
using Thrift.Protocol;

namespace NetworkModel
{

  /// <summary>
  /// Cloud save of the old format, read when a save fails to read as GoogleSave.
  /// </summary>
  [Serializable]
  public partial class GoogleSaveLegacy : TBase
  {
    public string DeviceId { get; set; }

    public double CommonMoney { get; set; }

    public double PremiumMoney { get; set; }

    /// <summary>
    /// Typed ProfileLegacy, so field 4 is parsed with ProfileLegacy.Read rather than Profile.Read.
    /// </summary>
    public ProfileLegacy Profile { get; set; }

    public GoogleSaveLegacy() {
    }

    /// <summary>
    /// Assigns the fields as given; nothing is checked until Read or Write runs.
    /// </summary>
    public GoogleSaveLegacy(string deviceId, double commonMoney, double premiumMoney, ProfileLegacy profile) : this() {
      this.DeviceId = deviceId;
      this.CommonMoney = commonMoney;
      this.PremiumMoney = premiumMoney;
      this.Profile = profile;
    }

    public void Read (TProtocol iprot)
    {
      // Per-call presence flags; there is no stored __isset because every field is required.
      bool isset_deviceId = false;
      bool isset_commonMoney = false;
      bool isset_premiumMoney = false;
      bool isset_profile = false;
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
              DeviceId = iprot.ReadString();
              isset_deviceId = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == TType.Double) {
              CommonMoney = iprot.ReadDouble();
              isset_commonMoney = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == TType.Double) {
              PremiumMoney = iprot.ReadDouble();
              isset_premiumMoney = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 4:
            if (field.Type == TType.Struct) {
              Profile = new ProfileLegacy();
              Profile.Read(iprot);
              isset_profile = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          // Any other ID, such as fields 5 and 6 of a GoogleSave stream, is skipped without error.
          default: 
            TProtocolUtil.Skip(iprot, field.Type);
            break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
      // The checks come after ReadStructEnd, so the stream is already past this struct even when
      // an exception is thrown.
      if (!isset_deviceId)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_commonMoney)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_premiumMoney)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_profile)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
    }

    /// <summary>
    /// Writes all four fields unconditionally and then Stop; Profile must be non-null because
    /// Profile.Write is called on it.
    /// </summary>
    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("GoogleSaveLegacy");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      field.Name = "deviceId";
      field.Type = TType.String;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      oprot.WriteString(DeviceId);
      oprot.WriteFieldEnd();
      field.Name = "commonMoney";
      field.Type = TType.Double;
      field.ID = 2;
      oprot.WriteFieldBegin(field);
      oprot.WriteDouble(CommonMoney);
      oprot.WriteFieldEnd();
      field.Name = "premiumMoney";
      field.Type = TType.Double;
      field.ID = 3;
      oprot.WriteFieldBegin(field);
      oprot.WriteDouble(PremiumMoney);
      oprot.WriteFieldEnd();
      field.Name = "profile";
      field.Type = TType.Struct;
      field.ID = 4;
      oprot.WriteFieldBegin(field);
      Profile.Write(oprot);
      oprot.WriteFieldEnd();
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// Lists all four fields in order; a missing Profile prints as "&lt;null&gt;".
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("GoogleSaveLegacy(");
      bool __first = true;
      if(!__first) { __sb.Append(", "); }
      __first = false;
      __sb.Append("DeviceId: ");
      __sb.Append(DeviceId);
      if(!__first) { __sb.Append(", "); }
      __first = false;
      __sb.Append("CommonMoney: ");
      __sb.Append(CommonMoney);
      if(!__first) { __sb.Append(", "); }
      __first = false;
      __sb.Append("PremiumMoney: ");
      __sb.Append(PremiumMoney);
      if(!__first) { __sb.Append(", "); }
      __first = false;
      __sb.Append("Profile: ");
      __sb.Append(Profile== null ? "<null>" : Profile.ToString());
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
