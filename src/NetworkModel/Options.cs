/*
 * Keeps the music and sound switches and serialises them through a Thrift protocol. Each setter
 * marks its field in __isset, and Write and ToString include a switch only when its flag is set.
 * An untouched switch is therefore left out rather than sent as false.
 */
using System;
using System.Text;
using Thrift.Protocol;

namespace NetworkModel
{

  /// <summary>
  /// Player options kept in the saved profile.
  /// </summary>
  [Serializable]
  public partial class Options : TBase
  {
    private bool _musicEnabled;
    private bool _soundEnabled;

    public bool MusicEnabled
    {
      get
      {
        return _musicEnabled;
      }
      set
      {
        __isset.musicEnabled = true;
        this._musicEnabled = value;
      }
    }

    public bool SoundEnabled
    {
      get
      {
        return _soundEnabled;
      }
      set
      {
        __isset.soundEnabled = true;
        this._soundEnabled = value;
      }
    }


    /// <summary>
    /// Flags stay false until the matching property is assigned. Reading a field assigns it, so
    /// that sets the flag too.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool musicEnabled;
      public bool soundEnabled;
    }

    public Options() {
    }

    /// <summary>
    /// Only boolean-typed fields 1 and 2 are taken, and a wrong type or unknown id is skipped. A
    /// switch missing from the stream stays unset.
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
              MusicEnabled = iprot.ReadBool();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == TType.Bool) {
              SoundEnabled = iprot.ReadBool();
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
      TStruct struc = new TStruct("Options");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // Example: with only SoundEnabled = false assigned, the output holds just field 2 with
      // false. A reader of that output sets SoundEnabled and leaves MusicEnabled unset.
      if (__isset.musicEnabled) {
        field.Name = "musicEnabled";
        field.Type = TType.Bool;
        field.ID = 1;
        oprot.WriteFieldBegin(field);
        oprot.WriteBool(MusicEnabled);
        oprot.WriteFieldEnd();
      }
      if (__isset.soundEnabled) {
        field.Name = "soundEnabled";
        field.Type = TType.Bool;
        field.ID = 2;
        oprot.WriteFieldBegin(field);
        oprot.WriteBool(SoundEnabled);
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// With no switch assigned the result is just Options(). With both assigned it reads e.g.
    /// Options(MusicEnabled: True, SoundEnabled: False).
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("Options(");
      bool __first = true;
      if (__isset.musicEnabled) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("MusicEnabled: ");
        __sb.Append(MusicEnabled);
      }
      if (__isset.soundEnabled) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("SoundEnabled: ");
        __sb.Append(SoundEnabled);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
