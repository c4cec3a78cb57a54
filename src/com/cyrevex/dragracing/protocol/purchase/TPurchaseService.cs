/*
 * Client side of a purchase check: purchaseFromGooglePlay sends an account id, the purchase JSON
 * and its signature over Thrift. It returns the server's bool answer or throws one of four
 * declared exceptions. Client runs send_, which wraps the three strings in
 * purchaseFromGooglePlay_args and flushes the output transport, then recv_, which reads a
 * purchaseFromGooglePlay_result and turns whichever field is set into a return value or a throw.
 * The args and result classes record in an __isset struct which fields were assigned, and their
 * Write and ToString consult it.
 */
using System;
using System.Text;
using Thrift;
using Thrift.Protocol;

namespace com.cyrevex.dragracing.protocol.purchase
{

  /// <summary>
  /// Purchase check service: verifies a store purchase for an account.
  /// </summary>
  public partial class TPurchaseService {
    /// <summary>
    /// The single call that Client implements, so callers can depend on this interface instead of
    /// the concrete Client.
    /// </summary>
    public interface Iface {
      bool purchaseFromGooglePlay(string localId, string purchaseJSON, string purchaseSign);
    }

    public class Client : IDisposable, Iface {
      /// <summary>
      /// Uses one protocol object for both directions, for a transport that reads and writes on the
      /// same connection.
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
      /// The recv_ method reads replies from this input protocol, and send_ writes calls to the
      /// output protocol.
      /// </summary>
      protected TProtocol iprot_;
      protected TProtocol oprot_;
      /// <summary>
      /// Written into each outgoing call header. recv_purchaseFromGooglePlay does not compare it
      /// with the reply's sequence id, so a reply is matched to its call only by order.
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
      /// Set by the first Dispose(bool) call, so the protocols are released at most once by this
      /// client.
      /// </summary>
      private bool _IsDisposed;

      // IDisposable
      public void Dispose()
      {
        Dispose(true);
      }


      /// <summary>
      /// Releases the protocols only on the first call and only when disposing is true. The flag is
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
      /// Blocking round trip: the reply is read straight after the request is flushed, so one
      /// Client carries one call at a time.
      /// </summary>
      public bool purchaseFromGooglePlay(string localId, string purchaseJSON, string purchaseSign)
      {
        send_purchaseFromGooglePlay(localId, purchaseJSON, purchaseSign);
        return recv_purchaseFromGooglePlay();
      }

      /// <summary>
      /// The header, args struct and end marker must be written in this order. The flush pushes
      /// buffered bytes out before any reply is awaited.
      /// </summary>
      public void send_purchaseFromGooglePlay(string localId, string purchaseJSON, string purchaseSign)
      {
        oprot_.WriteMessageBegin(new TMessage("purchaseFromGooglePlay", TMessageType.Call, seqid_));
        purchaseFromGooglePlay_args args = new purchaseFromGooglePlay_args();
        // Assigning through the properties marks each argument set. A null string is still left
        // out by args.Write, so the server sees that field as absent.
        args.LocalId = localId;
        args.PurchaseJSON = purchaseJSON;
        args.PurchaseSign = purchaseSign;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public bool recv_purchaseFromGooglePlay()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        // The server reports a failure outside the declared exceptions as an Exception message.
        // ReadMessageEnd runs before the throw so the input is left at the next message boundary.
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        purchaseFromGooglePlay_result result = new purchaseFromGooglePlay_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        // Success is checked before any exception field, and the exceptions in ID order 1 to 4.
        // Example: a reply holding only field 4 fails the first four checks and throws
        // AlreadyPurchased.
        if (result.__isset.success) {
          return result.Success;
        }
        if (result.__isset.invalidSignature) {
          throw result.InvalidSignature;
        }
        if (result.__isset.badProductData) {
          throw result.BadProductData;
        }
        if (result.__isset.unknownProduct) {
          throw result.UnknownProduct;
        }
        if (result.__isset.alreadyPurchased) {
          throw result.AlreadyPurchased;
        }
        // Reached when no recognised field arrived, for example an empty result struct or a field
        // 0 that was not a bool and was skipped.
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "purchaseFromGooglePlay failed: unknown result");
      }

    }

    [Serializable]
    public partial class purchaseFromGooglePlay_args : TBase
    {
      /// <summary>
      /// Backing fields for the three strings. Assigning them directly bypasses __isset, and Write
      /// would then omit them.
      /// </summary>
      private string _localId;
      private string _purchaseJSON;
      private string _purchaseSign;

