/*
 * Holds the reply to a ladder race start, which is one optional struct field with ID 1 of type
 * RaceContextSigned, and moves it to and from a Thrift protocol. Read fills the field through the
 * property setter, so a decoded field is marked in __isset. Write emits it only when it is both
 * marked set and non-null, and ToString follows the same rule.
 */
using System;
using System.Text;
using Thrift.Protocol;

namespace com.cyrevex.dragracing.protocol.ladder
{

  /// <summary>
  /// Signed context of the started ladder race.
  /// </summary>
  [Serializable]
  public partial class RaceStartResponse : TBase
  {
    /// <summary>
    /// Backing store. Only the property setter raises __isset.raceContextSigned, so assigning this
    /// field directly would leave Write and ToString ignoring it.
    /// </summary>
    private RaceContextSigned _raceContextSigned;

    public RaceContextSigned RaceContextSigned
    {
      get
      {
        return _raceContextSigned;
      }
      set
      {
        __isset.raceContextSigned = true;
        this._raceContextSigned = value;
      }
    }


    /// <summary>
    /// Presence flags. A field counts as present only when its flag is true, and Write and ToString
    /// check the flag along with null.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool raceContextSigned;
    }

    public RaceStartResponse() {
    }

    public void Read (TProtocol iprot)
    {
      TField field;
      iprot.ReadStructBegin();
      // Loops over incoming fields until the Stop marker, so field order on the wire does not
      // matter and unknown IDs are skipped.
      while (true)
      {
        field = iprot.ReadFieldBegin();
        if (field.Type == TType.Stop) { 
          break;
        }
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.Struct) {
              RaceContextSigned = new RaceContextSigned();
              RaceContextSigned.Read(iprot);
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
      TStruct struc = new TStruct("RaceStartResponse");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // Assigning null through the property marks it set but still writes no field, so the encoded
      // struct then holds only the Stop marker.
      if (RaceContextSigned != null && __isset.raceContextSigned) {
        field.Name = "raceContextSigned";
        field.Type = TType.Struct;
        field.ID = 1;
        oprot.WriteFieldBegin(field);
        RaceContextSigned.Write(oprot);
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("RaceStartResponse(");
      bool __first = true;
      if (RaceContextSigned != null && __isset.raceContextSigned) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("RaceContextSigned: ");
        __sb.Append(RaceContextSigned== null ? "<null>" : RaceContextSigned.ToString());
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
