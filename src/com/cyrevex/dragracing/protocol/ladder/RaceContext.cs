/*
 * Carries a race's state as six optional fields (a PlayerId struct, three 64-bit values, a list of
 * Opponent structs and a 32-bit count) and converts it to and from a Thrift protocol. Each
 * property setter records presence in the shared __isset flags. Write consults those flags to
 * decide which fields go on the wire, and Read sets them again through the same setters. ToString
 * applies the same tests as Write, so it prints exactly the fields Write would emit. Nested
 * PlayerId and Opponent values are read and written by their own Read and Write, called
 * mid-stream.
 */
namespace com.cyrevex.dragracing.protocol.ladder
{
	[System.Serializable]
	public class RaceContext : Thrift.Protocol.TAbstractBase, Thrift.Protocol.TBase
	{
	  private com.cyrevex.dragracing.protocol.common.PlayerId _playerId;
	  private long _time;
	  private long _timeCreated;
	  private long _timeRaceStarted;
	  private System.Collections.Generic.List<Opponent> _opponents;
	  private int _replayCount;

	  /// <summary>
	  /// Presence flags, one per field. The setters only ever set them to true, so once a property
	  /// has been assigned, even with 0 or null, its flag stays on unless code changes __isset
	  /// directly.
	  /// </summary>
	  public Isset __isset;
	  [System.Serializable]
	  public struct Isset {
	    public bool playerId;
	    public bool time;
	    public bool timeCreated;
	    public bool timeRaceStarted;
	    public bool opponents;
	    public bool replayCount;
	  }

	  public RaceContext() {
	  }

	  public com.cyrevex.dragracing.protocol.common.PlayerId PlayerId
	  {
	    get 
	 {
	      return _playerId;
	    }
	    set 
	 {
	      __isset.playerId = true;
	      this._playerId = value;
	    }
	  }

	  public long Time
	  {
	    get 
	 {
	      return _time;
	    }
	    set 
	 {
	      __isset.time = true;
	      this._time = value;
	    }
	  }

	  public long TimeCreated
	  {
	    get 
	 {
	      return _timeCreated;
	    }
	    set 
	 {
	      __isset.timeCreated = true;
	      this._timeCreated = value;
	    }
	  }

	  public long TimeRaceStarted
	  {
	    get 
	 {
	      return _timeRaceStarted;
	    }
	    set 
	 {
	      __isset.timeRaceStarted = true;
	      this._timeRaceStarted = value;
	    }
	  }

	  public System.Collections.Generic.List<Opponent> Opponents
	  {
	    get 
	 {
	      return _opponents;
	    }
	    set 
	 {
	      __isset.opponents = true;
	      this._opponents = value;
	    }
	  }

	  public int ReplayCount
	  {
	    get 
	 {
	      return _replayCount;
	    }
	    set 
	 {
	      __isset.replayCount = true;
	      this._replayCount = value;
	    }
	  }

	  public void Read (Thrift.Protocol.TProtocol iprot)
	  {
	    iprot.ReadStructBegin();
	    // Reads field headers until the Stop marker, so fields may arrive in any order. A field
	    // absent from the stream keeps its current value and flag, so reading into a reused object
	    // can leave older values in place.
	    while (true)
	    {
	      Thrift.Protocol.TField field = iprot.ReadFieldBegin();
	      if (field.Type == Thrift.Protocol.TType.Stop) { 
	        break;
	      }
	      switch (field.ID)
	      {
	        case 1:
	          // A known ID with an unexpected wire type is skipped rather than read, so the
	          // property and its flag stay untouched.
	          if (field.Type == Thrift.Protocol.TType.Struct) {
	            PlayerId = new com.cyrevex.dragracing.protocol.common.PlayerId();
	            PlayerId.Read(iprot);
	          } else { 
	            Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
	          }
	          break;
	        case 2:
	          if (field.Type == Thrift.Protocol.TType.I64) {
	            Time = iprot.ReadI64();
	          } else { 
	            Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
	          }
	          break;
	        case 3:
	          if (field.Type == Thrift.Protocol.TType.I64) {
	            TimeCreated = iprot.ReadI64();
	          } else { 
	            Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
	          }
	          break;
	        case 4:
	          if (field.Type == Thrift.Protocol.TType.I64) {
	            TimeRaceStarted = iprot.ReadI64();
	          } else { 
	            Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
	          }
	          break;
	        case 5:
	          if (field.Type == Thrift.Protocol.TType.List) {
	            {
	              // A fresh list replaces any earlier one, and the element count from the list
	              // header drives the loop. A header count of 0 leaves an empty, non-null list
	              // with its flag set.
	              Opponents = new System.Collections.Generic.List<Opponent>();
	              Thrift.Protocol.TList _list0 = iprot.ReadListBegin();
	              for( int _i1 = 0; _i1 < _list0.Count; ++_i1)
	              {
	                Opponent _elem2 = new Opponent();
	                _elem2.Read(iprot);
	                Opponents.Add(_elem2);
	              }
	              iprot.ReadListEnd();
	            }
	          } else { 
	            Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
	          }
	          break;
	        case 6:
	          if (field.Type == Thrift.Protocol.TType.I32) {
	            ReplayCount = iprot.ReadI32();
	          } else { 
	            Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
	          }
	          break;
	        // Unknown field IDs are skipped whole, so data carrying extra fields still reads.
	        default: 
	          Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
	          break;
	      }
	      iprot.ReadFieldEnd();
	    }
	    iprot.ReadStructEnd();
	  }

