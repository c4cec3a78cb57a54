/*
 * Packs the request that opens a race: a RaceContextSigned struct in field 1 and a Replay flag in
 * field 2. Setters flag each field. Write emits the context only when it is non-null and flagged,
 * and emits Replay only when flagged. Read decodes fields by ID through the setters and skips
 * wrong types and unknown IDs. OnlineLadderService wraps this struct as field 1 of raceStart_args.
 */
using System;
using System.Text;
using Thrift.Protocol;

namespace com.cyrevex.dragracing.protocol.ladder
{

  /// <summary>
  /// Tells the ladder server that the race of the signed context starts.
  /// </summary>
  [Serializable]
  public partial class RaceStartRequest : TBase
  {
    private RaceContextSigned _raceContextSigned;
    /// <summary>
    /// Bool in field 2. When never assigned it stays false and is not written at all.
    /// </summary>
    private bool _replay;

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

    public bool Replay
    {
      get
      {
        return _replay;
      }
      set
      {
        __isset.replay = true;
        this._replay = value;
      }
    }


    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool raceContextSigned;
      public bool replay;
    }

    public RaceStartRequest() {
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
          case 1:
            if (field.Type == TType.Struct) {
              // The nested context's own Read consumes its whole sub-struct, leaving the stream at
              // the next field of this request.
              RaceContextSigned = new RaceContextSigned();
              RaceContextSigned.Read(iprot);
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == TType.Bool) {
              // A non-Bool field 2 is skipped, so Replay then stays false and unflagged.
              Replay = iprot.ReadBool();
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
      TStruct struc = new TStruct("RaceStartRequest");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // A null context is omitted even if flagged, so the request then carries only the Replay
      // field, if any.
      if (RaceContextSigned != null && __isset.raceContextSigned) {
        field.Name = "raceContextSigned";
        field.Type = TType.Struct;
        field.ID = 1;
        oprot.WriteFieldBegin(field);
        RaceContextSigned.Write(oprot);
        oprot.WriteFieldEnd();
      }
      // Replay is written whenever it is flagged, so an explicit false reaches the receiver, while
      // an unset flag sends nothing.
      if (__isset.replay) {
        field.Name = "replay";
        field.Type = TType.Bool;
        field.ID = 2;
        oprot.WriteFieldBegin(field);
        oprot.WriteBool(Replay);
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("RaceStartRequest(");
      bool __first = true;
      if (RaceContextSigned != null && __isset.raceContextSigned) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("RaceContextSigned: ");
        __sb.Append(RaceContextSigned== null ? "<null>" : RaceContextSigned.ToString());
      }
      if (__isset.replay) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Replay: ");
        __sb.Append(Replay);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
