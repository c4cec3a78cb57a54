/*
 * Holds up to three lists of Decal values and converts them to and from a Thrift protocol stream.
 * Each list has a flag in __isset that its setter raises. Read fills the lists through those
 * setters, so a list that arrives on the wire is also marked present. Write and ToString emit a
 * list only when it is both flagged and non-null, so a fresh instance writes just the field stop
 * marker. Decal elements are read and written in list order by Decal's own Read and Write.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Thrift.Protocol;

namespace NetworkModel
{

  /// <summary>
  /// Custom decals of a car, one list per view.
  /// </summary>
  [Serializable]
  public partial class DecalLayers : TBase
  {
    /// <summary>
    /// Backing fields stay null until assigned; the properties below also raise the matching
    /// __isset flag.
    /// </summary>
    private List<Decal> _leftLayer;
    private List<Decal> _topLayer;
    private List<Decal> _rightLayer;

    public List<Decal> LeftLayer
    {
      get
      {
        return _leftLayer;
      }
      set
      {
        // The flag is raised even when value is null; Write and ToString still skip a null list
        // because they test both conditions.
        __isset.leftLayer = true;
        this._leftLayer = value;
      }
    }

    public List<Decal> TopLayer
    {
      get
      {
        return _topLayer;
      }
      set
      {
        __isset.topLayer = true;
        this._topLayer = value;
      }
    }

    public List<Decal> RightLayer
    {
      get
      {
        return _rightLayer;
      }
      set
      {
        __isset.rightLayer = true;
        this._rightLayer = value;
      }
    }


    /// <summary>
    /// Presence flags for the three optional lists; because they are public, outside code can read
    /// or clear them and so change what Write emits.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool leftLayer;
      public bool topLayer;
      public bool rightLayer;
    }

    public DecalLayers() {
    }

    /// <summary>
    /// Reads fields until the Stop marker and dispatches on field ID. No field is required, so a
    /// struct with no fields yields an instance with every list null and unflagged.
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
            // A field 1 of any type other than List is skipped rather than treated as an error,
            // and LeftLayer is left as it was.
            if (field.Type == TType.List) {
              {
                // A fresh list replaces any earlier one, so if field 1 appears twice only the last
                // occurrence is kept.
                LeftLayer = new List<Decal>();
                TList _list0 = iprot.ReadListBegin();
                // The element count comes from the list header; for example, a header count of 4
                // makes four Decal reads in sequence.
                for( int _i1 = 0; _i1 < _list0.Count; ++_i1)
                {
                  Decal _elem2;
                  _elem2 = new Decal();
                  _elem2.Read(iprot);
                  LeftLayer.Add(_elem2);
                }
                iprot.ReadListEnd();
              }
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == TType.List) {
              {
                TopLayer = new List<Decal>();
                TList _list3 = iprot.ReadListBegin();
                for( int _i4 = 0; _i4 < _list3.Count; ++_i4)
                {
                  Decal _elem5;
                  _elem5 = new Decal();
                  _elem5.Read(iprot);
                  TopLayer.Add(_elem5);
                }
                iprot.ReadListEnd();
              }
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == TType.List) {
              {
                RightLayer = new List<Decal>();
                TList _list6 = iprot.ReadListBegin();
                for( int _i7 = 0; _i7 < _list6.Count; ++_i7)
                {
                  Decal _elem8;
                  _elem8 = new Decal();
                  _elem8.Read(iprot);
                  RightLayer.Add(_elem8);
                }
                iprot.ReadListEnd();
              }
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          // Unknown field IDs are skipped, so data carrying extra fields still reads.
          default: 
            TProtocolUtil.Skip(iprot, field.Type);
            break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    /// <summary>
    /// Writes the present lists in ID order 1 to 3, each as a list of Struct elements, then the
    /// Stop marker that Read's loop waits for.
    /// </summary>
    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("DecalLayers");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      if (LeftLayer != null && __isset.leftLayer) {
        field.Name = "leftLayer";
        field.Type = TType.List;
        field.ID = 1;
        oprot.WriteFieldBegin(field);
        {
          // The header carries element type and count; for a LeftLayer of 2 decals it is (Struct,
          // 2), followed by two Decal writes.
          oprot.WriteListBegin(new TList(TType.Struct, LeftLayer.Count));
          foreach (Decal _iter9 in LeftLayer)
          {
            _iter9.Write(oprot);
          }
          oprot.WriteListEnd();
        }
        oprot.WriteFieldEnd();
      }
      if (TopLayer != null && __isset.topLayer) {
        field.Name = "topLayer";
        field.Type = TType.List;
        field.ID = 2;
        oprot.WriteFieldBegin(field);
        {
          oprot.WriteListBegin(new TList(TType.Struct, TopLayer.Count));
          foreach (Decal _iter10 in TopLayer)
          {
            _iter10.Write(oprot);
          }
          oprot.WriteListEnd();
        }
        oprot.WriteFieldEnd();
      }
      if (RightLayer != null && __isset.rightLayer) {
        field.Name = "rightLayer";
        field.Type = TType.List;
        field.ID = 3;
        oprot.WriteFieldBegin(field);
        {
          oprot.WriteListBegin(new TList(TType.Struct, RightLayer.Count));
          foreach (Decal _iter11 in RightLayer)
          {
            _iter11.Write(oprot);
          }
          oprot.WriteListEnd();
        }
        oprot.WriteFieldEnd();
      }
      // The Stop marker ends the field sequence; without it a reader would keep reading fields
      // past this struct.
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// Builds "DecalLayers(" followed by "Name: value" for each present list, separated by ", "
    /// once __first has been cleared. For example, with only TopLayer set the result is
    /// "DecalLayers(TopLayer: ...)".
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("DecalLayers(");
      bool __first = true;
      if (LeftLayer != null && __isset.leftLayer) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("LeftLayer: ");
        __sb.Append(LeftLayer);
      }
      if (TopLayer != null && __isset.topLayer) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("TopLayer: ");
        __sb.Append(TopLayer);
      }
      if (RightLayer != null && __isset.rightLayer) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("RightLayer: ");
        __sb.Append(RightLayer);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
