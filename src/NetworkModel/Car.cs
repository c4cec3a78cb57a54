/*
 * Car is a record of a car's required data (model, paint id, upgrades, drag times, rating) and
 * four optional customization structs, and it converts to and from the Thrift wire format. Read
 * walks the incoming fields by numeric ID and fills the properties. It throws INVALID_DATA if any
 * of the five required fields never arrived. Write always emits the required fields in ID order 1
 * to 5, and emits each optional field only when it is non-null and its __isset flag is on. The
 * optional property setters are what turn those flags on, and ToString reads the same flags.
 */
namespace NetworkModel {
  using System;using System.Collections;
  using System.Collections.Generic;
  using System.Text;

  /// <summary>
  ///This struct aggregates all that car data need to be sent to caruser
  /// </summary>

  using Thrift;
  using Thrift.Protocol;
  using TException = Thrift.TException;

  [Serializable]
  public class Car : TAbstractBase, TBase
  {
    public Car() {
    }

    /// <summary>
    /// model info (id in datastore)
    /// </summary>
    public string Model { get; set; }

    /// <summary>
    /// paint info (id in datastore)
    /// </summary>
    public int PaintId { get; set; }

    /// <summary>
    /// Required field 3. Write calls Upgrades.Write directly, so this must be non-null before
    /// serializing.
    /// </summary>
    public Upgrades Upgrades { get; set; }

    /// <summary>
    /// dragging information according with those engine upgrades
    /// </summary>
    public List<DragTime> DragTimes { get; set; }

    /// <summary>
    /// Combination of all subrating.
    /// </summary>
    public double Rating { get; set; }

