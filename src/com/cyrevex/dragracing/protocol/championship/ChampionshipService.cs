/*
 * Client side of the championship service over Thrift. Each of the four calls writes a Call
 * message holding a small args struct, flushes the output transport, and then blocks while it
 * reads the reply from the input protocol. A reply is either a Thrift application exception or a
 * result struct: field 0 carries the response, which is returned, and field 1 carries a
 * ServiceException, which is thrown. The args and result classes wrap each call, and each reads
 * and writes itself field by field, using __isset flags to mark what was assigned. Each reply is
 * read as the next message on the input, so calls on one client must run one at a time.
 */
using System;
using System.Text;
using Thrift;
using Thrift.Protocol;

namespace com.cyrevex.dragracing.protocol.championship
{

  /// <summary>
  /// Championship service: the client calls of the game.
  /// </summary>
  public partial class ChampionshipService {
    /// <summary>
    /// There are four calls, each with its own request and response type. Client implements every
    /// one of them as a blocking round trip.
    /// </summary>
    public interface Iface {
      ChampionshipStatusResponse status(ChampionshipStatusRequest request);
      ChampionshipRaceResponse race(ChampionshipRaceRequest request);
      ChampionshipBonusResponse bonus(ChampionshipBonusRequest request);
      ChampionshipGetTicketsResponse tickets(ChampionshipGetTicketsRequest request);
    }

    public class Client : IDisposable, Iface {
      /// <summary>
      /// One protocol serves both directions, so iprot_ and oprot_ refer to the same object.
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
      /// The send methods write this as the sequence id of each Call message header.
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
      /// Only the first Dispose releases the protocols. Once this flag is true, later calls do
      /// nothing.
      /// </summary>
      private bool _IsDisposed;

      // IDisposable
      public void Dispose()
      {
        Dispose(true);
      }


      /// <summary>
      /// With disposing true, each non-null protocol is cast to IDisposable and disposed. The
      /// explicit cast throws InvalidCastException if a protocol does not implement that interface.
      /// The flag is set in both cases, so a call with disposing false also prevents any later
      /// Dispose from releasing the protocols.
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
      /// The request is written and flushed by send_status, and then recv_status waits for the
      /// reply and decodes it. An exception from either step reaches the caller unchanged.
      /// </summary>
      public ChampionshipStatusResponse status(ChampionshipStatusRequest request)
      {
        send_status(request);
        return recv_status();
      }

      public void send_status(ChampionshipStatusRequest request)
      {
        // The header carries the method name status, the Call message type and seqid_. The reading
        // side takes the name from this header, not from the request type.
        oprot_.WriteMessageBegin(new TMessage("status", TMessageType.Call, seqid_));
        status_args args = new status_args();
        args.Request = request;
        // The request is sent as field 1 inside a status_args struct, not as a bare struct.
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        // Flush pushes any buffered bytes to the transport. With a buffering transport and no
        // flush, recv_status would wait for a reply to a request that was never sent.
        oprot_.Transport.Flush();
      }

      public ChampionshipStatusResponse recv_status()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        // An Exception message carries a TApplicationException in place of a result struct. It is
        // read, the message is closed so the input stays aligned, and then it is thrown.
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        status_result result = new status_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        // Success is checked first, so if a reply held both fields, the response is returned and E
        // is ignored. If neither flag is set, MissingResult is thrown; this happens with an empty
        // result struct or with fields whose wrong type made Read skip them.
        if (result.__isset.success) {
          return result.Success;
        }
        if (result.__isset.e) {
          // E is the ServiceException decoded from field 1 and is thrown exactly as read.
          throw result.E;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "status failed: unknown result");
      }

      /// <summary>
      /// Same blocking round trip as status: a ChampionshipRaceRequest goes out and a
      /// ChampionshipRaceResponse comes back.
      /// </summary>
      public ChampionshipRaceResponse race(ChampionshipRaceRequest request)
      {
        send_race(request);
        return recv_race();
      }

