/*
 * Carries a required SaveServiceResult enum value and an optional MD5 string, serialized with a
 * Thrift TProtocol. The enum travels as a 32-bit integer, cast in both directions. MD5's setter
 * raises the public __isset flag. Write and ToString include field 2 only when that flag is set
 * and the string is non-null, and Read requires only Result.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using System.Xml.XPath;

namespace com.selsario.services {
  [Serializable]
  public class GetMD5Response : Thrift.Protocol.TAbstractBase, Thrift.Protocol.TBase
  {
    /// <summary>
    /// Backing store for MD5, so assignments made through the property can raise __isset.MD5.
    /// </summary>
    private string _MD5;

    [Serializable]
    public struct Isset {
      public bool MD5;
    }
    /// <summary>
    /// Public and mutable: clearing MD5 here drops the string from Write and ToString while the
    /// value itself is kept.
    /// </summary>
    public Isset __isset;

    public GetMD5Response() {
    }

    /// <summary>
    /// Sets only Result; MD5 stays null and unflagged, so Write emits just field 1.
    /// </summary>
    public GetMD5Response(com.selsario.services.SaveServiceResult Result) : this() {
      this.Result = Result;
    }

    /// <summary>
    /// <seealso cref="SaveServiceResult"/>
    /// </summary>
    public SaveServiceResult Result { get; set; }

    public string MD5
    {
      get {
        return _MD5;
      }
      // Any assignment, even null, marks MD5 as set; the null test in Write still keeps a null out
      // of the stream.
      set {
        __isset.MD5 = true;
        this._MD5 = value;
      }
    }

    public void Read (Thrift.Protocol.TProtocol iprot)
    {
      bool isset_Result = false;
      iprot.ReadStructBegin();
      while (true)
      {
        Thrift.Protocol.TField field = iprot.ReadFieldBegin();
        if (field.Type == Thrift.Protocol.TType.Stop) { 
          break;
        }
        switch (field.ID)
        {
          case 1:
            if (field.Type == Thrift.Protocol.TType.I32) {
              // The integer is cast straight to the enum, and C# accepts values with no named
              // member, so such a value is kept as it is.
              Result = (SaveServiceResult)iprot.ReadI32();
              isset_Result = true;
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == Thrift.Protocol.TType.String) {
              // No local flag is needed because the setter records presence; a missing MD5 is not
              // an error.
              MD5 = iprot.ReadString();
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          default: 
            Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
      if (!isset_Result)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
    }

    public void Write(Thrift.Protocol.TProtocol oprot) {
      Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("GetMD5Response");
      oprot.WriteStructBegin(struc);
      Thrift.Protocol.TField field = new Thrift.Protocol.TField();
      field.Name = "Result";
      field.Type = Thrift.Protocol.TType.I32;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      // Result is always written as its integer value; Read casts it back.
      oprot.WriteI32((int)Result);
      oprot.WriteFieldEnd();
      if (MD5 != null && __isset.MD5) {
        field.Name = "MD5";
        field.Type = Thrift.Protocol.TType.String;
        field.ID = 2;
        oprot.WriteFieldBegin(field);
        oprot.WriteString(MD5);
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("GetMD5Response(");
      __sb.Append(", Result: ");
      __sb.Append(Result);
      if (MD5 != null && __isset.MD5) {
        __sb.Append(", MD5: ");
        __sb.Append(MD5);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