    /// <summary>
    /// Fills this instance from the protocol stream, which must be positioned at the start of a Car
    /// struct. Nothing is cleared first, so an optional field missing from the stream keeps
    /// whatever value and __isset flag this object already had.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      // Local flags record which required fields were seen with the expected type. They are
      // checked only after the whole struct has been consumed.
      bool isset_model = false;
      bool isset_paintId = false;
      bool isset_upgrades = false;
      bool isset_dragTimes = false;
      bool isset_rating = false;
      TField field;
      iprot.ReadStructBegin();
      // Fields can arrive in any order. The loop runs until the Stop marker, and the field ID, not
      // the position, picks the case.
      while (true)
      {
        field = iprot.ReadFieldBegin();
        if (field.Type == TType.Stop) { 
          break;
        }
        // A known ID with an unexpected wire type is skipped rather than rejected. For a required
        // field that leaves its flag false, so the struct still fails at the end. A repeated ID
        // simply overwrites the earlier value.
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.String) {
              Model = iprot.ReadString();
              isset_model = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == TType.I32) {
              PaintId = iprot.ReadI32();
              isset_paintId = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == TType.Struct) {
              Upgrades = new Upgrades();
              Upgrades.Read(iprot);
              isset_upgrades = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 4:
            if (field.Type == TType.List) {
              {
                DragTimes = new List<DragTime>();
                // The list header supplies the element count. Exactly that many DragTime structs
                // are read and appended to a fresh list, which replaces any previous one.
                TList _list35 = iprot.ReadListBegin();
                for( int _i36 = 0; _i36 < _list35.Count; ++_i36)
                {
                  DragTime _elem37;
                  _elem37 = new DragTime();
                  _elem37.Read(iprot);
                  DragTimes.Add(_elem37);
                }
                iprot.ReadListEnd();
              }
              isset_dragTimes = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 5:
            if (field.Type == TType.Double) {
              Rating = iprot.ReadDouble();
              isset_rating = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          // Optional fields 6 to 9 have no local flag. Assigning the property runs its setter,
          // which turns on the matching __isset flag so Write will send the value back out.
          case 6:
            if (field.Type == TType.Struct) {
              CustomPaint = new Paint();
              CustomPaint.Read(iprot);
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 7:
            if (field.Type == TType.Struct) {
              CustomWheelPaint = new WheelPaint();
              CustomWheelPaint.Read(iprot);
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 8:
            if (field.Type == TType.Struct) {
              CustomPresetInfo = new CustomPaintInfo();
              CustomPresetInfo.Read(iprot);
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 9:
            if (field.Type == TType.Struct) {
              CustomDecals = new DecalLayers();
              CustomDecals.Read(iprot);
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          // Unknown IDs are skipped, so a sender with extra fields can still be read.
          default: 
            TProtocolUtil.Skip(iprot, field.Type);
            break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
      // Example: a stream carrying only fields 1, 2, 3 and 5 reads to its Stop marker and
      // ReadStructEnd. Then isset_dragTimes is false and this throws INVALID_DATA, after the whole
      // struct has already been consumed.
      if (!isset_model)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_paintId)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_upgrades)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_dragTimes)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_rating)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
    }

    /// <summary>
    /// Writes the required fields unconditionally, then each optional field whose guard passes,
    /// then the Stop marker. Reusing one TField object is fine because each WriteFieldBegin call
    /// consumes its values before they are changed.
    /// </summary>
    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("Car");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      field.Name = "model";
      field.Type = TType.String;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      oprot.WriteString(Model);
      oprot.WriteFieldEnd();
      field.Name = "paintId";
      field.Type = TType.I32;
      field.ID = 2;
      oprot.WriteFieldBegin(field);
      oprot.WriteI32(PaintId);
      oprot.WriteFieldEnd();
      field.Name = "upgrades";
      field.Type = TType.Struct;
      field.ID = 3;
      oprot.WriteFieldBegin(field);
      Upgrades.Write(oprot);
      oprot.WriteFieldEnd();
      field.Name = "dragTimes";
      field.Type = TType.List;
      field.ID = 4;
      oprot.WriteFieldBegin(field);
      {
        // The element count is written before the elements, so DragTimes must be non-null.
        // Example: a list of 3 DragTime values writes a header of (Struct, 3) followed by three
        // nested structs.
        oprot.WriteListBegin(new TList(TType.Struct, DragTimes.Count));
        foreach (DragTime _iter38 in DragTimes)
        {
          _iter38.Write(oprot);
        }
        oprot.WriteListEnd();
      }
      oprot.WriteFieldEnd();
      field.Name = "rating";
      field.Type = TType.Double;
      field.ID = 5;
      oprot.WriteFieldBegin(field);
      oprot.WriteDouble(Rating);
      oprot.WriteFieldEnd();
      // Both checks are needed. Setting CustomPaint to null still turns the flag on, but the null
      // test keeps the field off the wire. Clearing the flag omits a non-null value.
      if (CustomPaint != null && __isset.customPaint) {
        field.Name = "customPaint";
        field.Type = TType.Struct;
        field.ID = 6;
        oprot.WriteFieldBegin(field);
        CustomPaint.Write(oprot);
        oprot.WriteFieldEnd();
      }
      if (CustomWheelPaint != null && __isset.customWheelPaint) {
        field.Name = "customWheelPaint";
        field.Type = TType.Struct;
        field.ID = 7;
        oprot.WriteFieldBegin(field);
        CustomWheelPaint.Write(oprot);
        oprot.WriteFieldEnd();
      }
      if (CustomPresetInfo != null && __isset.customPresetInfo) {
        field.Name = "customPresetInfo";
        field.Type = TType.Struct;
        field.ID = 8;
        oprot.WriteFieldBegin(field);
        CustomPresetInfo.Write(oprot);
        oprot.WriteFieldEnd();
      }
      if (CustomDecals != null && __isset.customDecals) {
        field.Name = "customDecals";
        field.Type = TType.Struct;
        field.ID = 9;
        oprot.WriteFieldBegin(field);
        CustomDecals.Write(oprot);
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// Optional parts are shown under the same conditions Write uses to send them, so the text
    /// matches what would be serialized.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("Car(");
      __sb.Append(", Model: ");
      __sb.Append(Model);
      __sb.Append(", PaintId: ");
      __sb.Append(PaintId);
      __sb.Append(", Upgrades: ");
      __sb.Append(Upgrades== null ? "<null>" : Upgrades.ToString());
      __sb.Append(", DragTimes: ");
      __sb.Append(DragTimes);
      __sb.Append(", Rating: ");
      __sb.Append(Rating);
      if (CustomPaint != null && __isset.customPaint) {
        __sb.Append(", CustomPaint: ");
        __sb.Append(CustomPaint== null ? "<null>" : CustomPaint.ToString());
      }
      if (CustomWheelPaint != null && __isset.customWheelPaint) {
        __sb.Append(", CustomWheelPaint: ");
        __sb.Append(CustomWheelPaint== null ? "<null>" : CustomWheelPaint.ToString());
      }
      if (CustomPresetInfo != null && __isset.customPresetInfo) {
        __sb.Append(", CustomPresetInfo: ");
        __sb.Append(CustomPresetInfo== null ? "<null>" : CustomPresetInfo.ToString());
      }
      if (CustomDecals != null && __isset.customDecals) {
        __sb.Append(", CustomDecals: ");
        __sb.Append(CustomDecals== null ? "<null>" : CustomDecals.ToString());
      }
      __sb.Append(")");
      return __sb.ToString();
    }

    /// <summary>
    /// Each optional setter turns its flag on, and this class never turns a flag off. Any
    /// assignment, even of null, marks the field as set.
    /// </summary>
    private Paint _customPaint;
    public Paint CustomPaint {
      get {
        return _customPaint;
      }
      set {
        __isset.customPaint = true;
        this._customPaint = value;
      }
    }

    private WheelPaint _customWheelPaint;
    public WheelPaint CustomWheelPaint {
      get {
        return _customWheelPaint;
      }
      set {
        __isset.customWheelPaint = true;
        this._customWheelPaint = value;
      }
    }

    private CustomPaintInfo _customPresetInfo;
    public CustomPaintInfo CustomPresetInfo {
      get {
        return _customPresetInfo;
      }
      set {
        __isset.customPresetInfo = true;
        this._customPresetInfo = value;
      }
    }

    private DecalLayers _customDecals;
    public DecalLayers CustomDecals {
      get {
        return _customDecals;
      }
      set {
        __isset.customDecals = true;
        this._customDecals = value;
      }
    }

    /// <summary>
    /// Public so that callers can read or reset a flag. The struct defaults to all false, so a new
    /// Car has no optional fields marked.
    /// </summary>
    public Isset __isset;

    [Serializable]
    public struct Isset {
      public bool customPaint;
      public bool customWheelPaint;
      public bool customPresetInfo;
      public bool customDecals;
    }

    /// <summary>
    /// Sets only the five required fields. The optional properties stay null with their flags
    /// false, so Write omits them until they are assigned.
    /// </summary>
    public Car(string model, int paintId, Upgrades upgrades, List<DragTime> dragTimes, double rating) : this() {
      this.Model = model;
      this.PaintId = paintId;
      this.Upgrades = upgrades;
      this.DragTimes = dragTimes;
      this.Rating = rating;
    }
  }

}
