/*
 * Carries one user action record: a string id, three 32-bit integers and an optional list of
 * strings. It moves the record through a Thrift TProtocol. The first four fields are required:
 * Write always emits them and Read throws if any is absent. The list is optional and is tracked by
 * the public __isset flag, which the Params setter raises. Write and ToString include the list
 * only when that flag is set and the list is non-null. Read fills the list through the same
 * setter, so on a fresh instance the flag ends up set exactly when field 5 arrived as a list.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Collections.Generic;

namespace com.selsario.analytics {
  /// <summary>
  /// Структура данных, хранящая действия пользователя.
  /// </summary>
  [Serializable]
  public class UserAction : Thrift.Protocol.TAbstractBase, Thrift.Protocol.TBase
  {
    /// <summary>
    /// Backing store for Params, so assignments made through the property also mark the field as
    /// set.
    /// </summary>
    private List<string> _params;

    /// <summary>
    /// Presence flags for optional fields. Only params is optional here; the required fields have
    /// no flag.
    /// </summary>
    [Serializable]
    public struct Isset {
      public bool @params;
    }
    public Isset __isset;

    public UserAction() {
    }

    /// <summary>
    /// Sets only the four required fields. Params stays null and unflagged, so Write omits field 5
    /// until Params is assigned.
    /// </summary>
    public UserAction(string uid, int action, int ingame_time, int session) : this() {
      this.Uid = uid;
      this.Action = action;
      this.Ingame_time = ingame_time;
      this.Session = session;
    }

    public string Uid { get; set; }

    public int Action { get; set; }

    public int Ingame_time { get; set; }

    public int Session { get; set; }

    public List<string> Params
    {
      get {
        return _params;
      }
      // Assigning null still sets the flag; Write and ToString also test for null, so a null list
      // is never written.
      set {
        __isset.@params = true;
        this._params = value;
      }
    }

    public void Read (Thrift.Protocol.TProtocol iprot)
    {
      // Only required fields need local flags; presence of params is recorded by its setter.
      bool isset_uid = false;
      bool isset_action = false;
      bool isset_ingame_time = false;
      bool isset_session = false;
      iprot.ReadStructBegin();
      while (true)
      {
        Thrift.Protocol.TField field = iprot.ReadFieldBegin();
        if (field.Type == Thrift.Protocol.TType.Stop) { 
          break;
        }
        switch (field.ID)
        {
          case 1:
            if (field.Type == Thrift.Protocol.TType.String) {
              Uid = iprot.ReadString();
              isset_uid = true;
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == Thrift.Protocol.TType.I32) {
              Action = iprot.ReadI32();
              isset_action = true;
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == Thrift.Protocol.TType.I32) {
              Ingame_time = iprot.ReadI32();
              isset_ingame_time = true;
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 4:
            if (field.Type == Thrift.Protocol.TType.I32) {
              Session = iprot.ReadI32();
              isset_session = true;
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 5:
            // Field 5 must arrive with the List wire type; each element is then read as a string.
            if (field.Type == Thrift.Protocol.TType.List) {
              {
                // A new list replaces any earlier one, so if field 5 appears twice only the last
                // list is kept.
                Params = new List<string>();
                Thrift.Protocol.TList _list4 = iprot.ReadListBegin();
                // Reads exactly the count declared in the list header. A count of zero yields an
                // empty but flagged list, which Write later emits as an empty list.
                for( int _i5 = 0; _i5 < _list4.Count; ++_i5)
                {
                  string _elem6;
                  _elem6 = iprot.ReadString();
                  Params.Add(_elem6);
                }
                iprot.ReadListEnd();
              }
            } else { 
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
      // A missing uid, action, ingame_time or session raises the same INVALID_DATA error, so the
      // exception does not say which field was absent.
      if (!isset_uid)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
      if (!isset_action)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
      if (!isset_ingame_time)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
      if (!isset_session)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
    }

    /// <summary>
    /// Fields go out in ID order 1 to 5; Read does not rely on this order because it dispatches by
    /// ID.
    /// </summary>
    public void Write(Thrift.Protocol.TProtocol oprot) {
      Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("UserAction");
      oprot.WriteStructBegin(struc);
      Thrift.Protocol.TField field = new Thrift.Protocol.TField();
      field.Name = "uid";
      field.Type = Thrift.Protocol.TType.String;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      oprot.WriteString(Uid);
      oprot.WriteFieldEnd();
      field.Name = "action";
      field.Type = Thrift.Protocol.TType.I32;
      field.ID = 2;
      oprot.WriteFieldBegin(field);
      oprot.WriteI32(Action);
      oprot.WriteFieldEnd();
      field.Name = "ingame_time";
      field.Type = Thrift.Protocol.TType.I32;
      field.ID = 3;
      oprot.WriteFieldBegin(field);
      oprot.WriteI32(Ingame_time);
      oprot.WriteFieldEnd();
      field.Name = "session";
      field.Type = Thrift.Protocol.TType.I32;
      field.ID = 4;
      oprot.WriteFieldBegin(field);
      oprot.WriteI32(Session);
      oprot.WriteFieldEnd();
      // Both tests matter. With the flag alone, a null list would throw NullReferenceException at
      // Params.Count; a non-null list whose flag was cleared is left out.
      if (Params != null && __isset.@params) {
        field.Name = "params";
        field.Type = Thrift.Protocol.TType.List;
        field.ID = 5;
        oprot.WriteFieldBegin(field);
        {
          // The list header declares the element type and count before the elements, which is how
          // Read's loop knows how many strings follow.
          oprot.WriteListBegin(new Thrift.Protocol.TList(Thrift.Protocol.TType.String, Params.Count));
          foreach (string _iter7 in Params)
          {
            oprot.WriteString(_iter7);
          }
          oprot.WriteListEnd();
        }
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// Required fields always appear, and Params only under the same test Write uses. With Params
    /// unset, Uid u1, Action 2, Ingame_time 30 and Session 1 give UserAction(, Uid: u1, Action: 2,
    /// Ingame_time: 30, Session: 1).
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("UserAction(");
      __sb.Append(", Uid: ");
      __sb.Append(Uid);
      __sb.Append(", Action: ");
      __sb.Append(Action);
      __sb.Append(", Ingame_time: ");
      __sb.Append(Ingame_time);
      __sb.Append(", Session: ");
      __sb.Append(Session);
      if (Params != null && __isset.@params) {
        __sb.Append(", Params: ");
        __sb.Append(Params);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
