/*
 * Holds one request to the support service and converts it to and from the Thrift wire format. Sid
 * and Opp are required: Write always emits them, and Read throws once the struct ends without
 * either of them. The five other fields are optional and travel only when their flag in __isset is
 * on. Each property setter turns its flag on, so a caller marks a field for sending just by
 * assigning it, and Read fills the same properties so the flags match what arrived. ToString picks
 * fields by the same tests as Write.
 */
using System;
using System.Text;
using Thrift.Protocol;

namespace com.selsario.services
{

  /// <summary>
  /// Request to the support service: the encrypted online id, the operation, and what it is about.
  /// </summary>
  [Serializable]
  public partial class MessageWrap : TBase
  {
    /// <summary>
    /// Backing fields for the optional properties; they are reached only through the setters below,
    /// which also raise the matching __isset flag.
    /// </summary>
    private UserProfile _profile;
    private int _env;
    private SessionId _session;
    private string _requestUid;
    private SupportChampionship _supportChampionship;

    /// <summary>
    /// Sid has no isset flag because field 1 is required; Write emits it whether or not it was ever
    /// assigned.
    /// </summary>
    public byte[] Sid { get; set; }

    /// <summary>
    /// 
    /// <seealso cref="ServiceOpp"/>
    /// </summary>
    public ServiceOpp Opp { get; set; }

    /// <summary>
    /// Assigning null still raises the flag, but Write and ToString leave field 3 out because they
    /// also test for null.
    /// </summary>
    public UserProfile Profile
    {
      get
      {
        return _profile;
      }
      set
      {
        __isset.profile = true;
        this._profile = value;
      }
    }

    /// <summary>
    /// Env is a value type, so only the flag decides whether field 4 is sent: assigning 0 sends 0,
    /// while never assigning sends nothing at all.
    /// </summary>
    public int Env
    {
      get
      {
        return _env;
      }
      set
      {
        __isset.env = true;
        this._env = value;
      }
    }

    public SessionId Session
    {
      get
      {
        return _session;
      }
      set
      {
        __isset.session = true;
        this._session = value;
      }
    }

    public string RequestUid
    {
      get
      {
        return _requestUid;
      }
      set
      {
        __isset.requestUid = true;
        this._requestUid = value;
      }
    }

    public SupportChampionship SupportChampionship
    {
      get
      {
        return _supportChampionship;
      }
      set
      {
        __isset.supportChampionship = true;
        this._supportChampionship = value;
      }
    }


    /// <summary>
    /// Records which optional fields were assigned. The fields are public, so clearing one by hand
    /// drops that field from Write and ToString without changing the stored value.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool profile;
      public bool env;
      public bool session;
      public bool requestUid;
      public bool supportChampionship;
    }

    /// <summary>
    /// Leaves Sid null, Opp at SupportRequest (0) and every flag off until the caller assigns them.
    /// </summary>
    public MessageWrap() {
    }

    /// <summary>
    /// Takes only the two required fields; the optional ones are set afterwards through their
    /// properties so that their flags are raised.
    /// </summary>
    public MessageWrap(byte[] sid, ServiceOpp opp) : this() {
      this.Sid = sid;
      this.Opp = opp;
    }

