/*
 * Holds the placement of one decal (an id, angle, scale, position, flip flag and three signed byte
 * values) and converts it to and from the Thrift wire format. All nine fields are required. Read
 * tracks each one with a local flag and throws after the struct ends if any is missing or arrived
 * with the wrong wire type. Write emits all nine in ID order with no presence checks, and ToString
 * lists the same nine values.
 */
namespace NetworkModel {

  /// <summary>
  /// Model representing a decal.
  /// </summary>
  [global::System.Serializable]
  public class Decal : Thrift.Protocol.TAbstractBase, Thrift.Protocol.TBase {
    public Decal() {
    }

    /// <summary>
    /// Sets all nine required fields. The parameterless constructor leaves them at zero or false,
    /// and Write still sends those defaults.
    /// </summary>
    public Decal(short shortDecalId, short angle, short scale, short x, short y, bool flipped, sbyte r, sbyte g, sbyte b) : this() {
      this.ShortDecalId = shortDecalId;
      this.Angle = angle;
      this.Scale = scale;
      this.X = x;
      this.Y = y;
      this.Flipped = flipped;
      this.R = r;
      this.G = g;
      this.B = b;
    }

    /// <summary>
    /// the id of the decal to be applied
    /// </summary>
    public short ShortDecalId { get; set; }

    /// <summary>
    /// angle of the decal
    /// </summary>
    public short Angle { get; set; }

    /// <summary>
    /// scale of the decal
    /// </summary>
    public short Scale { get; set; }

    /// <summary>
    /// X and Y are 16-bit to match the I16 wire type, so each holds -32768 to 32767.
    /// </summary>
    public short X { get; set; }

    public short Y { get; set; }

    /// <summary>
    /// if it's able the flip the decal on the car part
    /// </summary>
    public bool Flipped { get; set; }

    /// <summary>
    /// R, G and B are signed bytes to match Thrift's Byte wire type, so each holds -128 to 127. For
    /// example, an unsigned 200 cast to sbyte is stored and sent as -56.
    /// </summary>
    public sbyte R { get; set; }

    public sbyte G { get; set; }

    public sbyte B { get; set; }