      public void send_race(ChampionshipRaceRequest request)
      {
        // The message name must be race to select this call. The args wrapper is race_args, again
        // with the request as field 1.
        oprot_.WriteMessageBegin(new TMessage("race", TMessageType.Call, seqid_));
        race_args args = new race_args();
        args.Request = request;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Possible outcomes, in the order they are checked: an application exception message, the
      /// response in field 0, the ServiceException in field 1, and finally MissingResult.
      /// </summary>
      public ChampionshipRaceResponse recv_race()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        race_result result = new race_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        if (result.__isset.e) {
          throw result.E;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "race failed: unknown result");
      }

      /// <summary>
      /// Round trip for the bonus call. The two halves can also be called separately, as long as
      /// each send_bonus is followed by its recv_bonus before the next call.
      /// </summary>
      public ChampionshipBonusResponse bonus(ChampionshipBonusRequest request)
      {
        send_bonus(request);
        return recv_bonus();
      }

      public void send_bonus(ChampionshipBonusRequest request)
      {
        // The header names the bonus method. The payload is a bonus_args struct wrapping the
        // ChampionshipBonusRequest.
        oprot_.WriteMessageBegin(new TMessage("bonus", TMessageType.Call, seqid_));
        bonus_args args = new bonus_args();
        args.Request = request;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Reads exactly one message from iprot_. An application exception, a ServiceException or an
      /// empty result each ends in a throw, and only a set success flag returns.
      /// </summary>
      public ChampionshipBonusResponse recv_bonus()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        bonus_result result = new bonus_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        if (result.__isset.e) {
          throw result.E;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "bonus failed: unknown result");
      }

      /// <summary>
      /// The call name is tickets, while the request and response types are
      /// ChampionshipGetTicketsRequest and ChampionshipGetTicketsResponse. Apart from these names,
      /// the flow matches the other calls.
      /// </summary>
      public ChampionshipGetTicketsResponse tickets(ChampionshipGetTicketsRequest request)
      {
        send_tickets(request);
        return recv_tickets();
      }

      public void send_tickets(ChampionshipGetTicketsRequest request)
      {
        // The header uses tickets, the call's name, rather than the request type's name.
        oprot_.WriteMessageBegin(new TMessage("tickets", TMessageType.Call, seqid_));
        tickets_args args = new tickets_args();
        args.Request = request;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// The reply is decoded into tickets_result. The MissingResult message names tickets, so the
      /// failure text shows which call got an empty result.
      /// </summary>
      public ChampionshipGetTicketsResponse recv_tickets()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        tickets_result result = new tickets_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        if (result.__isset.e) {
          throw result.E;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "tickets failed: unknown result");
      }

    }

    [Serializable]
    public partial class status_args : TBase
    {
      /// <summary>
      /// Only field of the status wrapper: the request, id 1 on the wire.
      /// </summary>
      private ChampionshipStatusRequest _request;

      public ChampionshipStatusRequest Request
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


      /// <summary>
      /// Turned on by the Request setter. Write leaves the request out unless this flag is on and
      /// Request is non-null.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool request;
      }

      public status_args() {
      }

      public void Read (TProtocol iprot)
      {
        TField field;
        iprot.ReadStructBegin();
        // Reads until Stop. Any field other than id 1 carrying a struct is skipped, so a wrong
        // type on id 1 leaves Request and its flag as they were.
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
                // A new request object reads the nested struct. If id 1 appeared twice, the second
                // copy would replace the first.
                Request = new ChampionshipStatusRequest();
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
        TStruct struc = new TStruct("status_args");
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
        // Stop is written even when no request was set, which yields an empty but well-formed
        // struct.
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }

