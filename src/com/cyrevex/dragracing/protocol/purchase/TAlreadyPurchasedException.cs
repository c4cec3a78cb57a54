/*
 * Defines the error that a purchaseFromGooglePlay reply carries as field 4 and that
 * recv_purchaseFromGooglePlay throws as is. It is both an exception and a Thrift struct with no
 * fields: Read skips everything up to the Stop marker, Write emits an empty struct, and ToString
 * always gives "TAlreadyPurchasedException()".
 */
using System;
using System.Text;
using Thrift;
using Thrift.Protocol;

namespace com.cyrevex.dragracing.protocol.purchase
{

  /// <summary>
  /// The purchase was already checked and counted.
  /// </summary>
  [Serializable]
  public partial class TAlreadyPurchasedException : TException, TBase
  {
    public TAlreadyPurchasedException() {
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
      TStruct struc = new TStruct("TAlreadyPurchasedException");
      oprot.WriteStructBegin(struc);
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("TAlreadyPurchasedException(");
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
