/*
 * Defines the ladder service error as an exception that is also a Thrift struct with no fields of
 * its own. Read consumes and skips whatever fields arrive until the Stop marker, Write emits only
 * the struct framing and Stop, and ToString always yields "ServiceException()".
 */
using System;
using System.Text;
using Thrift;
using Thrift.Protocol;

namespace com.cyrevex.dragracing.protocol.ladder
{

  /// <summary>
  /// Error raised by the ladder service.
  /// </summary>
  [Serializable]
  public partial class ServiceException : TException, TBase
  {
    public ServiceException() {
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
        // With no known field IDs, every incoming field takes the default branch and is skipped.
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
      TStruct struc = new TStruct("ServiceException");
      oprot.WriteStructBegin(struc);
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("ServiceException(");
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
