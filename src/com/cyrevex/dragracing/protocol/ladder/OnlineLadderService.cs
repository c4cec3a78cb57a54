/*
 * Defines the two ladder calls, raceStart and raceEnd, and a blocking client that carries them
 * over Thrift. Each call wraps its request in an _args struct, writes it as a Call message on the
 * output protocol and flushes. It then reads the reply from the input protocol into a _result
 * struct. The result holds either a success response in field 0 or a ServiceException in field 1,
 * and the recv method turns that into a return value or a thrown exception. A recv reads whatever
 * message comes next, so each send must be followed by its matching recv before another call
 * starts.
 */
using System;
using System.Text;
using Thrift;
using Thrift.Protocol;

namespace com.cyrevex.dragracing.protocol.ladder
{

  /// <summary>
  /// Ladder service: the client calls of the game.
  /// </summary>
  public partial class OnlineLadderService {
    /// <summary>
    /// Synchronous contract for the ladder calls. Client implements it by blocking until the
    /// server's reply has been read and decoded.
    /// </summary>
    public interface Iface {
      RaceStartResponse raceStart(RaceStartRequest request);
      RaceEndResponse raceEnd(RaceEndRequest request);
    }

    public class Client : IDisposable, Iface {
      /// <summary>
      /// Passes the same protocol object for both directions, so requests and replies share one
      /// transport.
      /// </summary>
      public Client(TProtocol prot) : this(prot, prot)
      {
      }

      /// <summary>
      /// Separate input and output protocols let replies come over a different channel than
      /// requests. The client keeps both and releases them in Dispose.
      /// </summary>
      public Client(TProtocol iprot, TProtocol oprot)
      {
        iprot_ = iprot;
        oprot_ = oprot;
      }

      protected TProtocol iprot_;
      protected TProtocol oprot_;
      /// <summary>
      /// Sequence number written into every outgoing Call header. The recv methods do not compare
      /// it with the number in the reply.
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
      /// Set at the end of every Dispose(bool) call, so later calls skip the release step and the
      /// protocols are released at most once through this path.
      /// </summary>
      private bool _IsDisposed;

      // IDisposable
      public void Dispose()
      {
        Dispose(true);
      }


      /// <summary>
      /// The protocols are released only when disposing is true. A call with false still marks the
      /// client as disposed without touching them.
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
      /// Full round trip: the request is written and flushed first, and only then does the client
      /// block reading the reply. The reversed order would wait for an answer the server never got.
      /// </summary>
      public RaceStartResponse raceStart(RaceStartRequest request)
      {
        send_raceStart(request);
        return recv_raceStart();
      }

      public void send_raceStart(RaceStartRequest request)
      {
        // The message name is what the server dispatches on, so it must match the server's method
        // name exactly.
        oprot_.WriteMessageBegin(new TMessage("raceStart", TMessageType.Call, seqid_));
        raceStart_args args = new raceStart_args();
        args.Request = request;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        // Flushing pushes the buffered bytes to the transport. Without it the server might never
        // see the call, and the following recv would wait indefinitely.
        oprot_.Transport.Flush();
      }

      public RaceStartResponse recv_raceStart()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        // A server-side failure outside the declared ServiceException arrives as an Exception
        // message. Its body is decoded and the message closed before throwing, which leaves the
        // stream positioned at the next message.
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        raceStart_result result = new raceStart_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        // Success is checked before E, so a reply carrying both fields returns the response and
        // drops the exception.
        if (result.__isset.success) {
          return result.Success;
        }
        if (result.__isset.e) {
          throw result.E;
        }
        // Reached when the reply struct carries neither field 0 nor field 1. An empty struct, or
        // one whose fields all had the wrong wire type and were skipped, ends here.
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "raceStart failed: unknown result");
      }

      public RaceEndResponse raceEnd(RaceEndRequest request)
      {
        send_raceEnd(request);
        return recv_raceEnd();
      }

      public void send_raceEnd(RaceEndRequest request)
      {
        // Same framing as send_raceStart. Only the message name and the args type differ.
        oprot_.WriteMessageBegin(new TMessage("raceEnd", TMessageType.Call, seqid_));
        raceEnd_args args = new raceEnd_args();
        args.Request = request;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public RaceEndResponse recv_raceEnd()
      {
        // Mirrors recv_raceStart for the raceEnd reply: Exception messages become
        // TApplicationException, then success beats E, then MissingResult.
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        raceEnd_result result = new raceEnd_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        if (result.__isset.e) {
          throw result.E;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "raceEnd failed: unknown result");
      }

    }

    [Serializable]
    public partial class raceStart_args : TBase
    {
      /// <summary>
      /// Argument envelope for raceStart. Its single field 1 carries the whole request struct,
      /// which is what the server reads as the call's parameter.
      /// </summary>
      private RaceStartRequest _request;

      public RaceStartRequest Request
      {
        get
        {
          return _request;
        }
        set
        {
          __isset.request = true;
          this._request = value;
        }
      }


      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool request;
      }

