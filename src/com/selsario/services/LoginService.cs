/*
 * Client side of the login service over Thrift, with the calls Login, Registration,
 * ChangeUserNameOrPassword, ReserveUserName, ReleaseUserName and Ping. Each public call on Client
 * writes its arguments through a matching *_args struct and flushes them in send_, then reads the
 * reply through a *_result struct in recv_. Every call except Ping returns a LoginServiceResponse,
 * and Ping returns a bool. No call declares its own exceptions, so a reply ends as field 0
 * returned, a server Exception message rethrown as TApplicationException, or a MissingResult
 * error. The args and result classes share one pattern: property setters raise __isset flags that
 * Write and ToString consult.
 */
using System;
using System.Text;
using Thrift;
using Thrift.Protocol;

namespace com.selsario.services
{

  /// <summary>
  /// Login service: account login, registration and name changes.
  /// </summary>
  public partial class LoginService {
    /// <summary>
    /// Six calls: five return a LoginServiceResponse and Ping returns a bool. The client sends the
    /// password hash strings exactly as it is given them.
    /// </summary>
    public interface Iface {
      LoginServiceResponse Login(string userName, string passwordHash, long clientVersion);
      LoginServiceResponse ChangeUserNameOrPassword(string newUserName, string newPasswordHash, string lastPasswordHash);
      LoginServiceResponse Registration(string userName, string passwordHash, long clientVersion);
      LoginServiceResponse ReserveUserName(string userName, string passwordHash);
      LoginServiceResponse ReleaseUserName(string userName, string passwordHash);
      bool Ping();
    }

    /// <summary>
    /// Holds one input and one output protocol. Every call writes to the output, then blocks
    /// reading the next message from the input.
    /// </summary>
    public class Client : IDisposable, Iface {
      /// <summary>
      /// Single-protocol form, for a transport that both sends and receives on one object.
      /// </summary>
      public Client(TProtocol prot) : this(prot, prot)
      {
      }

      public Client(TProtocol iprot, TProtocol oprot)
      {
        iprot_ = iprot;
        oprot_ = oprot;
      }

      /// <summary>
      /// Read by every recv_ method. Replies are taken strictly in arrival order, so calls on one
      /// Client must not overlap.
      /// </summary>
      protected TProtocol iprot_;
      protected TProtocol oprot_;
      /// <summary>
      /// Written into every call header. No method here reads the reply's sequence id, so a reply
      /// is tied to its call only by order.
      /// </summary>
      protected int seqid_;

      public TProtocol InputProtocol
      {
        get { return iprot_; }
      }
      public TProtocol OutputProtocol
      {
        get { return oprot_; }
      }


      #region " IDisposable Support "
      /// <summary>
      /// Raised after the first Dispose(bool) call so this client does not release the protocols
      /// again.
      /// </summary>
      private bool _IsDisposed;

      // IDisposable
      public void Dispose()
      {
        Dispose(true);
      }


      /// <summary>
      /// Protocols are released only on the path from Dispose() with disposing true. The flag is
      /// set on any call, so after Dispose(false) a later Dispose() releases nothing.
      /// </summary>
      protected virtual void Dispose(bool disposing)
      {
        if (!_IsDisposed)
        {
          if (disposing)
          {
            if (iprot_ != null)
            {
              ((IDisposable)iprot_).Dispose();
            }
            if (oprot_ != null)
            {
              ((IDisposable)oprot_).Dispose();
            }
          }
        }
        _IsDisposed = true;
      }
      #endregion


      /// <summary>
      /// Synchronous pair: send_Login then recv_Login with no other call between them, because
      /// recv_ simply reads the next message on the input.
      /// </summary>
      public LoginServiceResponse Login(string userName, string passwordHash, long clientVersion)
      {
        send_Login(userName, passwordHash, clientVersion);
        return recv_Login();
      }

      /// <summary>
      /// The call name in the header is what the server dispatches on. Header, args, end marker and
      /// flush must come in this order.
      /// </summary>
      public void send_Login(string userName, string passwordHash, long clientVersion)
      {
        oprot_.WriteMessageBegin(new TMessage("Login", TMessageType.Call, seqid_));
        Login_args args = new Login_args();
        args.UserName = userName;
        args.PasswordHash = passwordHash;
        // ClientVersion is a long and is marked set here, so it is written even when zero.
        args.ClientVersion = clientVersion;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public LoginServiceResponse recv_Login()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        // An Exception message means the server failed outside any result. ReadMessageEnd runs
        // before the throw so the input stays aligned for the next call.
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        Login_result result = new Login_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        // Login declares no exceptions, so field 0 is the only good outcome. A reply where it is
        // missing or had the wrong type ends in MissingResult.
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "Login failed: unknown result");
      }

