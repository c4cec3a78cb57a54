using System;
using System.Text;
using Thrift.Protocol;

namespace com.selsario.services
{

  /// <summary>
  /// Answer of the support service: the request id, and an encrypted solution when there is one.
  /// </summary>
  [Serializable]
  public partial class SupportRequestAnswer : TBase
  {
    private string _uid;
    private byte[] _solution;

    public string Uid
    {
      get
      {
        return _uid;
      }
      set
      {
        __isset.uid = true;
        this._uid = value;
      }
    }

    /// <summary>
    /// The solution is optional. A null or never-assigned solution is left out on Write, and
    /// readers then see an answer without a solution.
    /// </summary>
    public byte[] Solution
    {
      get
      {
        return _solution;
      }
      set
      {
        __isset.solution = true;
        this._solution = value;
      }
    }


    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool uid;
      public bool solution;
    }

    public SupportRequestAnswer() {
    }

    /// <summary>
    /// Uid and Solution are both optional, so Read never throws for missing fields. Values that are
    /// found overwrite earlier ones, and absent ones keep what the instance already held.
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
          case 1:
            if (field.Type == TType.String) {
              Uid = iprot.ReadString();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == TType.String) {
              // This field is read as raw bytes, while Uid is read as a string.
              Solution = iprot.ReadBinary();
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
      TStruct struc = new TStruct("SupportRequestAnswer");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      if (Uid != null && __isset.uid) {
        field.Name = "uid";
        field.Type = TType.String;
        field.ID = 1;
        oprot.WriteFieldBegin(field);
        oprot.WriteString(Uid);
        oprot.WriteFieldEnd();
      }
      if (Solution != null && __isset.solution) {
        field.Name = "solution";
        field.Type = TType.String;
        field.ID = 2;
        oprot.WriteFieldBegin(field);
        oprot.WriteBinary(Solution);
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("SupportRequestAnswer(");
      bool __first = true;
      if (Uid != null && __isset.uid) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Uid: ");
        __sb.Append(Uid);
      }
      if (Solution != null && __isset.solution) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Solution: ");
        // Appending a byte array prints its type name, not its contents.
        __sb.Append(Solution);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