	  public void Write(Thrift.Protocol.TProtocol oprot) {
	    Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("RaceContext");
	    oprot.WriteStructBegin(struc);
	    // One TField object is reused for every field; name, type and ID are overwritten before
	    // each WriteFieldBegin.
	    Thrift.Protocol.TField field = new Thrift.Protocol.TField();
	    // Reference fields need both a non-null value and the flag. A property set to null has its
	    // flag on but is still left out.
	    if (PlayerId != null && __isset.playerId) {
	      field.Name = "playerId";
	      field.Type = Thrift.Protocol.TType.Struct;
	      field.ID = 1;
	      oprot.WriteFieldBegin(field);
	      PlayerId.Write(oprot);
	      oprot.WriteFieldEnd();
	    }
	    if (__isset.time) {
	      field.Name = "time";
	      field.Type = Thrift.Protocol.TType.I64;
	      field.ID = 2;
	      oprot.WriteFieldBegin(field);
	      oprot.WriteI64(Time);
	      oprot.WriteFieldEnd();
	    }
	    if (__isset.timeCreated) {
	      field.Name = "timeCreated";
	      field.Type = Thrift.Protocol.TType.I64;
	      field.ID = 3;
	      oprot.WriteFieldBegin(field);
	      oprot.WriteI64(TimeCreated);
	      oprot.WriteFieldEnd();
	    }
	    if (__isset.timeRaceStarted) {
	      field.Name = "timeRaceStarted";
	      field.Type = Thrift.Protocol.TType.I64;
	      field.ID = 4;
	      oprot.WriteFieldBegin(field);
	      oprot.WriteI64(TimeRaceStarted);
	      oprot.WriteFieldEnd();
	    }
	    if (Opponents != null && __isset.opponents) {
	      field.Name = "opponents";
	      field.Type = Thrift.Protocol.TType.List;
	      field.ID = 5;
	      oprot.WriteFieldBegin(field);
	      {
	        // The list header declares Struct elements and the current Count, which Read uses to
	        // know how many Opponent values follow.
	        oprot.WriteListBegin(new Thrift.Protocol.TList(Thrift.Protocol.TType.Struct, Opponents.Count));
	        foreach (Opponent _iter3 in Opponents)
	        {
	          _iter3.Write(oprot);
	        }
	        oprot.WriteListEnd();
	      }
	      oprot.WriteFieldEnd();
	    }
	    // Value fields need only the flag. Setting ReplayCount to 0 writes an I32 0 as field 6.
	    // Never setting it writes nothing, and a reader then sees 0 with the flag off.
	    if (__isset.replayCount) {
	      field.Name = "replayCount";
	      field.Type = Thrift.Protocol.TType.I32;
	      field.ID = 6;
	      oprot.WriteFieldBegin(field);
	      oprot.WriteI32(ReplayCount);
	      oprot.WriteFieldEnd();
	    }
	    // The Stop marker ends the struct, and Read's loop depends on it to terminate.
	    oprot.WriteFieldStop();
	    oprot.WriteStructEnd();
	  }

	  public override string ToString() {
	    System.Text.StringBuilder __sb = new System.Text.StringBuilder("RaceContext(");
	    // __first keeps the separator off the first printed field. For example, with only Time = 5
	    // and ReplayCount = 2 set, the result is "RaceContext(Time: 5, ReplayCount: 2)".
	    bool __first = true;
	    if (PlayerId != null && __isset.playerId) {
	      if(!__first) { __sb.Append(", "); }
	      __first = false;
	      __sb.Append("PlayerId: ");
	      __sb.Append(PlayerId== null ? "<null>" : PlayerId.ToString());
	    }
	    if (__isset.time) {
	      if(!__first) { __sb.Append(", "); }
	      __first = false;
	      __sb.Append("Time: ");
	      __sb.Append(Time);
	    }
	    if (__isset.timeCreated) {
	      if(!__first) { __sb.Append(", "); }
	      __first = false;
	      __sb.Append("TimeCreated: ");
	      __sb.Append(TimeCreated);
	    }
	    if (__isset.timeRaceStarted) {
	      if(!__first) { __sb.Append(", "); }
	      __first = false;
	      __sb.Append("TimeRaceStarted: ");
	      __sb.Append(TimeRaceStarted);
	    }
	    if (Opponents != null && __isset.opponents) {
	      if(!__first) { __sb.Append(", "); }
	      __first = false;
	      __sb.Append("Opponents: ");
	      // Appending the List<Opponent> uses StringBuilder's object overload, which adds the
	      // list's type name rather than each opponent.
	      __sb.Append(Opponents);
	    }
	    if (__isset.replayCount) {
	      if(!__first) { __sb.Append(", "); }
	      __first = false;
	      __sb.Append("ReplayCount: ");
	      __sb.Append(ReplayCount);
	    }
	    __sb.Append(")");
	    return __sb.ToString();
	  }

	}
}