    public void Read (TProtocol iprot)
    {
      // Local flags track the required fields, since Sid and Opp have no entries in __isset.
      bool isset_sid = false;
      bool isset_opp = false;
      TField field;
      iprot.ReadStructBegin();
      // Reads fields in whatever order they arrive until the Stop marker, so the sender's field
      // order does not matter.
      while (true)
      {
        field = iprot.ReadFieldBegin();
        if (field.Type == TType.Stop) { 
          break;
        }
        // Dispatches on field id, not name. A known id that arrives with an unexpected wire type
        // is skipped rather than rejected, as is any unknown id, so a message carrying extra
        // fields still reads.
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.String) {
              Sid = iprot.ReadBinary();
              isset_sid = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == TType.I32) {
              // The enum cast does not check range, so an unknown operation number is kept as an
              // undefined ServiceOpp value rather than failing.
              Opp = (ServiceOpp)iprot.ReadI32();
              isset_opp = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == TType.Struct) {
              // A new UserProfile is built for each read, replacing any earlier one instead of
              // merging into it.
              Profile = new UserProfile();
              Profile.Read(iprot);
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 4:
            if (field.Type == TType.I32) {
              Env = iprot.ReadI32();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 5:
            if (field.Type == TType.Struct) {
              Session = new SessionId();
              Session.Read(iprot);
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 6:
            if (field.Type == TType.String) {
              RequestUid = iprot.ReadString();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 7:
            if (field.Type == TType.Struct) {
              SupportChampionship = new SupportChampionship();
              SupportChampionship.Read(iprot);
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
      // The checks run only after ReadStructEnd, so the whole struct is consumed from the stream
      // before it is rejected with INVALID_DATA.
      if (!isset_sid)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_opp)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("MessageWrap");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      field.Name = "sid";
      field.Type = TType.String;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      oprot.WriteBinary(Sid);
      oprot.WriteFieldEnd();
      field.Name = "opp";
      field.Type = TType.I32;
      field.ID = 2;
      oprot.WriteFieldBegin(field);
      oprot.WriteI32((int)Opp);
      oprot.WriteFieldEnd();
      // Optional structs are written only when both flagged and non-null. Example: after Profile =
      // null and Env = 0, the output holds fields 1, 2 and 4 and no field 3.
      if (Profile != null && __isset.profile) {
        field.Name = "profile";
        field.Type = TType.Struct;
        field.ID = 3;
        oprot.WriteFieldBegin(field);
        Profile.Write(oprot);
        oprot.WriteFieldEnd();
      }
      // No null test here because Env cannot be null; the flag alone decides.
      if (__isset.env) {
        field.Name = "env";
        field.Type = TType.I32;
        field.ID = 4;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(Env);
        oprot.WriteFieldEnd();
      }
      if (Session != null && __isset.session) {
        field.Name = "session";
        field.Type = TType.Struct;
        field.ID = 5;
        oprot.WriteFieldBegin(field);
        Session.Write(oprot);
        oprot.WriteFieldEnd();
      }
      if (RequestUid != null && __isset.requestUid) {
        field.Name = "requestUid";
        field.Type = TType.String;
        field.ID = 6;
        oprot.WriteFieldBegin(field);
        oprot.WriteString(RequestUid);
        oprot.WriteFieldEnd();
      }
      if (SupportChampionship != null && __isset.supportChampionship) {
        field.Name = "supportChampionship";
        field.Type = TType.Struct;
        field.ID = 7;
        oprot.WriteFieldBegin(field);
        SupportChampionship.Write(oprot);
        oprot.WriteFieldEnd();
      }
      // The Stop marker ends the field list; Read on the other side loops until it sees it.
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// Example: with Sid holding 16 bytes, Opp = StatusCheck and Env set to 3, the result is
    /// "MessageWrap(Sid: System.Byte[], Opp: StatusCheck, Env: 3)", because Append(object) prints
    /// an array's type name, not its bytes.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("MessageWrap(");
      bool __first = true;
      // __first is still true here, so no separator precedes Sid; each field after it gets ", ".
      if(!__first) { __sb.Append(", "); }
      __first = false;
      __sb.Append("Sid: ");
      __sb.Append(Sid);
      if(!__first) { __sb.Append(", "); }
      __first = false;
      __sb.Append("Opp: ");
      __sb.Append(Opp);
      if (Profile != null && __isset.profile) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Profile: ");
        // The null branch cannot be taken, since the enclosing test already excludes null.
        __sb.Append(Profile== null ? "<null>" : Profile.ToString());
      }
      if (__isset.env) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Env: ");
        __sb.Append(Env);
      }
      if (Session != null && __isset.session) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Session: ");
        __sb.Append(Session== null ? "<null>" : Session.ToString());
      }
      if (RequestUid != null && __isset.requestUid) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("RequestUid: ");
        __sb.Append(RequestUid);
      }
      if (SupportChampionship != null && __isset.supportChampionship) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("SupportChampionship: ");
        __sb.Append(SupportChampionship== null ? "<null>" : SupportChampionship.ToString());
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
