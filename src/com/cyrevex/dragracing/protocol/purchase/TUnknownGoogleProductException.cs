/*
 * Defines the error that a purchaseFromGooglePlay reply carries as field 3 and that
 * recv_purchaseFromGooglePlay throws unchanged. It is an exception and a Thrift struct without
 * fields: Read skips anything before Stop, Write emits only the framing and Stop, and ToString
 * always gives "TUnknownGoogleProductException()".
 */
using System;
using System.Text;
using Thrift;
using Thrift.Protocol;

namespace com.cyrevex.dragracing.protocol.purchase
{

  /// <summary>
  /// The purchased product is not known to the server.
  /// </summary>
  [Serializable]
  public partial class TUnknownGoogleProductException : TException, TBase
  {
    public TUnknownGoogleProductException() {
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
      TStruct struc = new TStruct("TUnknownGoogleProductException");
      oprot.WriteStructBegin(struc);
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("TUnknownGoogleProductException(");
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
