/*
 * Thrift struct with no fields of its own. Write emits an empty struct and the stop marker. Read
 * skips every field it meets until that marker, so any data a peer puts in it is consumed and
 * dropped.
 */
using System;
using System.Text;
using Thrift.Protocol;

namespace com.cyrevex.dragracing.protocol.common
{

  /// <summary>
  /// Identifies a player to the ladder and championship servers.
  /// </summary>
  [Serializable]
  public partial class PlayerId : TBase
  {
    public PlayerId() {
    }

    /// <summary>
    /// Skipping still consumes each field's bytes, which keeps the stream aligned for the enclosing
    /// struct's next field.
    /// </summary>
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
      TStruct struc = new TStruct("PlayerId");
      oprot.WriteStructBegin(struc);
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PlayerId(");
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
