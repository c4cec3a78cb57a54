/*
 * Carries a page-visit record over a Thrift protocol: a required name string plus two optional
 * booleans whose presence is tracked in __isset. Read throws INVALID_DATA when the name is missing
 * and accepts the booleans when present. Write always writes the name and writes each boolean only
 * when its flag is set. Because the setters mark the flags, a boolean that was read is written
 * back.
 */
using System;
using System.Text;
using Thrift.Protocol;

namespace NetworkModel
{

  /// <summary>
  /// Follow-a-social-page state for one network: whether its page was opened and whether the
  /// reward was given.
  /// </summary>
  [Serializable]
  public partial class SocialData : TBase
  {
    private bool _openUrl;
    private bool _gaveReward;

    /// <summary>
    /// This is a plain property with no presence flag. Write passes it to WriteString
    /// unconditionally, so it should hold a value before Write is called.
    /// </summary>
    public string Name { get; set; }

    public bool OpenUrl
    {
      get
      {
        return _openUrl;
      }
      set
      {
        // Setting false still marks the field present, so Write sends false rather than omitting
        // it.
        __isset.openUrl = true;
        this._openUrl = value;
      }
    }

    public bool GaveReward
    {
      get
      {
        return _gaveReward;
      }
      set
      {
        __isset.gaveReward = true;
        this._gaveReward = value;
      }
    }


    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool openUrl;
      public bool gaveReward;
    }

    public SocialData() {
    }

    /// <summary>
    /// Sets only the required name and leaves both booleans unflagged.
    /// </summary>
    public SocialData(string name) : this() {
      this.Name = name;
    }

    public void Read (TProtocol iprot)
    {
      // This local flag covers only the required field. The booleans record presence through their
      // setters.
      bool isset_name = false;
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
              Name = iprot.ReadString();
              isset_name = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == TType.Bool) {
              // The assignment goes through the setter, which sets __isset.openUrl.
              OpenUrl = iprot.ReadBool();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == TType.Bool) {
              GaveReward = iprot.ReadBool();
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
      // The struct has been fully consumed before this throws on a missing name. Missing booleans
      // are never an error.
      if (!isset_name)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("SocialData");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      field.Name = "name";
      field.Type = TType.String;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      // Field 1 is written on every call, whatever the flags say.
      oprot.WriteString(Name);
      oprot.WriteFieldEnd();
      // Optional booleans are written only if they were set, whether through a setter or by Read.
      if (__isset.openUrl) {
        field.Name = "openUrl";
        field.Type = TType.Bool;
        field.ID = 2;
        oprot.WriteFieldBegin(field);
        oprot.WriteBool(OpenUrl);
        oprot.WriteFieldEnd();
      }
      if (__isset.gaveReward) {
        field.Name = "gaveReward";
        field.Type = TType.Bool;
        field.ID = 3;
        oprot.WriteFieldBegin(field);
        oprot.WriteBool(GaveReward);
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("SocialData(");
      bool __first = true;
      if(!__first) { __sb.Append(", "); }
      __first = false;
      __sb.Append("Name: ");
      // Name is always printed. A null name appends nothing after the label.
      __sb.Append(Name);
      if (__isset.openUrl) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("OpenUrl: ");
        __sb.Append(OpenUrl);
      }
      if (__isset.gaveReward) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("GaveReward: ");
        __sb.Append(GaveReward);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
