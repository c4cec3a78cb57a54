/*
 * Carries a device id, two money balances, a Profile and two optional bought amounts, and moves
 * them through a Thrift protocol. Fields 1 to 4 are required: Read throws if any of them is
 * missing, and Write emits them unconditionally. Fields 5 and 6 are optional; they are tracked by
 * __isset flags that their setters raise and are written only when flagged. Profile is read and
 * written by its own Read and Write, nested inside field 4.
 */
using System;
using System.Text;
using Thrift.Protocol;

namespace NetworkModel
{

  /// <summary>
  /// Cloud save: the profile with the money balances and the device it was saved on.
  /// </summary>
  [Serializable]
  public partial class GoogleSave : TBase
  {
    /// <summary>
    /// Backing fields for the optional amounts. A 0 here can mean either unset or a set zero, and
    /// only __isset tells them apart.
    /// </summary>
    private double _commonMoney_bought;
    private double _premiumMoney_bought;

    public string DeviceId { get; set; }

    public double CommonMoney { get; set; }

    public double PremiumMoney { get; set; }

    public Profile Profile { get; set; }

    public double CommonMoney_bought
    {
      get
      {
        return _commonMoney_bought;
      }
      set
      {
        // Any assignment, including 0, marks the amount as present so that Write will emit it.
        __isset.commonMoney_bought = true;
        this._commonMoney_bought = value;
      }
    }

    public double PremiumMoney_bought
    {
      get
      {
        return _premiumMoney_bought;
      }
      set
      {
        __isset.premiumMoney_bought = true;
        this._premiumMoney_bought = value;
      }
    }


    /// <summary>
    /// Only the optional fields 5 and 6 have flags; the required fields have none and are always
    /// written.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool commonMoney_bought;
      public bool premiumMoney_bought;
    }

    public GoogleSave() {
    }

    /// <summary>
    /// Sets the four required fields; the optional amounts stay unflagged until they are assigned.
    /// </summary>
    public GoogleSave(string deviceId, double commonMoney, double premiumMoney, Profile profile) : this() {
      this.DeviceId = deviceId;
      this.CommonMoney = commonMoney;
      this.PremiumMoney = premiumMoney;
      this.Profile = profile;
    }

    public void Read (TProtocol iprot)
    {
      // Per-call flags for the required fields; they are checked once the struct end has been
      // read.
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
            // A new Profile is built for each field 4 read, replacing any earlier one.
            if (field.Type == TType.Struct) {
              Profile = new Profile();
              Profile.Read(iprot);
              isset_profile = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          // The optional amounts are assigned through their setters, so reading them also raises
          // their __isset flags.
          case 5:
            if (field.Type == TType.Double) {
              CommonMoney_bought = iprot.ReadDouble();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 6:
            if (field.Type == TType.Double) {
              PremiumMoney_bought = iprot.ReadDouble();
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
      // The checks go in field order, so if both deviceId and profile are missing the exception
      // comes from the deviceId check; every check throws the same INVALID_DATA type.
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
    /// Writes the required fields 1 to 4 in order, then each optional amount only if flagged, then
    /// Stop. Profile must be non-null, because Profile.Write is called on it.
    /// </summary>
    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("GoogleSave");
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
      // An unflagged amount is omitted entirely, so a reader leaves its own value and flag at
      // their defaults.
      if (__isset.commonMoney_bought) {
        field.Name = "commonMoney_bought";
        field.Type = TType.Double;
        field.ID = 5;
        oprot.WriteFieldBegin(field);
        oprot.WriteDouble(CommonMoney_bought);
        oprot.WriteFieldEnd();
      }
      if (__isset.premiumMoney_bought) {
        field.Name = "premiumMoney_bought";
        field.Type = TType.Double;
        field.ID = 6;
        oprot.WriteFieldBegin(field);
        oprot.WriteDouble(PremiumMoney_bought);
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// Required fields always appear, with Profile shown as "&lt;null&gt;" when absent; optional
    /// amounts appear only when flagged, as in "GoogleSave(DeviceId: d, CommonMoney: 5,
    /// PremiumMoney: 0, Profile: ..., CommonMoney_bought: 2)".
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("GoogleSave(");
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
      if (__isset.commonMoney_bought) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("CommonMoney_bought: ");
        __sb.Append(CommonMoney_bought);
      }
      if (__isset.premiumMoney_bought) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("PremiumMoney_bought: ");
        __sb.Append(PremiumMoney_bought);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
