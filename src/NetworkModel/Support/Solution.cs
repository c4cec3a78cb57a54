/*
 * Carries five optional values over a Thrift protocol: a request uid, a message, a forced flag, a
 * nested GoogleSave and a list of SolutionAction items. Each setter marks its __isset flag, and
 * Read assigns through the setters. Write and ToString emit only flagged fields, and reference
 * fields must also be non-null. The nested save and every list item read and write themselves on
 * the same protocol. There are no required checks, so a reader may end up with Profile, Actions,
 * both or neither, and callers must check which are present.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Thrift.Protocol;

namespace NetworkModel.Support
{

  /// <summary>
  /// Answer of support to a request: a whole profile to restore or a list of changes.
  /// </summary>
  [Serializable]
  public partial class Solution : TBase
  {
    private string _requestUid;
    private string _message;
    private bool _forced;
    private GoogleSave _profile;
    private List<SolutionAction> _actions;

    public string RequestUid
    {
      get
      {
        return _requestUid;
      }
      set
      {
        __isset.requestUid = true;
        this._requestUid = value;
      }
    }

    public string Message
    {
      get
      {
        return _message;
      }
      set
      {
        __isset.message = true;
        this._message = value;
      }
    }

    public bool Forced
    {
      get
      {
        return _forced;
      }
      set
      {
        __isset.forced = true;
        this._forced = value;
      }
    }

    public GoogleSave Profile
    {
      get
      {
        return _profile;
      }
      set
      {
        __isset.profile = true;
        this._profile = value;
      }
    }

    public List<SolutionAction> Actions
    {
      get
      {
        return _actions;
      }
      set
      {
        // Only assigning the list sets the flag. Adding items to the existing list later does not
        // affect presence.
        __isset.actions = true;
        this._actions = value;
      }
    }


    /// <summary>
    /// The flags default to false. Clearing one excludes that field from Write without touching its
    /// value.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool requestUid;
      public bool message;
      public bool forced;
      public bool profile;
      public bool actions;
    }

    public Solution() {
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
            if (field.Type == TType.String) {
              RequestUid = iprot.ReadString();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == TType.String) {
              Message = iprot.ReadString();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == TType.Bool) {
              Forced = iprot.ReadBool();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 4:
            if (field.Type == TType.Struct) {
              // A new GoogleSave replaces any earlier one and reads its nested struct.
              Profile = new GoogleSave();
              Profile.Read(iprot);
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 5:
            if (field.Type == TType.List) {
              {
                // A new list is built on each occurrence of field 5. An empty list on the wire
                // produces a non-null empty list with the flag set, which Write later emits as a
                // zero-length list.
                Actions = new List<SolutionAction>();
                TList _list0 = iprot.ReadListBegin();
                // The loop count comes from the list header, with one SolutionAction read per
                // element.
                for( int _i1 = 0; _i1 < _list0.Count; ++_i1)
                {
                  SolutionAction _elem2;
                  _elem2 = new SolutionAction();
                  _elem2.Read(iprot);
                  Actions.Add(_elem2);
                }
                iprot.ReadListEnd();
              }
            } else { 
              // On a type mismatch the field is skipped, and Actions keeps its previous value and
              // flag.
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          default: 
            TProtocolUtil.Skip(iprot, field.Type);
            break;
        }
        iprot.ReadFieldEnd();
      }
      // Nothing here enforces that Profile or Actions arrived.
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("Solution");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // String fields are written only when they are both flagged and non-null.
      if (RequestUid != null && __isset.requestUid) {
        field.Name = "requestUid";
        field.Type = TType.String;
        field.ID = 1;
        oprot.WriteFieldBegin(field);
        oprot.WriteString(RequestUid);
        oprot.WriteFieldEnd();
      }
      if (Message != null && __isset.message) {
        field.Name = "message";
        field.Type = TType.String;
        field.ID = 2;
        oprot.WriteFieldBegin(field);
        oprot.WriteString(Message);
        oprot.WriteFieldEnd();
      }
      // Forced needs only its flag, so an explicit false is still sent.
      if (__isset.forced) {
        field.Name = "forced";
        field.Type = TType.Bool;
        field.ID = 3;
        oprot.WriteFieldBegin(field);
        oprot.WriteBool(Forced);
        oprot.WriteFieldEnd();
      }
      if (Profile != null && __isset.profile) {
        field.Name = "profile";
        field.Type = TType.Struct;
        field.ID = 4;
        oprot.WriteFieldBegin(field);
        Profile.Write(oprot);
        oprot.WriteFieldEnd();
      }
      if (Actions != null && __isset.actions) {
        field.Name = "actions";
        field.Type = TType.List;
        field.ID = 5;
        oprot.WriteFieldBegin(field);
        {
          // The header declares struct elements and the list's current count, matching Read's
          // loop.
          oprot.WriteListBegin(new TList(TType.Struct, Actions.Count));
          foreach (SolutionAction _iter3 in Actions)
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
      StringBuilder __sb = new StringBuilder("Solution(");
      bool __first = true;
      if (RequestUid != null && __isset.requestUid) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("RequestUid: ");
        __sb.Append(RequestUid);
      }
      if (Message != null && __isset.message) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Message: ");
        __sb.Append(Message);
      }
      if (__isset.forced) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Forced: ");
        __sb.Append(Forced);
      }
      if (Profile != null && __isset.profile) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Profile: ");
        __sb.Append(Profile== null ? "<null>" : Profile.ToString());
      }
      if (Actions != null && __isset.actions) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Actions: ");
        // The list is appended through its own ToString, not item by item.
        __sb.Append(Actions);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
