/*
 * A pair of byte arrays, Key and Iv, carried as Thrift binary fields 1 and 2. Both are required:
 * Write always emits them, and Read throws INVALID_DATA when either is absent at the end of the
 * struct.
 */
using System;
using System.Text;
using Thrift.Protocol;

namespace com.selsario.services
{

  /// <summary>
  /// Session key for the answer of the support service: the encrypted key and its IV.
  /// </summary>
  [Serializable]
  public partial class SessionId : TBase
  {
    /// <summary>
    /// No isset flags here because both properties are required.
    /// </summary>
    public byte[] Key { get; set; }

    public byte[] Iv { get; set; }

    public SessionId() {
    }

    public SessionId(byte[] key, byte[] iv) : this() {
      this.Key = key;
      this.Iv = iv;
    }

    public void Read (TProtocol iprot)
    {
      // Local flags stand in for isset. A field with the right id but a non-string type is
      // skipped, so it counts as missing and leads to the throw below.
      bool isset_key = false;
      bool isset_iv = false;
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
            if (field.Type == TType.String) {
              Key = iprot.ReadBinary();
              isset_key = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == TType.String) {
              Iv = iprot.ReadBinary();
              isset_iv = true;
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
      // Checked after ReadStructEnd, so the struct is fully consumed from the stream before it is
      // rejected.
      if (!isset_key)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_iv)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("SessionId");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      field.Name = "key";
      field.Type = TType.String;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      // Written with no null or flag test, unlike optional fields.
      oprot.WriteBinary(Key);
      oprot.WriteFieldEnd();
      field.Name = "iv";
      field.Type = TType.String;
      field.ID = 2;
      oprot.WriteFieldBegin(field);
      oprot.WriteBinary(Iv);
      oprot.WriteFieldEnd();
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("SessionId(");
      bool __first = true;
      if(!__first) { __sb.Append(", "); }
      __first = false;
      __sb.Append("Key: ");
      // Append(object) on a byte array prints its type name, so the text reads "SessionId(Key:
      // System.Byte[], Iv: System.Byte[])" whatever the bytes are.
      __sb.Append(Key);
      if(!__first) { __sb.Append(", "); }
      __first = false;
      __sb.Append("Iv: ");
      __sb.Append(Iv);
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