      /// <summary>
      /// Same round trip as Login, but it sends the new name, the new hash and the previous hash.
      /// </summary>
      public LoginServiceResponse ChangeUserNameOrPassword(string newUserName, string newPasswordHash, string lastPasswordHash)
      {
        send_ChangeUserNameOrPassword(newUserName, newPasswordHash, lastPasswordHash);
        return recv_ChangeUserNameOrPassword();
      }

      /// <summary>
      /// Arguments are stored through the properties as fields 1 to 3. A null argument is marked
      /// set but not written, so the server sees it as absent.
      /// </summary>
      public void send_ChangeUserNameOrPassword(string newUserName, string newPasswordHash, string lastPasswordHash)
      {
        oprot_.WriteMessageBegin(new TMessage("ChangeUserNameOrPassword", TMessageType.Call, seqid_));
        ChangeUserNameOrPassword_args args = new ChangeUserNameOrPassword_args();
        args.NewUserName = newUserName;
        args.NewPasswordHash = newPasswordHash;
        args.LastPasswordHash = lastPasswordHash;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public LoginServiceResponse recv_ChangeUserNameOrPassword()
      {
        // Reply handling mirrors recv_Login; only the result type and the error text differ.
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        ChangeUserNameOrPassword_result result = new ChangeUserNameOrPassword_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "ChangeUserNameOrPassword failed: unknown result");
      }

      /// <summary>
      /// Sends the same three arguments as Login, but under the message name Registration, so the
      /// server routes it to a separate handler.
      /// </summary>
      public LoginServiceResponse Registration(string userName, string passwordHash, long clientVersion)
      {
        send_Registration(userName, passwordHash, clientVersion);
        return recv_Registration();
      }

      public void send_Registration(string userName, string passwordHash, long clientVersion)
      {
        oprot_.WriteMessageBegin(new TMessage("Registration", TMessageType.Call, seqid_));
        Registration_args args = new Registration_args();
        args.UserName = userName;
        args.PasswordHash = passwordHash;
        // As in Login, the version travels as an I64 field with ID 3.
        args.ClientVersion = clientVersion;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Returns the LoginServiceResponse from field 0, or throws in the same two ways as
      /// recv_Login.
      /// </summary>
      public LoginServiceResponse recv_Registration()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        Registration_result result = new Registration_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "Registration failed: unknown result");
      }

      /// <summary>
      /// Two-argument call, with no client version sent.
      /// </summary>
      public LoginServiceResponse ReserveUserName(string userName, string passwordHash)
      {
        send_ReserveUserName(userName, passwordHash);
        return recv_ReserveUserName();
      }

