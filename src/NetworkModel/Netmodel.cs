/*
 * Defines serializable records that are encoded through a Thrift protocol: upgrade-card lists with
 * three flags, a purchased item, a timer, a wheel paint record and a workshop entry. Each type
 * writes itself field by field with Write and rebuilds itself with Read, pairing a numeric field
 * ID and a wire type for every property, so the two methods must agree on both. Read accepts
 * fields in any order and skips unknown IDs or mismatched types. After the struct ends, Read
 * throws a TProtocolException with INVALID_DATA if a required field never arrived. Upgrades and
 * WorkshopInfo nest UpgradeCard values and hand their encoding to UpgradeCard's own Read and
 * Write.
 */
using System;

namespace NetworkModel
{

  #region Helper structures
  /// <summary>
  /// Holds seven required lists of UpgradeCard under field IDs 1 to 7 and three optional flags
  /// under IDs 8 to 10. The flags carry presence bits in __isset and the lists do not, so list
  /// presence is only checked while reading.
  /// </summary>
  [Serializable]
  public class Upgrades : Thrift.Protocol.TAbstractBase, Thrift.Protocol.TBase
  {
    /// <summary>
    /// Backing fields for the flags. Code inside the class must set them through the properties to
    /// raise the matching __isset bit, because Write and ToString consult only the bits.
    /// </summary>
    private bool _turboCharged;
    private bool _nitroSystem;
    private bool _raceMod;

    /// <summary>
    /// A public mutable struct field, not a property, so an assignment such as __isset.turboCharged
    /// = true changes this instance's bits in place. Code outside the class can clear a bit to keep
    /// that flag out of Write and ToString.
    /// </summary>
    public Isset __isset;

    /// <summary>
    /// Starts every flag at false with its presence bit already true, so a default instance writes
    /// all three flags as false unless a bit is cleared. The lists stay null here and must be
    /// assigned before Write runs.
    /// </summary>
    public Upgrades()
    {
      this._turboCharged = false;
      this.__isset.turboCharged = true;
      this._nitroSystem = false;
      this.__isset.nitroSystem = true;
      this._raceMod = false;
      this.__isset.raceMod = true;
    }

    /// <summary>
    /// Chains to the parameterless constructor first so the flag defaults and presence bits are in
    /// place, then assigns the seven list arguments. The flags are left false.
    /// </summary>
    public Upgrades(System.Collections.Generic.List<NetworkModel.UpgradeCard> engine, System.Collections.Generic.List<NetworkModel.UpgradeCard> induction, System.Collections.Generic.List<NetworkModel.UpgradeCard> drivetrain, System.Collections.Generic.List<NetworkModel.UpgradeCard> intake, System.Collections.Generic.List<NetworkModel.UpgradeCard> tires, System.Collections.Generic.List<NetworkModel.UpgradeCard> weight, System.Collections.Generic.List<NetworkModel.UpgradeCard> nitro) : this()
    {
      this.Engine = engine;
      this.Induction = induction;
      this.Drivetrain = drivetrain;
      this.Intake = intake;
      this.Tires = tires;
      this.Weight = weight;
      this.Nitro = nitro;
    }

    /// <summary>
    /// Field 1 on the wire. Read requires it, and Write reads its Count, so it must be non-null
    /// before writing; the same holds for the six lists below.
    /// </summary>
    public System.Collections.Generic.List<NetworkModel.UpgradeCard> Engine { get; set; }

    public System.Collections.Generic.List<NetworkModel.UpgradeCard> Induction { get; set; }

    public System.Collections.Generic.List<NetworkModel.UpgradeCard> Drivetrain { get; set; }

    public System.Collections.Generic.List<NetworkModel.UpgradeCard> Intake { get; set; }

    public System.Collections.Generic.List<NetworkModel.UpgradeCard> Tires { get; set; }

    public System.Collections.Generic.List<NetworkModel.UpgradeCard> Weight { get; set; }

    public System.Collections.Generic.List<NetworkModel.UpgradeCard> Nitro { get; set; }

    /// <summary>
    /// The setter raises the presence bit before storing, so any assignment, including false, makes
    /// Write emit field 8. NitroSystem and RaceMod do the same for fields 9 and 10.
    /// </summary>
    public bool TurboCharged
    {
      get
      {
        return this._turboCharged;
      }
      set
      {
        this.__isset.turboCharged = true;
        this._turboCharged = value;
      }
    }

