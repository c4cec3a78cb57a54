/*
 * Bundles a racer's name, car, race record, avatar address and an optional short profile for
 * exchange over a Thrift stream. Fields 1 to 4 are required: the four-argument constructor fills
 * them, Write always emits them, and Read rejects input that lacks any of them. The profile in
 * field 5 is optional, tracked by __isset.sprof and written only when assigned and non-null. The
 * nested Car, RaceInfo and SProfile objects read and write themselves within this struct.
 */
using System;
using System.Text;
using Thrift.Protocol;

namespace NetworkModel
{

  /// <summary>
  /// Payload of a ladder race result: who raced, with which car, how, and a short profile.
  /// </summary>
  [Serializable]
  public partial class OnlineOpponentInfo : TBase
  {
    private SProfile _sprof;

    public string Name { get; set; }

    public Car CarInfo { get; set; }

    public RaceInfo RaceInfo { get; set; }

    public string AvatarUrl { get; set; }

    public SProfile Sprof
    {
      get
      {
        return _sprof;
      }
      set
      {
        __isset.sprof = true;
        this._sprof = value;
      }
    }


    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool sprof;
    }

    public OnlineOpponentInfo() {
    }

    /// <summary>
    /// Leaves Sprof unset, so a result built this way goes out without field 5 until Sprof is
    /// assigned.
    /// </summary>
    public OnlineOpponentInfo(string name, Car carInfo, RaceInfo raceInfo, string avatarUrl) : this() {
      this.Name = name;
      this.CarInfo = carInfo;
      this.RaceInfo = raceInfo;
      this.AvatarUrl = avatarUrl;
    }

    public void Read (TProtocol iprot)
    {
      // These local flags record which required fields arrived. They are separate from __isset,
      // which covers only the optional profile.
      bool isset_name = false;
      bool isset_carInfo = false;
      bool isset_raceInfo = false;
      bool isset_avatarUrl = false;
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
            if (field.Type == TType.Struct) {
              // A fresh Car is created for each occurrence, so a repeated field 2 replaces the
              // earlier object rather than merging into it.
              CarInfo = new Car();
              CarInfo.Read(iprot);
              isset_carInfo = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == TType.Struct) {
              RaceInfo = new RaceInfo();
              RaceInfo.Read(iprot);
              isset_raceInfo = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 4:
            if (field.Type == TType.String) {
              AvatarUrl = iprot.ReadString();
              isset_avatarUrl = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 5:
            if (field.Type == TType.Struct) {
              Sprof = new SProfile();
              Sprof.Read(iprot);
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
      // The checks run only after the whole struct, including its stop marker, has been consumed.
      // On failure the stream therefore sits past this struct, and the fields already read stay
      // assigned on this object. For example, input holding only fields 1, 2 and 3 sets Name,
      // CarInfo and RaceInfo and then throws INVALID_DATA for the missing avatar address.
      if (!isset_name)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_carInfo)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_raceInfo)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_avatarUrl)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
    }

    /// <summary>
    /// CarInfo and RaceInfo are dereferenced without a null check, so both must be assigned before
    /// Write is called.
    /// </summary>
    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("OnlineOpponentInfo");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      field.Name = "name";
      field.Type = TType.String;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      oprot.WriteString(Name);
      oprot.WriteFieldEnd();
      field.Name = "carInfo";
      field.Type = TType.Struct;
      field.ID = 2;
      oprot.WriteFieldBegin(field);
      CarInfo.Write(oprot);
      oprot.WriteFieldEnd();
      field.Name = "raceInfo";
      field.Type = TType.Struct;
      field.ID = 3;
      oprot.WriteFieldBegin(field);
      RaceInfo.Write(oprot);
      oprot.WriteFieldEnd();
      field.Name = "avatarUrl";
      field.Type = TType.String;
      field.ID = 4;
      oprot.WriteFieldBegin(field);
      oprot.WriteString(AvatarUrl);
      oprot.WriteFieldEnd();
      // The profile is written only when it was assigned and is non-null, which is the same
      // optional rule ToString applies.
      if (Sprof != null && __isset.sprof) {
        field.Name = "sprof";
        field.Type = TType.Struct;
        field.ID = 5;
        oprot.WriteFieldBegin(field);
        Sprof.Write(oprot);
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// Required fields are always printed, even when null, while Sprof appears only under the
    /// condition Write uses. The first-item flag only ever suppresses the comma before Name.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("OnlineOpponentInfo(");
      bool __first = true;
      if(!__first) { __sb.Append(", "); }
      __first = false;
      __sb.Append("Name: ");
      __sb.Append(Name);
      if(!__first) { __sb.Append(", "); }
      __first = false;
      __sb.Append("CarInfo: ");
      __sb.Append(CarInfo== null ? "<null>" : CarInfo.ToString());
      if(!__first) { __sb.Append(", "); }
      __first = false;
      __sb.Append("RaceInfo: ");
      __sb.Append(RaceInfo== null ? "<null>" : RaceInfo.ToString());
      if(!__first) { __sb.Append(", "); }
      __first = false;
      __sb.Append("AvatarUrl: ");
      __sb.Append(AvatarUrl);
      if (Sprof != null && __isset.sprof) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Sprof: ");
        __sb.Append(Sprof== null ? "<null>" : Sprof.ToString());
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
