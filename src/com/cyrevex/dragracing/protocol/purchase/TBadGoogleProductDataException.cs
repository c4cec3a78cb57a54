/*
 * Defines the error that a purchaseFromGooglePlay reply carries as field 2 and that
 * recv_purchaseFromGooglePlay throws unchanged. As a Thrift struct it has no fields: Read skips
 * any incoming field until Stop, Write emits just the struct framing and Stop, and ToString always
 * gives "TBadGoogleProductDataException()".
 */
using System;
using System.Text;
using Thrift;
using Thrift.Protocol;

namespace com.cyrevex.dragracing.protocol.purchase
{

  /// <summary>
  /// The purchase data cannot be read.
  /// </summary>
  [Serializable]
  public partial class TBadGoogleProductDataException : TException, TBase
  {
    public TBadGoogleProductDataException() {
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
      TStruct struc = new TStruct("TBadGoogleProductDataException");
      oprot.WriteStructBegin(struc);
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("TBadGoogleProductDataException(");
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