    public bool NitroSystem
    {
      get
      {
        return this._nitroSystem;
      }
      set
      {
        this.__isset.nitroSystem = true;
        this._nitroSystem = value;
      }
    }

    public bool RaceMod
    {
      get
      {
        return this._raceMod;
      }
      set
      {
        this.__isset.raceMod = true;
        this._raceMod = value;
      }
    }

    /// <summary>
    /// Reads fields until the Stop marker, dispatching on field ID, and checks only afterwards that
    /// all seven lists were seen. A field whose wire type does not match is skipped without setting
    /// its local flag. For example, an engine field sent as I32 leaves isset_engine false, and the
    /// call throws INVALID_DATA after the whole struct is consumed. Properties absent from the
    /// stream keep whatever value the instance already had.
    /// </summary>
    public void Read(Thrift.Protocol.TProtocol iprot)
    {
      // Local presence flags for the required lists only. The optional bools are tracked through
      // __isset by their property setters instead.
      bool isset_engine = false;
      bool isset_induction = false;
      bool isset_drivetrain = false;
      bool isset_intake = false;
      bool isset_tires = false;
      bool isset_weight = false;
      bool isset_nitro = false;
      iprot.ReadStructBegin();
      // The loop ends only on a Stop field. Every other branch must consume its whole value so
      // that the next ReadFieldBegin starts at a field header.
      while (true)
      {
        Thrift.Protocol.TField field = iprot.ReadFieldBegin();
        if (field.Type == Thrift.Protocol.TType.Stop)
        { 
          break;
        }
        switch (field.ID)
        {
          case 1:
            if (field.Type == Thrift.Protocol.TType.List)
            {
              // A new list is created on each occurrence. If field 1 appears twice, the second
              // list replaces the first rather than being appended to it.
              this.Engine = new System.Collections.Generic.List<NetworkModel.UpgradeCard>();
              // The header's Count drives the loop. With Count 0 the field still counts as present
              // and leaves an empty list.
              Thrift.Protocol.TList _list16 = iprot.ReadListBegin();
              for( int _i17 = 0; _i17 < _list16.Count; ++_i17)
              {
                // Each element is a fresh UpgradeCard filled by its own Read, which consumes that
                // element's nested struct from the stream.
                NetworkModel.UpgradeCard _elem18 = new NetworkModel.UpgradeCard();
                _elem18.Read(iprot);
                this.Engine.Add(_elem18);
              }
              iprot.ReadListEnd();
              isset_engine = true;
            }
            else
            { 
              // Skip consumes the whole value of the given type, keeping the stream aligned for
              // the next field header.
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          // Fields 2 to 7 repeat the field-1 pattern for the other lists, each with its own local
          // presence flag.
          case 2:
            if (field.Type == Thrift.Protocol.TType.List)
            {
              this.Induction = new System.Collections.Generic.List<NetworkModel.UpgradeCard>();
              Thrift.Protocol.TList _list19 = iprot.ReadListBegin();
              for( int _i20 = 0; _i20 < _list19.Count; ++_i20)
              {
                NetworkModel.UpgradeCard _elem21 = new NetworkModel.UpgradeCard();
                _elem21.Read(iprot);
                this.Induction.Add(_elem21);
              }
              iprot.ReadListEnd();
              isset_induction = true;
            }
            else
            { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == Thrift.Protocol.TType.List)
            {
              this.Drivetrain = new System.Collections.Generic.List<NetworkModel.UpgradeCard>();
              Thrift.Protocol.TList _list22 = iprot.ReadListBegin();
              for( int _i23 = 0; _i23 < _list22.Count; ++_i23)
              {
                NetworkModel.UpgradeCard _elem24 = new NetworkModel.UpgradeCard();
                _elem24.Read(iprot);
                this.Drivetrain.Add(_elem24);
              }
              iprot.ReadListEnd();
              isset_drivetrain = true;
            }
            else
            { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 4:
            if (field.Type == Thrift.Protocol.TType.List)
            {
              this.Intake = new System.Collections.Generic.List<NetworkModel.UpgradeCard>();
              Thrift.Protocol.TList _list25 = iprot.ReadListBegin();
              for( int _i26 = 0; _i26 < _list25.Count; ++_i26)
              {
                NetworkModel.UpgradeCard _elem27 = new NetworkModel.UpgradeCard();
                _elem27.Read(iprot);
                this.Intake.Add(_elem27);
              }
              iprot.ReadListEnd();
              isset_intake = true;
            }
            else
            { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 5:
            if (field.Type == Thrift.Protocol.TType.List)
            {
              this.Tires = new System.Collections.Generic.List<NetworkModel.UpgradeCard>();
              Thrift.Protocol.TList _list28 = iprot.ReadListBegin();
              for( int _i29 = 0; _i29 < _list28.Count; ++_i29)
              {
                NetworkModel.UpgradeCard _elem30 = new NetworkModel.UpgradeCard();
                _elem30.Read(iprot);
                this.Tires.Add(_elem30);
              }
              iprot.ReadListEnd();
              isset_tires = true;
            }
            else
            { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 6:
            if (field.Type == Thrift.Protocol.TType.List)
            {
              this.Weight = new System.Collections.Generic.List<NetworkModel.UpgradeCard>();
              Thrift.Protocol.TList _list31 = iprot.ReadListBegin();
              for( int _i32 = 0; _i32 < _list31.Count; ++_i32)
              {
                NetworkModel.UpgradeCard _elem33 = new NetworkModel.UpgradeCard();
                _elem33.Read(iprot);
                this.Weight.Add(_elem33);
              }
              iprot.ReadListEnd();
              isset_weight = true;
            }
            else
            { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 7:
            if (field.Type == Thrift.Protocol.TType.List)
            {
              this.Nitro = new System.Collections.Generic.List<NetworkModel.UpgradeCard>();
              Thrift.Protocol.TList _list34 = iprot.ReadListBegin();
              for( int _i35 = 0; _i35 < _list34.Count; ++_i35)
              {
                NetworkModel.UpgradeCard _elem36 = new NetworkModel.UpgradeCard();
                _elem36.Read(iprot);
                this.Nitro.Add(_elem36);
              }
              iprot.ReadListEnd();
              isset_nitro = true;
            }
            else
            { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          // Flags go through the property setters, so reading field 8 also raises
          // __isset.turboCharged. A flag absent from the stream keeps its current value and bit.
          case 8:
            if (field.Type == Thrift.Protocol.TType.Bool)
            {
              this.TurboCharged = iprot.ReadBool();
            }
            else
            { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 9:
            if (field.Type == Thrift.Protocol.TType.Bool)
            {
              this.NitroSystem = iprot.ReadBool();
            }
            else
            { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 10:
            if (field.Type == Thrift.Protocol.TType.Bool)
            {
              this.RaceMod = iprot.ReadBool();
            }
            else
            { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          // Unknown field IDs are skipped whole, so a stream that carries extra fields can still
          // be read.
          default: 
            Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            break;
        }
        // Runs for every non-Stop field, whether it was read, skipped or unknown.
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
      // These checks run only after ReadStructEnd, so on failure the struct has been fully
      // consumed. The instance may already hold lists assigned from it. The first missing list in
      // ID order is the one that throws.
      if (!isset_engine)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
      if (!isset_induction)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
      if (!isset_drivetrain)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
      if (!isset_intake)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
      if (!isset_tires)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
      if (!isset_weight)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
      if (!isset_nitro)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
    }

    /// <summary>
    /// Emits the seven lists unconditionally in ID order, then each flag whose presence bit is set,
    /// then the Stop marker. One TField object is reused, with its name, type and ID overwritten
    /// before each WriteFieldBegin. Count is read on every list, so a null list throws
    /// NullReferenceException partway through, after earlier fields are already written.
    /// </summary>
    public void Write(Thrift.Protocol.TProtocol oprot)
    {
      Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("Upgrades");
      oprot.WriteStructBegin(struc);
      Thrift.Protocol.TField field = new Thrift.Protocol.TField();
      // Field names are passed along, but Read dispatches only on ID and type. Renaming a field
      // here does not affect decoding; changing an ID does.
      field.Name = "engine";
      field.Type = Thrift.Protocol.TType.List;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      {
        // The list header declares Struct elements and the current count. For example, three
        // engine cards write a header of (Struct, 3) followed by three nested UpgradeCard structs.
        oprot.WriteListBegin(new Thrift.Protocol.TList(Thrift.Protocol.TType.Struct, this.Engine.Count));
        foreach (NetworkModel.UpgradeCard _iter37 in this.Engine)
        {
          _iter37.Write(oprot);
        }
        oprot.WriteListEnd();
      }
      oprot.WriteFieldEnd();
      field.Name = "induction";
      field.Type = Thrift.Protocol.TType.List;
      field.ID = 2;
      oprot.WriteFieldBegin(field);
      {
        oprot.WriteListBegin(new Thrift.Protocol.TList(Thrift.Protocol.TType.Struct, this.Induction.Count));
        foreach (NetworkModel.UpgradeCard _iter38 in this.Induction)
        {
          _iter38.Write(oprot);
        }
        oprot.WriteListEnd();
      }
      oprot.WriteFieldEnd();
      field.Name = "drivetrain";
      field.Type = Thrift.Protocol.TType.List;
      field.ID = 3;
      oprot.WriteFieldBegin(field);
      {
        oprot.WriteListBegin(new Thrift.Protocol.TList(Thrift.Protocol.TType.Struct, this.Drivetrain.Count));
        foreach (NetworkModel.UpgradeCard _iter39 in this.Drivetrain)
        {
          _iter39.Write(oprot);
        }
        oprot.WriteListEnd();
      }
      oprot.WriteFieldEnd();
      field.Name = "intake";
      field.Type = Thrift.Protocol.TType.List;
      field.ID = 4;
      oprot.WriteFieldBegin(field);
      {
        oprot.WriteListBegin(new Thrift.Protocol.TList(Thrift.Protocol.TType.Struct, this.Intake.Count));
        foreach (NetworkModel.UpgradeCard _iter40 in this.Intake)
        {
          _iter40.Write(oprot);
        }
        oprot.WriteListEnd();
      }
      oprot.WriteFieldEnd();
      field.Name = "tires";
      field.Type = Thrift.Protocol.TType.List;
      field.ID = 5;
      oprot.WriteFieldBegin(field);
      {
        oprot.WriteListBegin(new Thrift.Protocol.TList(Thrift.Protocol.TType.Struct, this.Tires.Count));
        foreach (NetworkModel.UpgradeCard _iter41 in this.Tires)
        {
          _iter41.Write(oprot);
        }
        oprot.WriteListEnd();
      }
      oprot.WriteFieldEnd();
      field.Name = "weight";
      field.Type = Thrift.Protocol.TType.List;
      field.ID = 6;
      oprot.WriteFieldBegin(field);
      {
        oprot.WriteListBegin(new Thrift.Protocol.TList(Thrift.Protocol.TType.Struct, this.Weight.Count));
        foreach (NetworkModel.UpgradeCard _iter42 in this.Weight)
        {
          _iter42.Write(oprot);
        }
        oprot.WriteListEnd();
      }
      oprot.WriteFieldEnd();
      field.Name = "nitro";
      field.Type = Thrift.Protocol.TType.List;
      field.ID = 7;
      oprot.WriteFieldBegin(field);
      {
        oprot.WriteListBegin(new Thrift.Protocol.TList(Thrift.Protocol.TType.Struct, this.Nitro.Count));
        foreach (NetworkModel.UpgradeCard _iter43 in this.Nitro)
        {
          _iter43.Write(oprot);
        }
        oprot.WriteListEnd();
      }
      oprot.WriteFieldEnd();
      // With the constructor defaults all three bits are true, so the flags are written even when
      // false. Clearing a bit in __isset omits that field, and Read on the other side then keeps
      // its own value.
      if (__isset.turboCharged)
      {
        field.Name = "turboCharged";
        field.Type = Thrift.Protocol.TType.Bool;
        field.ID = 8;
        oprot.WriteFieldBegin(field);
        oprot.WriteBool(TurboCharged);
        oprot.WriteFieldEnd();
      }
      if (__isset.nitroSystem)
      {
        field.Name = "nitroSystem";
        field.Type = Thrift.Protocol.TType.Bool;
        field.ID = 9;
        oprot.WriteFieldBegin(field);
        oprot.WriteBool(NitroSystem);
        oprot.WriteFieldEnd();
      }
      if (__isset.raceMod)
      {
        field.Name = "raceMod";
        field.Type = Thrift.Protocol.TType.Bool;
        field.ID = 10;
        oprot.WriteFieldBegin(field);
        oprot.WriteBool(RaceMod);
        oprot.WriteFieldEnd();
      }
      // The Stop marker is what ends the field loop in Read.
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// Lists are appended through StringBuilder.Append(object), so a null list contributes nothing
    /// after its label. Flags appear as True or False only when their presence bit is set.
    /// </summary>
    public override string ToString()
    {
      System.Text.StringBuilder __sb = new System.Text.StringBuilder("Upgrades(");
      __sb.Append(", Engine: ");
      __sb.Append(this.Engine);
      __sb.Append(", Induction: ");
      __sb.Append(this.Induction);
      __sb.Append(", Drivetrain: ");
      __sb.Append(this.Drivetrain);
      __sb.Append(", Intake: ");
      __sb.Append(this.Intake);
      __sb.Append(", Tires: ");
      __sb.Append(this.Tires);
      __sb.Append(", Weight: ");
      __sb.Append(this.Weight);
      __sb.Append(", Nitro: ");
      __sb.Append(this.Nitro);
      if (__isset.turboCharged)
      {
        __sb.Append(", TurboCharged: ");
        __sb.Append(this.TurboCharged);
      }
      if (__isset.nitroSystem)
      {
        __sb.Append(", NitroSystem: ");
        __sb.Append(this.NitroSystem);
      }
      if (__isset.raceMod)
      {
        __sb.Append(", RaceMod: ");
        __sb.Append(this.RaceMod);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

    /// <summary>
    /// Presence bits for the three optional flags. Write and ToString test these, not the flag
    /// values, to decide whether a flag is included.
    /// </summary>
    [Serializable]
    public struct Isset
    {
      public bool turboCharged;
      public bool nitroSystem;
      public bool raceMod;
    }
  }
  #endregion


  /// <summary>
  /// Virtual Good Purchased by user
  /// </summary>
  #region VirtualGood
  [Serializable]
  public class VirtualGood : Thrift.Protocol.TAbstractBase, Thrift.Protocol.TBase
  {
    /// <summary>
    /// Leaves Id and Payloads null. Read fills them from the stream, and Payloads must be set
    /// before Write.
    /// </summary>
    public VirtualGood()
    {
    }

    /// <summary>
    /// Runs the empty constructor, then assigns both arguments.
    /// </summary>
    public VirtualGood(string id, System.Collections.Generic.List<string> payloads) : this()
    {
      this.Id = id;
      this.Payloads = payloads;
    }

    public string Id { get; set; }

    public System.Collections.Generic.List<string> Payloads { get; set; }

    /// <summary>
    /// Reads field 1 as a string and field 2 as a list of strings, skipping mismatched types and
    /// unknown IDs. If either is missing after the Stop marker, the call throws INVALID_DATA.
    /// </summary>
    public void Read(Thrift.Protocol.TProtocol iprot)
    {
      bool isset_id = false;
      bool isset_payloads = false;
      iprot.ReadStructBegin();
      while (true)
      {
        Thrift.Protocol.TField field = iprot.ReadFieldBegin();
        if (field.Type == Thrift.Protocol.TType.Stop)
        { 
          break;
        }
        switch (field.ID)
        {
          case 1:
            if (field.Type == Thrift.Protocol.TType.String)
            {
              this.Id = iprot.ReadString();
              isset_id = true;
            }
            else
            { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == Thrift.Protocol.TType.List)
            {
              // A repeated field 2 replaces the earlier list. An element count of 0 still marks
              // the field present, with an empty list.
              this.Payloads = new System.Collections.Generic.List<string>();
              Thrift.Protocol.TList _list138 = iprot.ReadListBegin();
              for( int _i139 = 0; _i139 < _list138.Count; ++_i139)
              {
                string _elem140 = null;
                _elem140 = iprot.ReadString();
                this.Payloads.Add(_elem140);
              }
              iprot.ReadListEnd();
              isset_payloads = true;
            }
            else
            { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          default: 
            Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
      // Checked in field order, so if both fields are missing the exception comes from the Id
      // check. Both throws carry the same INVALID_DATA type, so that type alone does not show
      // which field was absent.
      if (!isset_id)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
      if (!isset_payloads)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
    }

    /// <summary>
    /// Writes Id as field 1 and Payloads as field 2 with no presence checks. Payloads is read for
    /// Count, so it must be non-null.
    /// </summary>
    public void Write(Thrift.Protocol.TProtocol oprot)
    {
      Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("VirtualGood");
      oprot.WriteStructBegin(struc);
      Thrift.Protocol.TField field = new Thrift.Protocol.TField();
      field.Name = "id";
      field.Type = Thrift.Protocol.TType.String;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      oprot.WriteString(Id);
      oprot.WriteFieldEnd();
      field.Name = "payloads";
      field.Type = Thrift.Protocol.TType.List;
      field.ID = 2;
      oprot.WriteFieldBegin(field);
      {
        // The header declares String elements and the count. For example, two payloads write
        // (String, 2) and then the two strings in list order.
        oprot.WriteListBegin(new Thrift.Protocol.TList(Thrift.Protocol.TType.String, this.Payloads.Count));
        foreach (string _iter141 in this.Payloads)
        {
          oprot.WriteString(_iter141);
        }
        oprot.WriteListEnd();
      }
      oprot.WriteFieldEnd();
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// A null Id or Payloads appends nothing after its label.
    /// </summary>
    public override string ToString()
    {
      System.Text.StringBuilder __sb = new System.Text.StringBuilder("VirtualGood(");
      __sb.Append(", Id: ");
      __sb.Append(this.Id);
      __sb.Append(", Payloads: ");
      __sb.Append(this.Payloads);
      __sb.Append(")");
      return __sb.ToString();
    }
  }
  #endregion


  #region Finishing Timer
  /// <summary>
  /// Pairs an I64 under field ID 1 with an I32 under ID 2. Both are required on read and always
  /// written.
  /// </summary>
  [Serializable]
  public class VisualTimer : Thrift.Protocol.TAbstractBase, Thrift.Protocol.TBase
  {
    /// <summary>
    /// Both properties are value types, so an instance built here writes 0 and 0 unless they are
    /// set.
    /// </summary>
    public VisualTimer()
    {
    }

    public VisualTimer(long unbiasedTimer, int secondsLeft) : this()
    {
      this.UnbiasedTimer = unbiasedTimer;
      this.SecondsLeft = secondsLeft;
    }

    public long UnbiasedTimer { get; set; }

    public int SecondsLeft { get; set; }

    /// <summary>
    /// A field with the right ID but the wrong width is skipped and then reported missing with
    /// INVALID_DATA. For example, secondsLeft sent as I64 fails this way.
    /// </summary>
    public void Read(Thrift.Protocol.TProtocol iprot)
    {
      bool isset_unbiasedtimer = false;
      bool isset_secondsLeft = false;
      iprot.ReadStructBegin();
      while (true)
      {
        Thrift.Protocol.TField field = iprot.ReadFieldBegin();
        if (field.Type == Thrift.Protocol.TType.Stop)
        { 
          break;
        }
        switch (field.ID)
        {
          case 1:
            if (field.Type == Thrift.Protocol.TType.I64)
            {
              this.UnbiasedTimer = iprot.ReadI64();
              isset_unbiasedtimer = true;
            }
            else
            { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == Thrift.Protocol.TType.I32)
            {
              this.SecondsLeft = iprot.ReadI32();
              isset_secondsLeft = true;
            }
            else
            { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          default: 
            Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
      // The first absent field in ID order throws; both checks run only after the struct has been
      // fully read.
      if (!isset_unbiasedtimer)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
      if (!isset_secondsLeft)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
    }

    /// <summary>
    /// Writes the fields in ID order, though Read accepts them in any order.
    /// </summary>
    public void Write(Thrift.Protocol.TProtocol oprot)
    {
      Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("VisualTimer");
      oprot.WriteStructBegin(struc);
      Thrift.Protocol.TField field = new Thrift.Protocol.TField();
      field.Name = "unbiasedTimer";
      field.Type = Thrift.Protocol.TType.I64;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      oprot.WriteI64(UnbiasedTimer);
      oprot.WriteFieldEnd();
      field.Name = "secondsLeft";
      field.Type = Thrift.Protocol.TType.I32;
      field.ID = 2;
      oprot.WriteFieldBegin(field);
      oprot.WriteI32(SecondsLeft);
      oprot.WriteFieldEnd();
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString()
    {
      System.Text.StringBuilder __sb = new System.Text.StringBuilder("VisualTimer(");
      __sb.Append(", UnbiasedTimer: ");
      __sb.Append(this.UnbiasedTimer);
      __sb.Append(", SecondsLeft: ");
      __sb.Append(this.SecondsLeft);
      __sb.Append(")");
      return __sb.ToString();
    }
  }
  #endregion

  #region WheelpaintColor
  /// <summary>
  /// Four doubles under field IDs 1 to 4 and a string under ID 5. All five are required when
  /// reading and written unconditionally.
  /// </summary>
  [Serializable]
  public class WheelPaint : Thrift.Protocol.TAbstractBase, Thrift.Protocol.TBase
  {
    public WheelPaint()
    {
    }

    /// <summary>
    /// Arguments map in order to A, R, G, B and RimId.
    /// </summary>
    public WheelPaint(double a, double r, double g, double b, string rimId) : this()
    {
      this.A = a;
      this.R = r;
      this.G = g;
      this.B = b;
      this.RimId = rimId;
    }

    public double A { get; set; }

    public double R { get; set; }

    public double G { get; set; }

    public double B { get; set; }

    public string RimId { get; set; }

    /// <summary>
    /// All five fields must arrive with their exact wire type. For example, field 1 sent as I32 is
    /// skipped, isset_a stays false, and the call throws INVALID_DATA after the Stop marker.
    /// </summary>
    public void Read(Thrift.Protocol.TProtocol iprot)
    {
      bool isset_a = false;
      bool isset_r = false;
      bool isset_g = false;
      bool isset_b = false;
      bool isset_rimId = false;
      iprot.ReadStructBegin();
      while (true)
      {
        Thrift.Protocol.TField field = iprot.ReadFieldBegin();
        if (field.Type == Thrift.Protocol.TType.Stop)
        { 
          break;
        }
        switch (field.ID)
        {
          case 1:
            if (field.Type == Thrift.Protocol.TType.Double)
            {
              this.A = iprot.ReadDouble();
              isset_a = true;
            }
            else
            { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == Thrift.Protocol.TType.Double)
            {
              this.R = iprot.ReadDouble();
              isset_r = true;
            }
            else
            { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == Thrift.Protocol.TType.Double)
            {
              this.G = iprot.ReadDouble();
              isset_g = true;
            }
            else
            { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 4:
            if (field.Type == Thrift.Protocol.TType.Double)
            {
              this.B = iprot.ReadDouble();
              isset_b = true;
            }
            else
            { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 5:
            if (field.Type == Thrift.Protocol.TType.String)
            {
              this.RimId = iprot.ReadString();
              isset_rimId = true;
            }
            else
            { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          default: 
            Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
      // Missing fields are reported in ID order, and the first absent one throws.
      if (!isset_a)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
      if (!isset_r)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
      if (!isset_g)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
      if (!isset_b)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
      if (!isset_rimId)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
    }

    /// <summary>
    /// No range check is applied to the doubles, so any value is written as it stands. RimId is
    /// written as field 5 without a null check.
    /// </summary>
    public void Write(Thrift.Protocol.TProtocol oprot)
    {
      Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("WheelPaint");
      oprot.WriteStructBegin(struc);
      Thrift.Protocol.TField field = new Thrift.Protocol.TField();
      field.Name = "a";
      field.Type = Thrift.Protocol.TType.Double;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      oprot.WriteDouble(A);
      oprot.WriteFieldEnd();
      field.Name = "r";
      field.Type = Thrift.Protocol.TType.Double;
      field.ID = 2;
      oprot.WriteFieldBegin(field);
      oprot.WriteDouble(R);
      oprot.WriteFieldEnd();
      field.Name = "g";
      field.Type = Thrift.Protocol.TType.Double;
      field.ID = 3;
      oprot.WriteFieldBegin(field);
      oprot.WriteDouble(G);
      oprot.WriteFieldEnd();
      field.Name = "b";
      field.Type = Thrift.Protocol.TType.Double;
      field.ID = 4;
      oprot.WriteFieldBegin(field);
      oprot.WriteDouble(B);
      oprot.WriteFieldEnd();
      field.Name = "rimId";
      field.Type = Thrift.Protocol.TType.String;
      field.ID = 5;
      oprot.WriteFieldBegin(field);
      oprot.WriteString(RimId);
      oprot.WriteFieldEnd();
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// Doubles are appended with the current culture's number formatting, so the decimal separator
    /// can differ between machines.
    /// </summary>
    public override string ToString()
    {
      System.Text.StringBuilder __sb = new System.Text.StringBuilder("WheelPaint(");
      __sb.Append(", A: ");
      __sb.Append(this.A);
      __sb.Append(", R: ");
      __sb.Append(this.R);
      __sb.Append(", G: ");
      __sb.Append(this.G);
      __sb.Append(", B: ");
      __sb.Append(this.B);
      __sb.Append(", RimId: ");
      __sb.Append(this.RimId);
      __sb.Append(")");
      return __sb.ToString();
    }
  }
  #endregion

	#region Workshop info
	/// <summary>
	/// Combines a nested UpgradeCard as field 1, an I64 as field 2 and an I32 as field 3. All three
	/// are required on read.
	/// </summary>
	[Serializable]
  public class WorkshopInfo : Thrift.Protocol.TAbstractBase, Thrift.Protocol.TBase
  {
    public WorkshopInfo()
    {
    }

    /// <summary>
    /// Runs the empty constructor, then assigns the card, time and class arguments.
    /// </summary>
    public WorkshopInfo(NetworkModel.UpgradeCard upgradingElement, long doneTime, int carClass) : this()
    {
      this.UpgradingElement = upgradingElement;
      this.DoneTime = doneTime;
      this.CarClass = carClass;
    }

    public NetworkModel.UpgradeCard UpgradingElement { get; set; }

    public long DoneTime { get; set; }

    public int CarClass { get; set; }

    /// <summary>
    /// Field 1 must arrive as a Struct and is decoded by a fresh UpgradeCard's own Read, which
    /// consumes the nested struct before this loop continues. Mismatched types and unknown IDs are
    /// skipped.
    /// </summary>
    public void Read(Thrift.Protocol.TProtocol iprot)
    {
      bool isset_upgradingElement = false;
      bool isset_doneTime = false;
      bool isset_carClass = false;
      iprot.ReadStructBegin();
      while (true)
      {
        Thrift.Protocol.TField field = iprot.ReadFieldBegin();
        if (field.Type == Thrift.Protocol.TType.Stop)
        { 
          break;
        }
        switch (field.ID)
        {
          case 1:
            if (field.Type == Thrift.Protocol.TType.Struct)
            {
              this.UpgradingElement = new NetworkModel.UpgradeCard();
              this.UpgradingElement.Read(iprot);
              isset_upgradingElement = true;
            }
            else
            { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == Thrift.Protocol.TType.I64)
            {
              this.DoneTime = iprot.ReadI64();
              isset_doneTime = true;
            }
            else
            { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == Thrift.Protocol.TType.I32)
            {
              this.CarClass = iprot.ReadI32();
              isset_carClass = true;
            }
            else
            { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          default: 
            Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
      // Presence is checked after the struct ends. A missing card, time or class each throws
      // INVALID_DATA, checked in that order.
      if (!isset_upgradingElement)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
      if (!isset_doneTime)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
      if (!isset_carClass)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
    }

    /// <summary>
    /// UpgradingElement is dereferenced to call its Write, so it must be set. DoneTime and CarClass
    /// are value types and always have a value to write.
    /// </summary>
    public void Write(Thrift.Protocol.TProtocol oprot)
    {
      Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("WorkshopInfo");
      oprot.WriteStructBegin(struc);
      Thrift.Protocol.TField field = new Thrift.Protocol.TField();
      field.Name = "upgradingElement";
      field.Type = Thrift.Protocol.TType.Struct;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      // The nested card encodes itself between this field's begin and end calls.
      UpgradingElement.Write(oprot);
      oprot.WriteFieldEnd();
      field.Name = "doneTime";
      field.Type = Thrift.Protocol.TType.I64;
      field.ID = 2;
      oprot.WriteFieldBegin(field);
      oprot.WriteI64(DoneTime);
      oprot.WriteFieldEnd();
      field.Name = "carClass";
      field.Type = Thrift.Protocol.TType.I32;
      field.ID = 3;
      oprot.WriteFieldBegin(field);
      oprot.WriteI32(CarClass);
      oprot.WriteFieldEnd();
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// The nested card is null-checked here and shown as &lt;null&gt;; otherwise its own ToString
    /// text is embedded.
    /// </summary>
    public override string ToString()
    {
      System.Text.StringBuilder __sb = new System.Text.StringBuilder("WorkshopInfo(");
      __sb.Append(", UpgradingElement: ");
      __sb.Append(this.UpgradingElement== null ? "<null>" : this.UpgradingElement.ToString());
      __sb.Append(", DoneTime: ");
      __sb.Append(this.DoneTime);
      __sb.Append(", CarClass: ");
      __sb.Append(this.CarClass);
      __sb.Append(")");
      return __sb.ToString();
    }
  }
  #endregion

}