      public override string ToString() {
        StringBuilder __sb = new StringBuilder("status_args(");
        bool __first = true;
        // Request is printed only when it was assigned and is non-null. Otherwise the text is just
        // status_args().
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
    public partial class status_result : TBase
    {
      /// <summary>
      /// Field 0 holds the status response and field 1 the ServiceException. recv_status chooses
      /// between them by their flags.
      /// </summary>
      private ChampionshipStatusResponse _success;
      private ServiceException _e;

      public ChampionshipStatusResponse Success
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


      /// <summary>
      /// The flags, not the values, tell recv_status what came back. Read turns them on only
      /// through the setters, and only when a field of the expected type arrives.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
        public bool e;
      }

      public status_result() {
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
            // Id 0 is the success slot in every result struct of this service, and id 1 is the
            // error slot.
            case 0:
              if (field.Type == TType.Struct) {
                Success = new ChampionshipStatusResponse();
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
        TStruct struc = new TStruct("status_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // If both properties were set, both fields are written. The class itself does not keep the
        // two exclusive.
        if (Success != null && __isset.success) {
          field.Name = "success";
          field.Type = TType.Struct;
          field.ID = 0;
          oprot.WriteFieldBegin(field);
          Success.Write(oprot);
          oprot.WriteFieldEnd();
        }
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
        StringBuilder __sb = new StringBuilder("status_result(");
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
    public partial class race_args : TBase
    {
      /// <summary>
      /// The race wrapper carries only the ChampionshipRaceRequest, as field 1.
      /// </summary>
      private ChampionshipRaceRequest _request;

      public ChampionshipRaceRequest Request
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


      /// <summary>
      /// Set when Request is assigned, including assignment from Read. Write checks it together
      /// with a null test.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool request;
      }

      public race_args() {
      }

      public void Read (TProtocol iprot)
      {
        TField field;
        iprot.ReadStructBegin();
        while (true)
        {
          // Each pass reads one field header. A header of type Stop ends the struct before any
          // switch on the id.
          field = iprot.ReadFieldBegin();
          if (field.Type == TType.Stop) { 
            break;
          }
          switch (field.ID)
          {
            case 1:
              if (field.Type == TType.Struct) {
                // The nested race request decodes itself. When Read returns, the protocol sits
                // after that struct, ready for ReadFieldEnd.
                Request = new ChampionshipRaceRequest();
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
        TStruct struc = new TStruct("race_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // The request is written as a struct under id 1, which matches the id that Read expects.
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
        StringBuilder __sb = new StringBuilder("race_args(");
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
    public partial class race_result : TBase
    {
      /// <summary>
      /// Holds the race reply: a ChampionshipRaceResponse in field 0 or a ServiceException in field
      /// 1.
      /// </summary>
      private ChampionshipRaceResponse _success;
      private ServiceException _e;

      public ChampionshipRaceResponse Success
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


      /// <summary>
      /// recv_race inspects success first and e second. A result struct with neither flag set leads
      /// to MissingResult.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
        public bool e;
      }

      public race_result() {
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
                // Only a struct-typed field 0 becomes a ChampionshipRaceResponse. Any other type
                // on id 0 is skipped and leaves success unset.
                Success = new ChampionshipRaceResponse();
                Success.Read(iprot);
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 1:
              if (field.Type == TType.Struct) {
                // Field 1 is decoded into a new ServiceException, which recv_race throws if no
                // success was set.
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
        TStruct struc = new TStruct("race_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Write sends whichever fields are present, so a peer that reads this can receive both a
        // response and an error.
        if (Success != null && __isset.success) {
          field.Name = "success";
          field.Type = TType.Struct;
          field.ID = 0;
          oprot.WriteFieldBegin(field);
          Success.Write(oprot);
          oprot.WriteFieldEnd();
        }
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
        StringBuilder __sb = new StringBuilder("race_result(");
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
    public partial class bonus_args : TBase
    {
      /// <summary>
      /// The bonus wrapper's one field: a ChampionshipBonusRequest, id 1.
      /// </summary>
      private ChampionshipBonusRequest _request;

      public ChampionshipBonusRequest Request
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


      /// <summary>
      /// Off until Request is assigned. A bonus_args left unassigned writes as a struct holding
      /// only Stop.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool request;
      }

      public bonus_args() {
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
              // Id 1 must arrive as a struct to be read as a ChampionshipBonusRequest. Otherwise
              // it is skipped.
              if (field.Type == TType.Struct) {
                Request = new ChampionshipBonusRequest();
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
        TStruct struc = new TStruct("bonus_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // The request is written only when it was assigned and is non-null.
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
        StringBuilder __sb = new StringBuilder("bonus_args(");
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
    public partial class bonus_result : TBase
    {
      /// <summary>
      /// Reply for bonus: the ChampionshipBonusResponse in field 0 or a ServiceException in field
      /// 1.
      /// </summary>
      private ChampionshipBonusResponse _success;
      private ServiceException _e;

      public ChampionshipBonusResponse Success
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


      /// <summary>
      /// success and e are independent flags. Read may set either, both or neither, depending on
      /// what the stream held.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
        public bool e;
      }

      public bonus_result() {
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
                // A struct on id 0 becomes the bonus response that recv_bonus returns.
                Success = new ChampionshipBonusResponse();
                Success.Read(iprot);
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 1:
              if (field.Type == TType.Struct) {
                // A struct on id 1 becomes the ServiceException that recv_bonus throws when no
                // response was set.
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
        TStruct struc = new TStruct("bonus_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Each field is written under its own id (0 for success, 1 for e), reusing the one TField
        // between them.
        if (Success != null && __isset.success) {
          field.Name = "success";
          field.Type = TType.Struct;
          field.ID = 0;
          oprot.WriteFieldBegin(field);
          Success.Write(oprot);
          oprot.WriteFieldEnd();
        }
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
        StringBuilder __sb = new StringBuilder("bonus_result(");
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
    public partial class tickets_args : TBase
    {
      /// <summary>
      /// The tickets wrapper's one field: a ChampionshipGetTicketsRequest, id 1.
      /// </summary>
      private ChampionshipGetTicketsRequest _request;

      public ChampionshipGetTicketsRequest Request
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


      /// <summary>
      /// The request flag is what decides whether Write includes the field.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool request;
      }

      public tickets_args() {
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
              // Id 1 arriving as a struct is read into a new ChampionshipGetTicketsRequest.
              // Anything else is skipped.
              if (field.Type == TType.Struct) {
                Request = new ChampionshipGetTicketsRequest();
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
        TStruct struc = new TStruct("tickets_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Same rule as the other wrappers: the flag and a non-null Request are both needed before
        // anything is written.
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
        StringBuilder __sb = new StringBuilder("tickets_args(");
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
    public partial class tickets_result : TBase
    {
      /// <summary>
      /// Reply for tickets: a ChampionshipGetTicketsResponse in field 0 or a ServiceException in
      /// field 1.
      /// </summary>
      private ChampionshipGetTicketsResponse _success;
      private ServiceException _e;

      public ChampionshipGetTicketsResponse Success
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


      /// <summary>
      /// recv_tickets reads these flags after Read. Success wins over e, and with neither set it
      /// throws MissingResult.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
        public bool e;
      }

      public tickets_result() {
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
                // A struct on id 0 is read into a new ChampionshipGetTicketsResponse and turns on
                // the success flag through the setter.
                Success = new ChampionshipGetTicketsResponse();
                Success.Read(iprot);
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 1:
              if (field.Type == TType.Struct) {
                // A struct on id 1 is read into a ServiceException and turns on the e flag.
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
        TStruct struc = new TStruct("tickets_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // The success field is written under id 0 and the error under id 1, so field 0 and field 1
        // mean the same thing in both reading and writing.
        if (Success != null && __isset.success) {
          field.Name = "success";
          field.Type = TType.Struct;
          field.ID = 0;
          oprot.WriteFieldBegin(field);
          Success.Write(oprot);
          oprot.WriteFieldEnd();
        }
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
        StringBuilder __sb = new StringBuilder("tickets_result(");
        bool __first = true;
        // Like the other result classes, only assigned, non-null fields are printed, separated by
        // commas.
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
