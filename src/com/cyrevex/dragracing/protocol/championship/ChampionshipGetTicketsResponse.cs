/*
 * Carries a list of ticket strings as Thrift field 1 of the tickets response. Setting Tickets
 * flags it in __isset. Read builds a new list from the count in the list header and assigns it
 * through the setter, and Write emits the list only when it is flagged and non-null.
 */
namespace com.cyrevex.dragracing.protocol.championship {

  [System.Serializable]
  public class ChampionshipGetTicketsResponse : Thrift.Protocol.TAbstractBase, Thrift.Protocol.TBase {
    private System.Collections.Generic.List<string> _tickets;

    [System.Serializable]
    public struct Isset {
      public bool tickets;
    }

    public ChampionshipGetTicketsResponse() {
    }

    public System.Collections.Generic.List<string> Tickets {
      get {
        return _tickets;
      }
      set {
        __isset.tickets = true;
        this._tickets = value;
      }
    }


    public Isset __isset;

    public void Read (Thrift.Protocol.TProtocol iprot) {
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
            if (field.Type == Thrift.Protocol.TType.List) {
              {
                // A fresh list replaces any existing one. With a header count of 3, exactly three
                // strings are read and added in wire order; a count of 0 leaves an empty list that
                // is still flagged.
                Tickets = new System.Collections.Generic.List<string>();
                Thrift.Protocol.TList _list213 = iprot.ReadListBegin();
                for( int _i214 = 0; _i214 < _list213.Count; ++_i214)
                {
                  string _elem215;
                  _elem215 = iprot.ReadString();
                  Tickets.Add(_elem215);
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
    }

    public void Write(Thrift.Protocol.TProtocol oprot) {
      Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("ChampionshipGetTicketsResponse");
      oprot.WriteStructBegin(struc);
      Thrift.Protocol.TField field = new Thrift.Protocol.TField();
      // An empty flagged list is still written, as a header with count 0, so the reader gets an
      // empty list rather than no field at all.
      if (Tickets != null && __isset.tickets) {
        field.Name = "tickets";
        field.Type = Thrift.Protocol.TType.List;
        field.ID = 1;
        oprot.WriteFieldBegin(field);
        {
          // Elements are written in list order with type String, which is what Read expects for
          // field 1.
          oprot.WriteListBegin(new Thrift.Protocol.TList(Thrift.Protocol.TType.String, Tickets.Count));
          foreach (string _iter216 in Tickets)
          {
            oprot.WriteString(_iter216);
          }
          oprot.WriteListEnd();
        }
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      System.Text.StringBuilder __sb = new System.Text.StringBuilder("ChampionshipGetTicketsResponse(");
      bool __first = true;
      if (Tickets != null && __isset.tickets) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("Tickets: ");
        // Append receives the List itself, so the output shows the list's type name rather than
        // the ticket strings.
        __sb.Append(Tickets);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
