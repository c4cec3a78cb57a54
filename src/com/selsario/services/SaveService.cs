/*
 * Client side of a Thrift service with three calls: upload a save blob, download the save, and ask
 * for the hash of the latest save, each keyed by an access token. Each public method on Client
 * runs its send_ half, which packs the arguments into an _args struct, writes it as a Call message
 * and flushes, and then its recv_ half, which reads the reply into a _result struct and returns
 * its success value. A server exception arrives as an Exception message and is rethrown as
 * TApplicationException, and a reply without a success field raises MissingResult. The _args and
 * _result classes raise an __isset flag in each setter and write only flagged fields.
 */
using System;
using System.Text;
using Thrift;
using Thrift.Protocol;

namespace com.selsario.services
{

  /// <summary>
  /// Save service: stores and returns the cloud save of an account.
  /// </summary>
  public partial class SaveService {
    /// <summary>
    /// Contract that Client implements; every method blocks until its reply has been read.
    /// </summary>
    public interface Iface {
      SaveServiceResult PushSaveData(byte[] saveData, string accessToken);
      PullSaveResponse PullSaveData(string accessToken);
      GetMD5Response GetMD5LastSave(string accessToken);
    }

    /// <summary>
    /// A Client owns one input and one output protocol and serves one call at a time. If a second
    /// call's send_ ran before the first reply was read, the replies would reach the wrong recv_
    /// method.
    /// </summary>
    public class Client : IDisposable, Iface {
      /// <summary>
      /// Uses one protocol object for both directions, so iprot_ and oprot_ are the same instance.
      /// </summary>
      public Client(TProtocol prot) : this(prot, prot)
      {
      }

      public Client(TProtocol iprot, TProtocol oprot)
      {
        iprot_ = iprot;
        oprot_ = oprot;
      }

      protected TProtocol iprot_;
      protected TProtocol oprot_;
      /// <summary>
      /// Sequence id placed in each outgoing message header; this class only reads it, and the
      /// recv_ methods do not compare it with the reply's id.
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
      /// Set by Dispose(bool) so the protocols are released at most once through this path.
      /// </summary>
      private bool _IsDisposed;

      // IDisposable
      public void Dispose()
      {
        Dispose(true);
      }


      /// <summary>
      /// When disposing, both protocols are cast to IDisposable and disposed. With the one-protocol
      /// constructor they are the same object, so its Dispose runs twice.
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
        // Set even when disposing is false, so a later Dispose(true) will not release the
        // protocols.
        _IsDisposed = true;
      }
      #endregion


      /// <summary>
      /// Full blocking round trip: the request is flushed before the reply is read from the same
      /// connection.
      /// </summary>
      public SaveServiceResult PushSaveData(byte[] saveData, string accessToken)
      {
        send_PushSaveData(saveData, accessToken);
        return recv_PushSaveData();
      }

      public void send_PushSaveData(byte[] saveData, string accessToken)
      {
        // The method name in the message header is what the server uses to pick the handler; the
        // struct name written by args does not take part in that choice.
        oprot_.WriteMessageBegin(new TMessage("PushSaveData", TMessageType.Call, seqid_));
        PushSaveData_args args = new PushSaveData_args();
        args.SaveData = saveData;
        args.AccessToken = accessToken;
        // Only arguments that were assigned and non-null are written; a null token leaves field 2
        // out entirely.
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        // Flush pushes buffered bytes onto the transport; without it the server might not see the
        // request and recv_ would wait for a reply that never comes.
        oprot_.Transport.Flush();
      }

      public SaveServiceResult recv_PushSaveData()
      {
        // The message header says whether the reply is a normal result or a server-side exception.
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          // The exception body is read and the message ended before throwing, which leaves the
          // stream at the start of the next message.
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        PushSaveData_result result = new PushSaveData_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        // The flag, not the value, marks a real answer. SaveServiceResult.Success is 0, the enum's
        // default, so a reply without field 0 would otherwise look like success.
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "PushSaveData failed: unknown result");
      }

      /// <summary>
      /// Same round trip as PushSaveData, returning the PullSaveResponse struct from the reply.
      /// </summary>
      public PullSaveResponse PullSaveData(string accessToken)
      {
        send_PullSaveData(accessToken);
        return recv_PullSaveData();
      }

