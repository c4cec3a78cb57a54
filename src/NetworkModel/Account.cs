/*
 * Holds the account section as Thrift fields numbered 1 to 5, each behind a property whose setter
 * also raises a matching flag in __isset. Read fills the properties from a protocol stream through
 * those setters, so only fields present in the stream become flagged; Write and ToString then emit
 * just the flagged fields, leaving out flagged references that are null. Read never clears earlier
 * values, so reading into an object already in use merges the stream into it, and a value reaches
 * Write only if it was assigned, even to its default.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Thrift.Protocol;

namespace NetworkModel
{

  /// <summary>
  /// Account part of the saved profile: social sign-in flags, the currency conversion marker,
  /// the lock flag and the per-network social reward state keyed by network name.
  /// </summary>
  [Serializable]
  public partial class Account : TBase
  {
    /// <summary>
    /// Until assigned or read, the backing fields hold false, 0 and null; Social in particular is
    /// null, not empty, so callers must check it.
    /// </summary>
    private bool _connectToGooglePlus;
    private int _currencyConversion;
    private bool _firstTimeGooglePlayLoginTried;
    private bool _iLocked;
    private Dictionary<string, SocialData> _social;

    public bool ConnectToGooglePlus
    {
      get
      {
        return _connectToGooglePlus;
      }
      // Every setter flags its field even when the value is unchanged or the default; assigning a
      // backing field directly would leave the flag, and so Write, untouched.
      set
      {
        __isset.connectToGooglePlus = true;
        this._connectToGooglePlus = value;
      }
    }

    public int CurrencyConversion
    {
      get
      {
        return _currencyConversion;
      }
      set
      {
        __isset.currencyConversion = true;
        this._currencyConversion = value;
      }
    }

    public bool FirstTimeGooglePlayLoginTried
    {
      get
      {
        return _firstTimeGooglePlayLoginTried;
      }
      set
      {
        __isset.firstTimeGooglePlayLoginTried = true;
        this._firstTimeGooglePlayLoginTried = value;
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

    public Dictionary<string, SocialData> Social
    {
      get
      {
        return _social;
      }
      set
      {
        __isset.social = true;
        this._social = value;
      }
    }


    /// <summary>
    /// Public, so a flag can be cleared to drop a field from Write and ToString; Isset is a struct
    /// held by value, so only changes made on __isset itself take effect, not on a copy of it.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool connectToGooglePlus;
      public bool currencyConversion;
      public bool firstTimeGooglePlayLoginTried;
      public bool iLocked;
      public bool social;
    }

    public Account() {
    }

    /// <summary>
    /// Loops until the Stop marker, dispatching on field ID; a known ID sent with another wire type
    /// is skipped whole like an unknown ID, so the stream stays aligned instead of failing.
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
            if (field.Type == TType.Bool) {
              ConnectToGooglePlus = iprot.ReadBool();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == TType.I32) {
              CurrencyConversion = iprot.ReadI32();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == TType.Bool) {
              FirstTimeGooglePlayLoginTried = iprot.ReadBool();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 4:
            if (field.Type == TType.Bool) {
              ILocked = iprot.ReadBool();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 5:
            if (field.Type == TType.Map) {
              {
                // A new dictionary replaces any earlier Social before entries are added; a key
                // repeated in the stream keeps its last value because the indexer overwrites.
                Social = new Dictionary<string, SocialData>();
                TMap _map0 = iprot.ReadMapBegin();
                for( int _i1 = 0; _i1 < _map0.Count; ++_i1)
                {
                  string _key2;
                  SocialData _val3;
                  _key2 = iprot.ReadString();
                  _val3 = new SocialData();
                  // Each SocialData reads its own nested struct from the same stream, leaving the
                  // stream after it for the next key.
                  _val3.Read(iprot);
                  Social[_key2] = _val3;
                }
                iprot.ReadMapEnd();
              }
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
      TStruct struc = new TStruct("Account");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      if (__isset.connectToGooglePlus) {
        field.Name = "connectToGooglePlus";
        field.Type = TType.Bool;
        field.ID = 1;
        oprot.WriteFieldBegin(field);
        oprot.WriteBool(ConnectToGooglePlus);
        oprot.WriteFieldEnd();
      }
      if (__isset.currencyConversion) {
        field.Name = "currencyConversion";
        field.Type = TType.I32;
        field.ID = 2;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(CurrencyConversion);
        oprot.WriteFieldEnd();
      }
      if (__isset.firstTimeGooglePlayLoginTried) {
        field.Name = "firstTimeGooglePlayLoginTried";
        field.Type = TType.Bool;
        field.ID = 3;
        oprot.WriteFieldBegin(field);
        oprot.WriteBool(FirstTimeGooglePlayLoginTried);
        oprot.WriteFieldEnd();
      }
      if (__isset.iLocked) {
        field.Name = "iLocked";
        field.Type = TType.Bool;
        field.ID = 4;
        oprot.WriteFieldBegin(field);
        oprot.WriteBool(ILocked);
        oprot.WriteFieldEnd();
      }
      // A Social set to null is left out even though its flag is set, so a later Read of this
      // output sees no field 5 and keeps the target's own value.
      if (Social != null && __isset.social) {
        field.Name = "social";
        field.Type = TType.Map;
        field.ID = 5;
        oprot.WriteFieldBegin(field);
        {
          // The map header gives key type, value type and entry count before the pairs; pairs
          // follow dictionary enumeration order, which need not match insertion order.
          oprot.WriteMapBegin(new TMap(TType.String, TType.Struct, Social.Count));
          foreach (string _iter4 in Social.Keys)
          {
            oprot.WriteString(_iter4);
            Social[_iter4].Write(oprot);
          }
          oprot.WriteMapEnd();
        }
        oprot.WriteFieldEnd();
      }
      // The Stop marker closes the struct and is what ends Read's loop.
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// Lists only flagged fields, e.g. CurrencyConversion 2 and ILocked true give
    /// Account(CurrencyConversion: 2, ILocked: True); Social prints through Dictionary's own
    /// ToString, which gives its type name rather than its entries.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("Account(");
      bool __first = true;
      if (__isset.connectToGooglePlus) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("ConnectToGooglePlus: ");
        __sb.Append(ConnectToGooglePlus);
      }
      if (__isset.currencyConversion) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("CurrencyConversion: ");
        __sb.Append(CurrencyConversion);
      }
      if (__isset.firstTimeGooglePlayLoginTried) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("FirstTimeGooglePlayLoginTried: ");
        __sb.Append(FirstTimeGooglePlayLoginTried);
      }
      if (__isset.iLocked) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("ILocked: ");
        __sb.Append(ILocked);
      }
      if (Social != null && __isset.social) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Social: ");
        __sb.Append(Social);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