      public raceStart_args() {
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
              if (field.Type == TType.Struct) {
                // A fresh RaceStartRequest is created and filled in place. Assigning it through
                // the property first marks field 1 as present.
                Request = new RaceStartRequest();
                Request.Read(iprot);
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
        TStruct struc = new TStruct("raceStart_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // A null request is left out even when its flag is set, so the server then receives an
        // args struct with no field 1.
        if (Request != null && __isset.request) {
          field.Name = "request";
          field.Type = TType.Struct;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          Request.Write(oprot);
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }

      public override string ToString() {
        StringBuilder __sb = new StringBuilder("raceStart_args(");
        bool __first = true;
        if (Request != null && __isset.request) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Request: ");
          __sb.Append(Request== null ? "<null>" : Request.ToString());
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }

    [Serializable]
    public partial class raceStart_result : TBase
    {
      /// <summary>
      /// Reply envelope for raceStart: field 0 carries the normal response and field 1 the declared
      /// ServiceException. recv_raceStart reads it and decides which to surface.
      /// </summary>
      private RaceStartResponse _success;
      private ServiceException _e;

      public RaceStartResponse Success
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

      public ServiceException E
      {
        get
        {
          return _e;
        }
        set
        {
          __isset.e = true;
          this._e = value;
        }
      }


      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
        public bool e;
      }

      public raceStart_result() {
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
            // ID 0 is the slot Thrift reserves for a call's return value, so declared exceptions
            // start at 1.
            case 0:
              if (field.Type == TType.Struct) {
                Success = new RaceStartResponse();
                Success.Read(iprot);
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 1:
              if (field.Type == TType.Struct) {
                E = new ServiceException();
                E.Read(iprot);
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
        TStruct struc = new TStruct("raceStart_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (Success != null && __isset.success) {
          field.Name = "success";
          field.Type = TType.Struct;
          field.ID = 0;
          oprot.WriteFieldBegin(field);
          Success.Write(oprot);
          oprot.WriteFieldEnd();
        }
        // Both fields are written when both are set and non-null. The client's recv would then
        // return the success value and ignore the exception.
        if (E != null && __isset.e) {
          field.Name = "e";
          field.Type = TType.Struct;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          E.Write(oprot);
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }

      public override string ToString() {
        StringBuilder __sb = new StringBuilder("raceStart_result(");
        bool __first = true;
        if (Success != null && __isset.success) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Success: ");
          __sb.Append(Success== null ? "<null>" : Success.ToString());
        }
        if (E != null && __isset.e) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("E: ");
          __sb.Append(E== null ? "<null>" : E.ToString());
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }

    [Serializable]
    public partial class raceEnd_args : TBase
    {
      /// <summary>
      /// Same layout as raceStart_args, carrying a RaceEndRequest in field 1.
      /// </summary>
      private RaceEndRequest _request;

      public RaceEndRequest Request
      {
        get
        {
          return _request;
        }
        set
        {
          __isset.request = true;
          this._request = value;
        }
      }


      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool request;
      }

      public raceEnd_args() {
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
              if (field.Type == TType.Struct) {
                // A new RaceEndRequest is built for each field 1 read, and its own Read consumes
                // the whole nested struct.
                Request = new RaceEndRequest();
                Request.Read(iprot);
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
        TStruct struc = new TStruct("raceEnd_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (Request != null && __isset.request) {
          field.Name = "request";
          field.Type = TType.Struct;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          Request.Write(oprot);
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }

      public override string ToString() {
        StringBuilder __sb = new StringBuilder("raceEnd_args(");
        bool __first = true;
        if (Request != null && __isset.request) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Request: ");
          __sb.Append(Request== null ? "<null>" : Request.ToString());
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }

    [Serializable]
    public partial class raceEnd_result : TBase
    {
      /// <summary>
      /// Same success-or-ServiceException envelope as raceStart_result, for RaceEndResponse.
      /// </summary>
      private RaceEndResponse _success;
      private ServiceException _e;

      public RaceEndResponse Success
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

      public ServiceException E
      {
        get
        {
          return _e;
        }
        set
        {
          __isset.e = true;
          this._e = value;
        }
      }


      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
        public bool e;
      }

      public raceEnd_result() {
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
            // Field 0 holds the RaceEndResponse. A wrong wire type is skipped, leaving success
            // unset so the client falls through to E or MissingResult.
            case 0:
              if (field.Type == TType.Struct) {
                Success = new RaceEndResponse();
                Success.Read(iprot);
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 1:
              if (field.Type == TType.Struct) {
                E = new ServiceException();
                E.Read(iprot);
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
        TStruct struc = new TStruct("raceEnd_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (Success != null && __isset.success) {
          field.Name = "success";
          field.Type = TType.Struct;
          field.ID = 0;
          oprot.WriteFieldBegin(field);
          Success.Write(oprot);
          oprot.WriteFieldEnd();
        }
        // Written after the success field, matching the ID order 0 then 1 that Read also accepts
        // in any order.
        if (E != null && __isset.e) {
          field.Name = "e";
          field.Type = TType.Struct;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          E.Write(oprot);
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }

      public override string ToString() {
        StringBuilder __sb = new StringBuilder("raceEnd_result(");
        bool __first = true;
        if (Success != null && __isset.success) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Success: ");
          __sb.Append(Success== null ? "<null>" : Success.ToString());
        }
        if (E != null && __isset.e) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("E: ");
          __sb.Append(E== null ? "<null>" : E.ToString());
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }

  }

}