      public void send_PullSaveData(string accessToken)
      {
        oprot_.WriteMessageBegin(new TMessage("PullSaveData", TMessageType.Call, seqid_));
        PullSaveData_args args = new PullSaveData_args();
        args.AccessToken = accessToken;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Reads the reply exactly as recv_PushSaveData does, but field 0 holds a struct instead of
      /// an int.
      /// </summary>
      public PullSaveResponse recv_PullSaveData()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        PullSaveData_result result = new PullSaveData_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "PullSaveData failed: unknown result");
      }

      /// <summary>
      /// Same round trip, returning the GetMD5Response struct.
      /// </summary>
      public GetMD5Response GetMD5LastSave(string accessToken)
      {
        send_GetMD5LastSave(accessToken);
        return recv_GetMD5LastSave();
      }

      public void send_GetMD5LastSave(string accessToken)
      {
        oprot_.WriteMessageBegin(new TMessage("GetMD5LastSave", TMessageType.Call, seqid_));
        GetMD5LastSave_args args = new GetMD5LastSave_args();
        args.AccessToken = accessToken;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// A reply with no field 0 raises MissingResult rather than returning null.
      /// </summary>
      public GetMD5Response recv_GetMD5LastSave()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        GetMD5LastSave_result result = new GetMD5LastSave_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "GetMD5LastSave failed: unknown result");
      }

    }

    [Serializable]
    public partial class PushSaveData_args : TBase
    {
      /// <summary>
      /// Request arguments for PushSaveData: field 1 holds the raw save bytes and field 2 the
      /// token.
      /// </summary>
      private byte[] _saveData;
      private string _accessToken;

      /// <summary>
      /// Assigning raises the flag even for null; Write still leaves a null array out.
      /// </summary>
      public byte[] SaveData
      {
        get
        {
          return _saveData;
        }
        set
        {
          __isset.saveData = true;
          this._saveData = value;
        }
      }

      public string AccessToken
      {
        get
        {
          return _accessToken;
        }
        set
        {
          __isset.accessToken = true;
          this._accessToken = value;
        }
      }


      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool saveData;
        public bool accessToken;
      }

      public PushSaveData_args() {
      }

      /// <summary>
      /// No required checks: fields that never arrive leave their properties null and their flags
      /// off.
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
                // Field 1 goes through ReadBinary to keep raw bytes, while field 2 goes through
                // ReadString, though both use the String wire type.
                SaveData = iprot.ReadBinary();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 2:
              if (field.Type == TType.String) {
                AccessToken = iprot.ReadString();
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
        TStruct struc = new TStruct("PushSaveData_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Example: SaveData = null and AccessToken = "t" produce a struct holding only field 2 and
        // the stop marker.
        if (SaveData != null && __isset.saveData) {
          field.Name = "saveData";
          field.Type = TType.String;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteBinary(SaveData);
          oprot.WriteFieldEnd();
        }
        if (AccessToken != null && __isset.accessToken) {
          field.Name = "accessToken";
          field.Type = TType.String;
          field.ID = 2;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(AccessToken);
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }

      public override string ToString() {
        StringBuilder __sb = new StringBuilder("PushSaveData_args(");
        bool __first = true;
        if (SaveData != null && __isset.saveData) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("SaveData: ");
          // Append(object) on a byte array prints its type name, so the save bytes never appear in
          // this text.
          __sb.Append(SaveData);
        }
        if (AccessToken != null && __isset.accessToken) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("AccessToken: ");
          __sb.Append(AccessToken);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }

    [Serializable]
    public partial class PushSaveData_result : TBase
    {
      /// <summary>
      /// Return value of PushSaveData, carried in field 0 of the reply.
      /// </summary>
      private SaveServiceResult _success;

      public SaveServiceResult Success
      {
        get
        {
          return _success;
        }
        set
        {
          // Raising the flag here is what lets recv_PushSaveData tell a real answer from an empty
          // reply.
          __isset.success = true;
          this._success = value;
        }
      }


      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
      }

      public PushSaveData_result() {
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
            // Id 0 is reserved for the return value in every _result struct.
            case 0:
              if (field.Type == TType.I32) {
                // The enum cast keeps numbers outside SaveServiceResult as undefined values rather
                // than failing.
                Success = (SaveServiceResult)iprot.ReadI32();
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
        TStruct struc = new TStruct("PushSaveData_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Value type, so only the flag is checked; a flagged Success of 0 is still written.
        if (__isset.success) {
          field.Name = "success";
          field.Type = TType.I32;
          field.ID = 0;
          oprot.WriteFieldBegin(field);
          oprot.WriteI32((int)Success);
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }

      public override string ToString() {
        StringBuilder __sb = new StringBuilder("PushSaveData_result(");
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

    [Serializable]
    public partial class PullSaveData_args : TBase
    {
      /// <summary>
      /// Request argument for PullSaveData: the token in field 1.
      /// </summary>
      private string _accessToken;

      public string AccessToken
      {
        get
        {
          return _accessToken;
        }
        set
        {
          __isset.accessToken = true;
          this._accessToken = value;
        }
      }


      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool accessToken;
      }

      /// <summary>
      /// Starts with the flag off; Write sends an empty struct until AccessToken is assigned.
      /// </summary>
      public PullSaveData_args() {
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
                // A non-string field 1 is skipped, leaving AccessToken null.
                AccessToken = iprot.ReadString();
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
        TStruct struc = new TStruct("PullSaveData_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Both the flag and a non-null value are needed for field 1 to be written.
        if (AccessToken != null && __isset.accessToken) {
          field.Name = "accessToken";
          field.Type = TType.String;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(AccessToken);
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }

      public override string ToString() {
        StringBuilder __sb = new StringBuilder("PullSaveData_args(");
        bool __first = true;
        if (AccessToken != null && __isset.accessToken) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("AccessToken: ");
          __sb.Append(AccessToken);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }

    [Serializable]
    public partial class PullSaveData_result : TBase
    {
      /// <summary>
      /// Return value of PullSaveData, a struct carried in field 0 of the reply.
      /// </summary>
      private PullSaveResponse _success;

      public PullSaveResponse Success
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

      public PullSaveData_result() {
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
              if (field.Type == TType.Struct) {
                // A new PullSaveResponse is built for each read and fills itself from the stream.
                Success = new PullSaveResponse();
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
        TStruct struc = new TStruct("PullSaveData_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // An unassigned or null Success writes an empty result struct.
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
        StringBuilder __sb = new StringBuilder("PullSaveData_result(");
        bool __first = true;
        if (Success != null && __isset.success) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Success: ");
          // The null branch cannot be taken, since the enclosing test already excludes null.
          __sb.Append(Success== null ? "<null>" : Success.ToString());
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }

    [Serializable]
    public partial class GetMD5LastSave_args : TBase
    {
      /// <summary>
      /// Request argument for GetMD5LastSave: the token in field 1.
      /// </summary>
      private string _accessToken;

      public string AccessToken
      {
        get
        {
          return _accessToken;
        }
        set
        {
          __isset.accessToken = true;
          this._accessToken = value;
        }
      }


      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool accessToken;
      }

      public GetMD5LastSave_args() {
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
                // Field 1 must arrive with the String wire type or it is skipped and AccessToken
                // stays null.
                AccessToken = iprot.ReadString();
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
        TStruct struc = new TStruct("GetMD5LastSave_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Same rule as the other args: flagged and non-null, or left out.
        if (AccessToken != null && __isset.accessToken) {
          field.Name = "accessToken";
          field.Type = TType.String;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(AccessToken);
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }

      public override string ToString() {
        StringBuilder __sb = new StringBuilder("GetMD5LastSave_args(");
        bool __first = true;
        if (AccessToken != null && __isset.accessToken) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("AccessToken: ");
          __sb.Append(AccessToken);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }

    [Serializable]
    public partial class GetMD5LastSave_result : TBase
    {
      /// <summary>
      /// Return value of GetMD5LastSave, a struct carried in field 0 of the reply.
      /// </summary>
      private GetMD5Response _success;

      public GetMD5Response Success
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

      public GetMD5LastSave_result() {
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
              if (field.Type == TType.Struct) {
                // Builds a new GetMD5Response and lets it read itself; a field 0 of another wire
                // type is skipped, and recv_GetMD5LastSave then raises MissingResult.
                Success = new GetMD5Response();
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
        TStruct struc = new TStruct("GetMD5LastSave_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Field 0 is written only when Success was assigned a non-null value.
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
        StringBuilder __sb = new StringBuilder("GetMD5LastSave_result(");
        bool __first = true;
        if (Success != null && __isset.success) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Success: ");
          // The null branch cannot be taken, since the enclosing test already excludes null.
          __sb.Append(Success== null ? "<null>" : Success.ToString());
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }

  }

}