    /// <summary>
    /// Fields may arrive in any order. Each case sets its property and local flag only when the
    /// wire type matches.
    /// </summary>
    public void Read (Thrift.Protocol.TProtocol iprot) {
      // One flag per field is kept, because a zero or false value cannot show whether the field
      // was sent.
      bool isset_shortDecalId = false;
      bool isset_angle = false;
      bool isset_scale = false;
      bool isset_x = false;
      bool isset_y = false;
      bool isset_flipped = false;
      bool isset_r = false;
      bool isset_g = false;
      bool isset_b = false;
      Thrift.Protocol.TField field;
      iprot.ReadStructBegin();
      while (true)
      {
        field = iprot.ReadFieldBegin();
        if (field.Type == Thrift.Protocol.TType.Stop) { 
          break;
        }
        switch (field.ID)
        {
          case 1:
            if (field.Type == Thrift.Protocol.TType.I16) {
              ShortDecalId = iprot.ReadI16();
              isset_shortDecalId = true;
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == Thrift.Protocol.TType.I16) {
              Angle = iprot.ReadI16();
              isset_angle = true;
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == Thrift.Protocol.TType.I16) {
              Scale = iprot.ReadI16();
              isset_scale = true;
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 4:
            if (field.Type == Thrift.Protocol.TType.I16) {
              X = iprot.ReadI16();
              isset_x = true;
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 5:
            if (field.Type == Thrift.Protocol.TType.I16) {
              Y = iprot.ReadI16();
              isset_y = true;
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 6:
            if (field.Type == Thrift.Protocol.TType.Bool) {
              Flipped = iprot.ReadBool();
              isset_flipped = true;
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 7:
            if (field.Type == Thrift.Protocol.TType.Byte) {
              // ReadByte is assigned straight to the sbyte property, with no conversion step.
              R = iprot.ReadByte();
              isset_r = true;
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 8:
            if (field.Type == Thrift.Protocol.TType.Byte) {
              G = iprot.ReadByte();
              isset_g = true;
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 9:
            if (field.Type == Thrift.Protocol.TType.Byte) {
              B = iprot.ReadByte();
              isset_b = true;
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          // Unknown IDs are skipped, so extra fields in the data do not break reading.
          default: 
            Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
      // The nine checks all raise the same INVALID_DATA error, so the exception does not say which
      // field was missing. For example, a decal sent without field 9 is fully consumed and then
      // fails at the last check.
      if (!isset_shortDecalId)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
      if (!isset_angle)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
      if (!isset_scale)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
      if (!isset_x)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
      if (!isset_y)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
      if (!isset_flipped)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
      if (!isset_r)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
      if (!isset_g)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
      if (!isset_b)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
    }

    /// <summary>
    /// Writes fields 1 to 9 unconditionally, reusing one TField whose name, type and ID are reset
    /// before each WriteFieldBegin.
    /// </summary>
    public void Write (Thrift.Protocol.TProtocol oprot) {
      Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("Decal");
      oprot.WriteStructBegin(struc);
      Thrift.Protocol.TField field = new Thrift.Protocol.TField();
      field.Name = "shortDecalId";
      field.Type = Thrift.Protocol.TType.I16;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      oprot.WriteI16(ShortDecalId);
      oprot.WriteFieldEnd();
      field.Name = "angle";
      field.Type = Thrift.Protocol.TType.I16;
      field.ID = 2;
      oprot.WriteFieldBegin(field);
      oprot.WriteI16(Angle);
      oprot.WriteFieldEnd();
      field.Name = "scale";
      field.Type = Thrift.Protocol.TType.I16;
      field.ID = 3;
      oprot.WriteFieldBegin(field);
      oprot.WriteI16(Scale);
      oprot.WriteFieldEnd();
      field.Name = "x";
      field.Type = Thrift.Protocol.TType.I16;
      field.ID = 4;
      oprot.WriteFieldBegin(field);
      oprot.WriteI16(X);
      oprot.WriteFieldEnd();
      field.Name = "y";
      field.Type = Thrift.Protocol.TType.I16;
      field.ID = 5;
      oprot.WriteFieldBegin(field);
      oprot.WriteI16(Y);
      oprot.WriteFieldEnd();
      field.Name = "flipped";
      field.Type = Thrift.Protocol.TType.Bool;
      field.ID = 6;
      oprot.WriteFieldBegin(field);
      oprot.WriteBool(Flipped);
      oprot.WriteFieldEnd();
      field.Name = "r";
      field.Type = Thrift.Protocol.TType.Byte;
      field.ID = 7;
      oprot.WriteFieldBegin(field);
      oprot.WriteByte(R);
      oprot.WriteFieldEnd();
      field.Name = "g";
      field.Type = Thrift.Protocol.TType.Byte;
      field.ID = 8;
      oprot.WriteFieldBegin(field);
      oprot.WriteByte(G);
      oprot.WriteFieldEnd();
      field.Name = "b";
      field.Type = Thrift.Protocol.TType.Byte;
      field.ID = 9;
      oprot.WriteFieldBegin(field);
      oprot.WriteByte(B);
      oprot.WriteFieldEnd();
      // This Stop marker is what ends the field loop in the matching Read.
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// Appends all nine values with no presence conditions, since every field is required.
    /// </summary>
    public override string ToString() {
      System.Text.StringBuilder __sb = new System.Text.StringBuilder("Decal(");
      __sb.Append(", ShortDecalId: ");
      __sb.Append(ShortDecalId);
      __sb.Append(", Angle: ");
      __sb.Append(Angle);
      __sb.Append(", Scale: ");
      __sb.Append(Scale);
      __sb.Append(", X: ");
      __sb.Append(X);
      __sb.Append(", Y: ");
      __sb.Append(Y);
      __sb.Append(", Flipped: ");
      __sb.Append(Flipped);
      __sb.Append(", R: ");
      __sb.Append(R);
      __sb.Append(", G: ");
      __sb.Append(G);
      __sb.Append(", B: ");
      __sb.Append(B);
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