      public string LocalId
      {
        get
        {
          return _localId;
        }
        set
        {
          __isset.localId = true;
          this._localId = value;
        }
      }

      public string PurchaseJSON
      {
        get
        {
          return _purchaseJSON;
        }
        set
        {
          __isset.purchaseJSON = true;
          this._purchaseJSON = value;
        }
      }

      public string PurchaseSign
      {
        get
        {
          return _purchaseSign;
        }
        set
        {
          __isset.purchaseSign = true;
          this._purchaseSign = value;
        }
      }


      /// <summary>
      /// One flag per argument, raised only by the property setters. A freshly constructed args
      /// object has all three false and writes an empty struct.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool localId;
        public bool purchaseJSON;
        public bool purchaseSign;
      }

      public purchaseFromGooglePlay_args() {
      }

      public void Read (TProtocol iprot)
      {
        TField field;
        iprot.ReadStructBegin();
        // Reads fields in any order until Stop. IDs 1 to 3 are taken only as strings, and anything
        // else is skipped, leaving its flag false.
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
                LocalId = iprot.ReadString();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 2:
              if (field.Type == TType.String) {
                PurchaseJSON = iprot.ReadString();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 3:
              if (field.Type == TType.String) {
                PurchaseSign = iprot.ReadString();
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
        TStruct struc = new TStruct("purchaseFromGooglePlay_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Each argument is written only when set and non-null, under the fixed IDs 1, 2 and 3 that
        // Read uses on the other side.
        if (LocalId != null && __isset.localId) {
          field.Name = "localId";
          field.Type = TType.String;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(LocalId);
          oprot.WriteFieldEnd();
        }
        if (PurchaseJSON != null && __isset.purchaseJSON) {
          field.Name = "purchaseJSON";
          field.Type = TType.String;
          field.ID = 2;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(PurchaseJSON);
          oprot.WriteFieldEnd();
        }
        if (PurchaseSign != null && __isset.purchaseSign) {
          field.Name = "purchaseSign";
          field.Type = TType.String;
          field.ID = 3;
          oprot.WriteFieldBegin(field);
          oprot.WriteString(PurchaseSign);
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }

      public override string ToString() {
        // Example: with only LocalId "a" and PurchaseSign "s" set, this yields
        // purchaseFromGooglePlay_args(LocalId: a, PurchaseSign: s). The __first flag keeps the
        // comma off the first entry.
        StringBuilder __sb = new StringBuilder("purchaseFromGooglePlay_args(");
        bool __first = true;
        if (LocalId != null && __isset.localId) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("LocalId: ");
          __sb.Append(LocalId);
        }
        if (PurchaseJSON != null && __isset.purchaseJSON) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("PurchaseJSON: ");
          __sb.Append(PurchaseJSON);
        }
        if (PurchaseSign != null && __isset.purchaseSign) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("PurchaseSign: ");
          __sb.Append(PurchaseSign);
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }

    [Serializable]
    public partial class purchaseFromGooglePlay_result : TBase
    {
      /// <summary>
      /// recv_purchaseFromGooglePlay inspects these in the order success, invalidSignature,
      /// badProductData, unknownProduct, alreadyPurchased and acts on the first one whose flag is
      /// set.
      /// </summary>
      private bool _success;
      private TInvalidSignatureException _invalidSignature;
      private TBadGoogleProductDataException _badProductData;
      private TUnknownGoogleProductException _unknownProduct;
      private TAlreadyPurchasedException _alreadyPurchased;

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

      public TInvalidSignatureException InvalidSignature
      {
        get
        {
          return _invalidSignature;
        }
        set
        {
          __isset.invalidSignature = true;
          this._invalidSignature = value;
        }
      }

      public TBadGoogleProductDataException BadProductData
      {
        get
        {
          return _badProductData;
        }
        set
        {
          __isset.badProductData = true;
          this._badProductData = value;
        }
      }

      public TUnknownGoogleProductException UnknownProduct
      {
        get
        {
          return _unknownProduct;
        }
        set
        {
          __isset.unknownProduct = true;
          this._unknownProduct = value;
        }
      }

      public TAlreadyPurchasedException AlreadyPurchased
      {
        get
        {
          return _alreadyPurchased;
        }
        set
        {
          __isset.alreadyPurchased = true;
          this._alreadyPurchased = value;
        }
      }


      /// <summary>
      /// success is a bool, so its flag is the only sign that it was received. A received false
      /// still raises the flag and is returned as false.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset {
        public bool success;
        public bool invalidSignature;
        public bool badProductData;
        public bool unknownProduct;
        public bool alreadyPurchased;
      }

      public purchaseFromGooglePlay_result() {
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
            // Field 0 carries the bool answer. Fields 1 to 4 are nested exception structs, each
            // created new and filled by its own Read.
            case 0:
              if (field.Type == TType.Bool) {
                Success = iprot.ReadBool();
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 1:
              if (field.Type == TType.Struct) {
                InvalidSignature = new TInvalidSignatureException();
                InvalidSignature.Read(iprot);
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 2:
              if (field.Type == TType.Struct) {
                BadProductData = new TBadGoogleProductDataException();
                BadProductData.Read(iprot);
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 3:
              if (field.Type == TType.Struct) {
                UnknownProduct = new TUnknownGoogleProductException();
                UnknownProduct.Read(iprot);
              } else { 
                TProtocolUtil.Skip(iprot, field.Type);
              }
              break;
            case 4:
              if (field.Type == TType.Struct) {
                AlreadyPurchased = new TAlreadyPurchasedException();
                AlreadyPurchased.Read(iprot);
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
        TStruct struc = new TStruct("purchaseFromGooglePlay_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // A bool has no null, so success is written whenever its flag is set, false included.
        if (__isset.success) {
          field.Name = "success";
          field.Type = TType.Bool;
          field.ID = 0;
          oprot.WriteFieldBegin(field);
          oprot.WriteBool(Success);
          oprot.WriteFieldEnd();
        }
        // Exception fields are written only when set and non-null, so a result can carry more than
        // one if more than one was assigned.
        if (InvalidSignature != null && __isset.invalidSignature) {
          field.Name = "invalidSignature";
          field.Type = TType.Struct;
          field.ID = 1;
          oprot.WriteFieldBegin(field);
          InvalidSignature.Write(oprot);
          oprot.WriteFieldEnd();
        }
        if (BadProductData != null && __isset.badProductData) {
          field.Name = "badProductData";
          field.Type = TType.Struct;
          field.ID = 2;
          oprot.WriteFieldBegin(field);
          BadProductData.Write(oprot);
          oprot.WriteFieldEnd();
        }
        if (UnknownProduct != null && __isset.unknownProduct) {
          field.Name = "unknownProduct";
          field.Type = TType.Struct;
          field.ID = 3;
          oprot.WriteFieldBegin(field);
          UnknownProduct.Write(oprot);
          oprot.WriteFieldEnd();
        }
        if (AlreadyPurchased != null && __isset.alreadyPurchased) {
          field.Name = "alreadyPurchased";
          field.Type = TType.Struct;
          field.ID = 4;
          oprot.WriteFieldBegin(field);
          AlreadyPurchased.Write(oprot);
          oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }

      public override string ToString() {
        StringBuilder __sb = new StringBuilder("purchaseFromGooglePlay_result(");
        bool __first = true;
        // Example: a result with only Success set to true prints
        // purchaseFromGooglePlay_result(Success: True), because StringBuilder.Append(bool) uses
        // the bool's own text.
        if (__isset.success) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("Success: ");
          __sb.Append(Success);
        }
        if (InvalidSignature != null && __isset.invalidSignature) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("InvalidSignature: ");
          __sb.Append(InvalidSignature== null ? "<null>" : InvalidSignature.ToString());
        }
        if (BadProductData != null && __isset.badProductData) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("BadProductData: ");
          __sb.Append(BadProductData== null ? "<null>" : BadProductData.ToString());
        }
        if (UnknownProduct != null && __isset.unknownProduct) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("UnknownProduct: ");
          __sb.Append(UnknownProduct== null ? "<null>" : UnknownProduct.ToString());
        }
        if (AlreadyPurchased != null && __isset.alreadyPurchased) {
          if(!__first) { __sb.Append(", "); }
          __first = false;
          __sb.Append("AlreadyPurchased: ");
          __sb.Append(AlreadyPurchased== null ? "<null>" : AlreadyPurchased.ToString());
        }
        __sb.Append(")");
        return __sb.ToString();
      }

    }

  }

}
