/*
 * Wraps one optional list of RaceDetails records as Thrift field 1. Assigning the list marks it
 * set. Write sends it only when it is flagged and non-null, as a struct list whose header count is
 * followed by each element's own Write, then the stop marker. Read rebuilds the list from a
 * list-typed field 1, reading each RaceDetails through its own Read, and skips everything else.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Thrift.Protocol;

namespace com.cyrevex.dragracing.protocol.ladder
{

  /// <summary>
  /// Batch of opponent race records for the ladder server.
  /// </summary>
  [Serializable]
  public partial class BatchImport : TBase
  {
    /// <summary>
    /// Null until assigned or read. An empty list still counts as set and is written with a count
    /// of 0.
    /// </summary>
    private List<RaceDetails> _opponentRaceDetails;

    public List<RaceDetails> OpponentRaceDetails
    {
      get
      {
        return _opponentRaceDetails;
      }
      set
      {
        __isset.opponentRaceDetails = true;
        this._opponentRaceDetails = value;
      }
    }


    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool opponentRaceDetails;
    }

    public BatchImport() {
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
            if (field.Type == TType.List) {
              {
                // Each field 1 creates a new list, so a repeated field 1 keeps only the last one.
                OpponentRaceDetails = new List<RaceDetails>();
                TList _list0 = iprot.ReadListBegin();
                // For a header count of 3, three RaceDetails structs are read in order and
                // appended.
                for( int _i1 = 0; _i1 < _list0.Count; ++_i1)
                {
                  RaceDetails _elem2;
                  _elem2 = new RaceDetails();
                  _elem2.Read(iprot);
                  OpponentRaceDetails.Add(_elem2);
                }
                iprot.ReadListEnd();
              }
            } else { 
              // A field 1 of any type other than list is skipped, leaving OpponentRaceDetails and
              // its flag unchanged.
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
      TStruct struc = new TStruct("BatchImport");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      if (OpponentRaceDetails != null && __isset.opponentRaceDetails) {
        field.Name = "opponentRaceDetails";
        field.Type = TType.List;
        field.ID = 1;
        oprot.WriteFieldBegin(field);
        {
          // The count is written before the elements, so the list must not change during Write;
          // foreach throws if it is modified.
          oprot.WriteListBegin(new TList(TType.Struct, OpponentRaceDetails.Count));
          foreach (RaceDetails _iter3 in OpponentRaceDetails)
          {
            _iter3.Write(oprot);
          }
          oprot.WriteListEnd();
        }
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("BatchImport(");
      bool __first = true;
      if (OpponentRaceDetails != null && __isset.opponentRaceDetails) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("OpponentRaceDetails: ");
        // Prints the list's own ToString, which for List<T> is its type name rather than the
        // records.
        __sb.Append(OpponentRaceDetails);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
