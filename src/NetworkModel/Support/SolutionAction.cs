/*
 * Carries one support-solution change over a Thrift protocol: a car to add, a car name to remove,
 * an upgrade, two money deltas and a lock flag, all optional. Each property setter records in
 * __isset that its field was given. Read fills the fields through those setters as they arrive.
 * Write and ToString emit only the flagged fields, so the flags decide what travels and what
 * prints. The nested CarFix and UpgradeFix values read and write themselves on the same protocol,
 * inside this struct's stream.
 */
using System;
using System.Text;
using Thrift.Protocol;

namespace NetworkModel.Support
{

  /// <summary>
  /// One change of a support solution.
  /// </summary>
  [Serializable]
  public partial class SolutionAction : TBase
  {
    /// <summary>
    /// Backing values; an int or bool left unset reads as 0 or false, which differs from a sent 0
    /// or false only through __isset.
    /// </summary>
    private CarFix _addCar;
    private string _delCar;
    private UpgradeFix _upgrade;
    private int _premiumDelta;
    private int _commonDelta;
    private bool _iLocked;

    public CarFix AddCar
    {
      get
      {
        return _addCar;
      }
      set
      {
        // Every setter marks its field as given, even for null or a default value; Write still
        // skips a null reference field.
        __isset.addCar = true;
        this._addCar = value;
      }
    }

    public string DelCar
    {
      get
      {
        return _delCar;
      }
      set
      {
        __isset.delCar = true;
        this._delCar = value;
      }
    }

    public UpgradeFix Upgrade
    {
      get
      {
        return _upgrade;
      }
      set
      {
        __isset.upgrade = true;
        this._upgrade = value;
      }
    }

    public int PremiumDelta
    {
      get
      {
        return _premiumDelta;
      }
      set
      {
        __isset.premiumDelta = true;
        this._premiumDelta = value;
      }
    }

    public int CommonDelta
    {
      get
      {
        return _commonDelta;
      }
      set
      {
        __isset.commonDelta = true;
        this._commonDelta = value;
      }
    }

    public bool ILocked
    {
      get
      {
        return _iLocked;
      }
      set
      {
        __isset.iLocked = true;
        this._iLocked = value;
      }
    }


    /// <summary>
    /// Holds one flag per field, and all are false on a new object. It is public, so a caller can
    /// clear a flag to drop a field from Write and ToString without changing its value.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool addCar;
      public bool delCar;
      public bool upgrade;
      public bool premiumDelta;
      public bool commonDelta;
      public bool iLocked;
    }

    public SolutionAction() {
    }

    /// <summary>
    /// Reads fields in any order until the Stop marker, matching first by field ID and then by wire
    /// type. Earlier values are not cleared, so fields absent from the input keep what the object
    /// held before.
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
            // A field whose ID matches but whose wire type differs is skipped whole, leaving the
            // property untouched.
            if (field.Type == TType.Struct) {
              // A fresh CarFix fills itself from the same stream, consuming exactly its nested
              // struct before the loop resumes.
              AddCar = new CarFix();
              AddCar.Read(iprot);
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == TType.String) {
              DelCar = iprot.ReadString();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == TType.Struct) {
              Upgrade = new UpgradeFix();
              Upgrade.Read(iprot);
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 4:
            if (field.Type == TType.I32) {
              PremiumDelta = iprot.ReadI32();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 5:
            if (field.Type == TType.I32) {
              CommonDelta = iprot.ReadI32();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 6:
            if (field.Type == TType.Bool) {
              ILocked = iprot.ReadBool();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          // Unknown IDs are skipped, so input from a peer with more fields still reads.
          default: 
            TProtocolUtil.Skip(iprot, field.Type);
            break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    /// <summary>
    /// Writes fields in ID order, 1 to 6, each only when its flag is set. Reference fields also
    /// need a non-null value, so setting AddCar to null writes nothing for ID 1.
    /// </summary>
    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("SolutionAction");
      oprot.WriteStructBegin(struc);
      // One TField is reused; its name, type and ID are all overwritten before every
      // WriteFieldBegin.
      TField field = new TField();
      if (AddCar != null && __isset.addCar) {
        field.Name = "addCar";
        field.Type = TType.Struct;
        field.ID = 1;
        oprot.WriteFieldBegin(field);
        AddCar.Write(oprot);
        oprot.WriteFieldEnd();
      }
      if (DelCar != null && __isset.delCar) {
        field.Name = "delCar";
        field.Type = TType.String;
        field.ID = 2;
        oprot.WriteFieldBegin(field);
        oprot.WriteString(DelCar);
        oprot.WriteFieldEnd();
      }
      if (Upgrade != null && __isset.upgrade) {
        field.Name = "upgrade";
        field.Type = TType.Struct;
        field.ID = 3;
        oprot.WriteFieldBegin(field);
        Upgrade.Write(oprot);
        oprot.WriteFieldEnd();
      }
      // Value fields depend on the flag alone: PremiumDelta set to 0 is written as 0, while one
      // never set is left out.
      if (__isset.premiumDelta) {
        field.Name = "premiumDelta";
        field.Type = TType.I32;
        field.ID = 4;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(PremiumDelta);
        oprot.WriteFieldEnd();
      }
      if (__isset.commonDelta) {
        field.Name = "commonDelta";
        field.Type = TType.I32;
        field.ID = 5;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(CommonDelta);
        oprot.WriteFieldEnd();
      }
      if (__isset.iLocked) {
        field.Name = "iLocked";
        field.Type = TType.Bool;
        field.ID = 6;
        oprot.WriteFieldBegin(field);
        oprot.WriteBool(ILocked);
        oprot.WriteFieldEnd();
      }
      // The Stop marker is what ends the reader's loop in Read.
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// Lists only the fields Write would send, in the same order, e.g. SolutionAction(DelCar: x,
    /// PremiumDelta: 5) when just those two were set.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("SolutionAction(");
      bool __first = true;
      if (AddCar != null && __isset.addCar) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("AddCar: ");
        __sb.Append(AddCar== null ? "<null>" : AddCar.ToString());
      }
      if (DelCar != null && __isset.delCar) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("DelCar: ");
        __sb.Append(DelCar);
      }
      if (Upgrade != null && __isset.upgrade) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Upgrade: ");
        __sb.Append(Upgrade== null ? "<null>" : Upgrade.ToString());
      }
      if (__isset.premiumDelta) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("PremiumDelta: ");
        __sb.Append(PremiumDelta);
      }
      if (__isset.commonDelta) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("CommonDelta: ");
        __sb.Append(CommonDelta);
      }
      if (__isset.iLocked) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("ILocked: ");
        __sb.Append(ILocked);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
