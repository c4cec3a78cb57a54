/*
 * Defines the error that a purchaseFromGooglePlay reply carries as field 1, the first exception
 * recv_purchaseFromGooglePlay checks for after success. It is an exception and a fieldless Thrift
 * struct: Read skips incoming fields until Stop, Write emits an empty struct, and ToString always
 * gives "TInvalidSignatureException()".
 */
using System;
using System.Text;
using Thrift;
using Thrift.Protocol;

namespace com.cyrevex.dragracing.protocol.purchase
{

  /// <summary>
  /// The purchase signature does not match the purchase data.
  /// </summary>
  [Serializable]
  public partial class TInvalidSignatureException : TException, TBase
  {
    public TInvalidSignatureException() {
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
          default: 
            TProtocolUtil.Skip(iprot, field.Type);
            break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("TInvalidSignatureException");
      oprot.WriteStructBegin(struc);
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("TInvalidSignatureException(");
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