      /// <summary>
      /// Writes only UserName and PasswordHash, fields 1 and 2 of ReserveUserName_args.
      /// </summary>
      public void send_ReserveUserName(string userName, string passwordHash)
      {
        oprot_.WriteMessageBegin(new TMessage("ReserveUserName", TMessageType.Call, seqid_));
        ReserveUserName_args args = new ReserveUserName_args();
        args.UserName = userName;
        args.PasswordHash = passwordHash;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public LoginServiceResponse recv_ReserveUserName()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        ReserveUserName_result result = new ReserveUserName_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "ReserveUserName failed: unknown result");
      }

      /// <summary>
      /// Same argument shape as ReserveUserName. Only the message name in the header sets the two
      /// calls apart on the wire.
      /// </summary>
      public LoginServiceResponse ReleaseUserName(string userName, string passwordHash)
      {
        send_ReleaseUserName(userName, passwordHash);
        return recv_ReleaseUserName();
      }

      public void send_ReleaseUserName(string userName, string passwordHash)
      {
        oprot_.WriteMessageBegin(new TMessage("ReleaseUserName", TMessageType.Call, seqid_));
        ReleaseUserName_args args = new ReleaseUserName_args();
        args.UserName = userName;
        args.PasswordHash = passwordHash;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public LoginServiceResponse recv_ReleaseUserName()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        ReleaseUserName_result result = new ReleaseUserName_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "ReleaseUserName failed: unknown result");
      }

      /// <summary>
      /// Sends an args struct with no fields and expects a bool in field 0 of the reply.
      /// </summary>
      public bool Ping()
      {
        send_Ping();
        return recv_Ping();
      }

      public void send_Ping()
      {
        oprot_.WriteMessageBegin(new TMessage("Ping", TMessageType.Call, seqid_));
        // The empty args struct is still written, so the server receives a well-formed struct made
        // of only the Stop marker.
        Ping_args args = new Ping_args();
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public bool recv_Ping()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        Ping_result result = new Ping_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        // A received false also counts, because the flag records presence rather than value. Only
        // a missing or mistyped field 0 raises MissingResult.
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "Ping failed: unknown result");
      }

    }

    [Serializable]
    public partial class Login_args : TBase
    {
      /// <summary>
      /// Backing fields. Only the property setters raise the matching __isset flags that Write
      /// relies on.
      /// </summary>
      private string _userName;
      private string _passwordHash;
      private long _clientVersion;

      public string UserName
      {
        get
        {
          return _userName;
        }
        set
        {
          __isset.userName = true;
          this._userName = value;
        }
      }

      public string PasswordHash
      {
        get
        {
          return _passwordHash;
        }
        set
        {
          __isset.passwordHash = true;
          this._passwordHash = value;
        }
      }

      /// <summary>
      /// A long cannot be null, so its flag alone decides whether it is sent.
      /// </summary>
      public long ClientVersion
      {
        get
        {
          return _clientVersion;
        }
        set
        {
          __isset.clientVersion = true;
          this._clientVersion = value;
        }
      }


      /// <summary>
      /// Presence flags for the three arguments, all false on a new instance.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool userName;
        public bool passwordHash;
        public bool clientVersion;
      }

      public Login_args() {
      }

      /// <summary>
      /// Reads fields until Stop in any order. A known ID arriving with a different type is
      /// skipped, and its flag stays false.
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
                UserName = iprot.ReadString();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 2:
              if (field.Type == TType.String) {
                PasswordHash = iprot.ReadString();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            // ClientVersion is taken only as I64. An I32 on the wire would be skipped, not
            // widened.
            case 3:
              if (field.Type == TType.I64) {
                ClientVersion = iprot.ReadI64();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            // Unknown field IDs are skipped, so a sender with extra fields can still be read.
            default: 
              TProtocolUtil.Skip(iprot, field.Type);
              break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("Login_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Strings go out only when set and non-null. Assigning null through the setter raises the
        // flag yet writes nothing.
        if (UserName != null && __isset.userName) {
          field.Name = "userName";
          field.Type = TType.String;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(UserName);
          oprot.WriteFieldEnd();
        }
        if (PasswordHash != null && __isset.passwordHash) {
          field.Name = "passwordHash";
          field.Type = TType.String;
          field.ID = 2;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(PasswordHash);
          oprot.WriteFieldEnd();
        }
        // The version is written whenever its flag is set, zero included.
        if (__isset.clientVersion) {
          field.Name = "clientVersion";
          field.Type = TType.I64;
          field.ID = 3;
          oprot.WriteFieldBegin(field);
          oprot.WriteI64(ClientVersion);
          oprot.WriteFieldEnd();
        }
        // The Stop marker ends the struct. Read loops on field headers until it sees one.
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }

      /// <summary>
      /// Example: with UserName "a" and ClientVersion 7 set, this gives Login_args(UserName: a,
      /// ClientVersion: 7). An unset or null PasswordHash is left out, and __first keeps the comma
      /// off the first entry.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("Login_args(");
        bool __first = true;
        if (UserName != null && __isset.userName) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("UserName: ");
          __sb.Append(UserName);
        }
        if (PasswordHash != null && __isset.passwordHash) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("PasswordHash: ");
          __sb.Append(PasswordHash);
        }
        if (__isset.clientVersion) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("ClientVersion: ");
          __sb.Append(ClientVersion);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }

    [Serializable]
    public partial class Login_result : TBase
    {
      /// <summary>
      /// The only field of the reply. recv_Login returns it when its flag is set.
      /// </summary>
      private LoginServiceResponse _success;

      public LoginServiceResponse Success
      {
        get
        {
          return _success;
        }
        set
        {
          __isset.success = true;
          this._success = value;
        }
      }


      /// <summary>
      /// The success flag records that field 0 was read. recv_Login uses it to tell a real reply
      /// from a missing result.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
      }

      public Login_result() {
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
            // Field 0 must be a Struct. A new LoginServiceResponse is created and fills itself
            // from the stream.
            case 0:
              if (field.Type == TType.Struct) {
                Success = new LoginServiceResponse();
                Success.Read(iprot);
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
        TStruct struc = new TStruct("Login_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Written only when set and non-null, so a result whose Success was assigned null encodes
        // as an empty struct.
        if (Success != null && __isset.success) {
          field.Name = "success";
          field.Type = TType.Struct;
          field.ID = 0;
          oprot.WriteFieldBegin(field);
          Success.Write(oprot);
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }

      public override string ToString() {
        StringBuilder __sb = new StringBuilder("Login_result(");
        bool __first = true;
        if (Success != null && __isset.success) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Success: ");
          __sb.Append(Success== null ? "<null>" : Success.ToString());
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }

    [Serializable]
    public partial class ChangeUserNameOrPassword_args : TBase
    {
      /// <summary>
      /// Three strings sent as fields 1 to 3: the new name, the new hash and the previous hash.
      /// </summary>
      private string _newUserName;
      private string _newPasswordHash;
      private string _lastPasswordHash;

      public string NewUserName
      {
        get
        {
          return _newUserName;
        }
        set
        {
          __isset.newUserName = true;
          this._newUserName = value;
        }
      }

      public string NewPasswordHash
      {
        get
        {
          return _newPasswordHash;
        }
        set
        {
          __isset.newPasswordHash = true;
          this._newPasswordHash = value;
        }
      }

      public string LastPasswordHash
      {
        get
        {
          return _lastPasswordHash;
        }
        set
        {
          __isset.lastPasswordHash = true;
          this._lastPasswordHash = value;
        }
      }


      /// <summary>
      /// Raised by the setters. A new instance with no setter called writes an empty struct.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool newUserName;
        public bool newPasswordHash;
        public bool lastPasswordHash;
      }

      public ChangeUserNameOrPassword_args() {
      }

      /// <summary>
      /// Any of the three fields may be absent after reading, so a reader checks __isset before
      /// trusting a value.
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
                NewUserName = iprot.ReadString();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 2:
              if (field.Type == TType.String) {
                NewPasswordHash = iprot.ReadString();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            // Field 3, the previous hash, is accepted only as a string, like the other two.
            case 3:
              if (field.Type == TType.String) {
                LastPasswordHash = iprot.ReadString();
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
        TStruct struc = new TStruct("ChangeUserNameOrPassword_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Fields are written in ID order 1, 2, 3, each only when set and non-null.
        if (NewUserName != null && __isset.newUserName) {
          field.Name = "newUserName";
          field.Type = TType.String;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(NewUserName);
          oprot.WriteFieldEnd();
        }
        if (NewPasswordHash != null && __isset.newPasswordHash) {
          field.Name = "newPasswordHash";
          field.Type = TType.String;
          field.ID = 2;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(NewPasswordHash);
          oprot.WriteFieldEnd();
        }
        if (LastPasswordHash != null && __isset.lastPasswordHash) {
          field.Name = "lastPasswordHash";
          field.Type = TType.String;
          field.ID = 3;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(LastPasswordHash);
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }

      /// <summary>
      /// Prints each present argument, hashes included, with commas between them.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("ChangeUserNameOrPassword_args(");
        bool __first = true;
        if (NewUserName != null && __isset.newUserName) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("NewUserName: ");
          __sb.Append(NewUserName);
        }
        if (NewPasswordHash != null && __isset.newPasswordHash) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("NewPasswordHash: ");
          __sb.Append(NewPasswordHash);
        }
        if (LastPasswordHash != null && __isset.lastPasswordHash) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("LastPasswordHash: ");
          __sb.Append(LastPasswordHash);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }

    [Serializable]
    public partial class ChangeUserNameOrPassword_result : TBase
    {
      /// <summary>
      /// Holds the LoginServiceResponse sent back in field 0.
      /// </summary>
      private LoginServiceResponse _success;

      public LoginServiceResponse Success
      {
        get
        {
          return _success;
        }
        set
        {
          __isset.success = true;
          this._success = value;
        }
      }


      /// <summary>
      /// recv_ChangeUserNameOrPassword tests this flag, not a null check, to decide between
      /// returning Success and throwing MissingResult.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
      }

      public ChangeUserNameOrPassword_result() {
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
            // Only ID 0 with type Struct is accepted, and anything else is skipped.
            case 0:
              if (field.Type == TType.Struct) {
                Success = new LoginServiceResponse();
                Success.Read(iprot);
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
        TStruct struc = new TStruct("ChangeUserNameOrPassword_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Same emit rule as the other result classes: the field is written only when set and
        // non-null.
        if (Success != null && __isset.success) {
          field.Name = "success";
          field.Type = TType.Struct;
          field.ID = 0;
          oprot.WriteFieldBegin(field);
          Success.Write(oprot);
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }

      public override string ToString() {
        StringBuilder __sb = new StringBuilder("ChangeUserNameOrPassword_result(");
        bool __first = true;
        if (Success != null && __isset.success) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Success: ");
          __sb.Append(Success== null ? "<null>" : Success.ToString());
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }

    [Serializable]
    public partial class Registration_args : TBase
    {
      /// <summary>
      /// Same layout as Login_args: name, hash and version as fields 1, 2 and 3.
      /// </summary>
      private string _userName;
      private string _passwordHash;
      private long _clientVersion;

      public string UserName
      {
        get
        {
          return _userName;
        }
        set
        {
          __isset.userName = true;
          this._userName = value;
        }
      }

      public string PasswordHash
      {
        get
        {
          return _passwordHash;
        }
        set
        {
          __isset.passwordHash = true;
          this._passwordHash = value;
        }
      }

      /// <summary>
      /// The version as a 64-bit integer. Its flag alone decides whether it is written.
      /// </summary>
      public long ClientVersion
      {
        get
        {
          return _clientVersion;
        }
        set
        {
          __isset.clientVersion = true;
          this._clientVersion = value;
        }
      }


      /// <summary>
      /// Flags start false, so a Registration_args with no setter called writes only the Stop
      /// marker.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool userName;
        public bool passwordHash;
        public bool clientVersion;
      }

      public Registration_args() {
      }

      /// <summary>
      /// Unknown IDs and mismatched types are skipped rather than failing the read.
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
                UserName = iprot.ReadString();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 2:
              if (field.Type == TType.String) {
                PasswordHash = iprot.ReadString();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            // The version is stored only if it arrives as I64.
            case 3:
              if (field.Type == TType.I64) {
                ClientVersion = iprot.ReadI64();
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
        TStruct struc = new TStruct("Registration_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (UserName != null && __isset.userName) {
          field.Name = "userName";
          field.Type = TType.String;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(UserName);
          oprot.WriteFieldEnd();
        }
        if (PasswordHash != null && __isset.passwordHash) {
          field.Name = "passwordHash";
          field.Type = TType.String;
          field.ID = 2;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(PasswordHash);
          oprot.WriteFieldEnd();
        }
        // There is no null check for the long, so the flag alone gates it.
        if (__isset.clientVersion) {
          field.Name = "clientVersion";
          field.Type = TType.I64;
          field.ID = 3;
          oprot.WriteFieldBegin(field);
          oprot.WriteI64(ClientVersion);
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }

      /// <summary>
      /// Example: with "n", "h" and 1 set, this prints Registration_args(UserName: n, PasswordHash:
      /// h, ClientVersion: 1).
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("Registration_args(");
        bool __first = true;
        if (UserName != null && __isset.userName) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("UserName: ");
          __sb.Append(UserName);
        }
        if (PasswordHash != null && __isset.passwordHash) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("PasswordHash: ");
          __sb.Append(PasswordHash);
        }
        if (__isset.clientVersion) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("ClientVersion: ");
          __sb.Append(ClientVersion);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }

    [Serializable]
    public partial class Registration_result : TBase
    {
      /// <summary>
      /// The reply value for Registration, returned by recv_Registration when its flag is set.
      /// </summary>
      private LoginServiceResponse _success;

      public LoginServiceResponse Success
      {
        get
        {
          return _success;
        }
        set
        {
          __isset.success = true;
          this._success = value;
        }
      }


      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
      }

      public Registration_result() {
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
            // A Struct in field 0 fills Success through the setter, which marks it present.
            case 0:
              if (field.Type == TType.Struct) {
                Success = new LoginServiceResponse();
                Success.Read(iprot);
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
        TStruct struc = new TStruct("Registration_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Emitted only if set and non-null.
        if (Success != null && __isset.success) {
          field.Name = "success";
          field.Type = TType.Struct;
          field.ID = 0;
          oprot.WriteFieldBegin(field);
          Success.Write(oprot);
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }

      public override string ToString() {
        StringBuilder __sb = new StringBuilder("Registration_result(");
        bool __first = true;
        if (Success != null && __isset.success) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Success: ");
          __sb.Append(Success== null ? "<null>" : Success.ToString());
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }

    [Serializable]
    public partial class ReserveUserName_args : TBase
    {
      /// <summary>
      /// Two string arguments, fields 1 and 2. Unlike Login_args there is no version field.
      /// </summary>
      private string _userName;
      private string _passwordHash;

      public string UserName
      {
        get
        {
          return _userName;
        }
        set
        {
          __isset.userName = true;
          this._userName = value;
        }
      }

      public string PasswordHash
      {
        get
        {
          return _passwordHash;
        }
        set
        {
          __isset.passwordHash = true;
          this._passwordHash = value;
        }
      }


      /// <summary>
      /// Flags for the two arguments, raised by the setters.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool userName;
        public bool passwordHash;
      }

      public ReserveUserName_args() {
      }

      /// <summary>
      /// A field 3 sent here would take the default branch and be skipped.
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
                UserName = iprot.ReadString();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 2:
              if (field.Type == TType.String) {
                PasswordHash = iprot.ReadString();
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
        TStruct struc = new TStruct("ReserveUserName_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Each string is written only when set and non-null.
        if (UserName != null && __isset.userName) {
          field.Name = "userName";
          field.Type = TType.String;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(UserName);
          oprot.WriteFieldEnd();
        }
        if (PasswordHash != null && __isset.passwordHash) {
          field.Name = "passwordHash";
          field.Type = TType.String;
          field.ID = 2;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(PasswordHash);
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }

      /// <summary>
      /// Example: with only UserName "n" set, this prints ReserveUserName_args(UserName: n).
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("ReserveUserName_args(");
        bool __first = true;
        if (UserName != null && __isset.userName) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("UserName: ");
          __sb.Append(UserName);
        }
        if (PasswordHash != null && __isset.passwordHash) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("PasswordHash: ");
          __sb.Append(PasswordHash);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }

    [Serializable]
    public partial class ReserveUserName_result : TBase
    {
      /// <summary>
      /// The LoginServiceResponse that recv_ReserveUserName returns when its flag is set.
      /// </summary>
      private LoginServiceResponse _success;

      public LoginServiceResponse Success
      {
        get
        {
          return _success;
        }
        set
        {
          __isset.success = true;
          this._success = value;
        }
      }


      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
      }

      public ReserveUserName_result() {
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
            // Only a Struct under ID 0 is read into Success. Any other type is skipped, and
            // recv_ReserveUserName then throws MissingResult.
            case 0:
              if (field.Type == TType.Struct) {
                Success = new LoginServiceResponse();
                Success.Read(iprot);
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
        TStruct struc = new TStruct("ReserveUserName_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Written only when set and non-null.
        if (Success != null && __isset.success) {
          field.Name = "success";
          field.Type = TType.Struct;
          field.ID = 0;
          oprot.WriteFieldBegin(field);
          Success.Write(oprot);
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }

      public override string ToString() {
        StringBuilder __sb = new StringBuilder("ReserveUserName_result(");
        bool __first = true;
        if (Success != null && __isset.success) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Success: ");
          __sb.Append(Success== null ? "<null>" : Success.ToString());
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }

    [Serializable]
    public partial class ReleaseUserName_args : TBase
    {
      /// <summary>
      /// Same two fields as ReserveUserName_args. Only the message name the client sends tells the
      /// two calls apart.
      /// </summary>
      private string _userName;
      private string _passwordHash;

      public string UserName
      {
        get
        {
          return _userName;
        }
        set
        {
          __isset.userName = true;
          this._userName = value;
        }
      }

      public string PasswordHash
      {
        get
        {
          return _passwordHash;
        }
        set
        {
          __isset.passwordHash = true;
          this._passwordHash = value;
        }
      }


      /// <summary>
      /// Flags for name and hash, false until a setter runs.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool userName;
        public bool passwordHash;
      }

      public ReleaseUserName_args() {
      }

      /// <summary>
      /// Reads the name and hash as string fields 1 and 2, and skips other IDs.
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
                UserName = iprot.ReadString();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 2:
              if (field.Type == TType.String) {
                PasswordHash = iprot.ReadString();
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
        TStruct struc = new TStruct("ReleaseUserName_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Each string is emitted only when set and non-null, under IDs 1 and 2.
        if (UserName != null && __isset.userName) {
          field.Name = "userName";
          field.Type = TType.String;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(UserName);
          oprot.WriteFieldEnd();
        }
        if (PasswordHash != null && __isset.passwordHash) {
          field.Name = "passwordHash";
          field.Type = TType.String;
          field.ID = 2;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(PasswordHash);
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }

      /// <summary>
      /// Lists whichever of the two arguments are present, comma-separated.
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("ReleaseUserName_args(");
        bool __first = true;
        if (UserName != null && __isset.userName) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("UserName: ");
          __sb.Append(UserName);
        }
        if (PasswordHash != null && __isset.passwordHash) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("PasswordHash: ");
          __sb.Append(PasswordHash);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }

    [Serializable]
    public partial class ReleaseUserName_result : TBase
    {
      /// <summary>
      /// The reply value that recv_ReleaseUserName returns when its flag is set.
      /// </summary>
      private LoginServiceResponse _success;

      public LoginServiceResponse Success
      {
        get
        {
          return _success;
        }
        set
        {
          __isset.success = true;
          this._success = value;
        }
      }


      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
      }

      public ReleaseUserName_result() {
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
            // Field 0 must be a Struct to fill Success; otherwise it is skipped and stays unset.
            case 0:
              if (field.Type == TType.Struct) {
                Success = new LoginServiceResponse();
                Success.Read(iprot);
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
        TStruct struc = new TStruct("ReleaseUserName_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Written only when set and non-null.
        if (Success != null && __isset.success) {
          field.Name = "success";
          field.Type = TType.Struct;
          field.ID = 0;
          oprot.WriteFieldBegin(field);
          Success.Write(oprot);
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }

      public override string ToString() {
        StringBuilder __sb = new StringBuilder("ReleaseUserName_result(");
        bool __first = true;
        if (Success != null && __isset.success) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Success: ");
          __sb.Append(Success== null ? "<null>" : Success.ToString());
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }

    [Serializable]
    public partial class Ping_args : TBase
    {
      /// <summary>
      /// Ping carries no arguments, so this struct has no fields or flags.
      /// </summary>
      public Ping_args() {
      }

      /// <summary>
      /// Skips every incoming field until Stop, because none are defined.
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
            default: 
              TProtocolUtil.Skip(iprot, field.Type);
              break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      /// <summary>
      /// Writes only the struct framing and the Stop marker.
      /// </summary>
      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("Ping_args");
        oprot.WriteStructBegin(struc);
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }

      /// <summary>
      /// Always yields Ping_args().
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("Ping_args(");
        __sb.Append(")");
        return __sb.ToString();
      }

    }

    [Serializable]
    public partial class Ping_result : TBase
    {
      /// <summary>
      /// The bool answer to Ping. Its default false can be told apart from a received false only
      /// through __isset.success.
      /// </summary>
      private bool _success;

      public bool Success
      {
        get
        {
          return _success;
        }
        set
        {
          __isset.success = true;
          this._success = value;
        }
      }


      /// <summary>
      /// The flag recv_Ping checks. It is the only way to tell a received false from no answer.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
      }

      public Ping_result() {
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
            case 0:
              // Field 0 must be a bool. Any other type is skipped, and the flag stays false.
              if (field.Type == TType.Bool) {
                Success = iprot.ReadBool();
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
        TStruct struc = new TStruct("Ping_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Written whenever the flag is set, whether the value is true or false.
        if (__isset.success) {
          field.Name = "success";
          field.Type = TType.Bool;
          field.ID = 0;
          oprot.WriteFieldBegin(field);
          oprot.WriteBool(Success);
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }

      /// <summary>
      /// Example: a received true prints Ping_result(Success: True). With nothing received it
      /// prints Ping_result().
      /// </summary>
      public override string ToString() {
        StringBuilder __sb = new StringBuilder("Ping_result(");
        bool __first = true;
        if (__isset.success) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Success: ");
          __sb.Append(Success);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }

  }

}
