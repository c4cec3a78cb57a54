/*
 * Carries an id string and a raw byte payload through a Thrift protocol. Read sets the properties
 * by field ID, and Write emits only the fields that are both flagged in __isset and non-null. The
 * setters flag their fields and the constructor flags none, so a new AdInfo writes an empty
 * struct.
 */
using System;
using Thrift;
using System.Text;
using Thrift.Protocol;
using Thrift.Transport;
namespace NetworkModel {
  [Serializable]
  public class AdInfo : TAbstractBase
    , TBase
  {
    private string _id;
    /// <summary>
    /// Opaque bytes, sent as Thrift binary under field 2.
    /// </summary>
    private byte[] _purchases;

    public string Id {
      get {
        return _id;
      }
      set {
        __isset.id = true;
        this._id = value;
      }
    }

    public byte[] Purchases {
      get {
        return _purchases;
      }
      set {
        __isset.purchases = true;
        this._purchases = value;
      }
    }


    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool id;
      public bool purchases;
    }

    public AdInfo() {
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
            // An unexpected wire type, or an unknown ID in the default case, is skipped so later
            // fields still read correctly.
            if (field.Type == TType.String) {
              Id = iprot.ReadString();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            // Binary data travels with the String wire type, so the check here is String even
            // though ReadBinary returns bytes.
            if (field.Type == TType.String) {
              Purchases = iprot.ReadBinary();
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
      TStruct struc = new TStruct("AdInfo");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      if (Id != null && __isset.id) {
        field.Name = "id";
        field.Type = TType.String;
        field.ID = 1;
        oprot.WriteFieldBegin(field);
        oprot.WriteString(Id);
        oprot.WriteFieldEnd();
      }
      if (Purchases != null && __isset.purchases) {
        field.Name = "purchases";
        field.Type = TType.String;
        field.ID = 2;
        oprot.WriteFieldBegin(field);
        oprot.WriteBinary(Purchases);
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("AdInfo(");
      bool __first = true;
      if (Id != null && __isset.id) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Id: ");
        __sb.Append(Id);
      }
      if (Purchases != null && __isset.purchases) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Purchases: ");
        // Appending a byte array prints its type name, not its contents.
        __sb.Append(Purchases);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
