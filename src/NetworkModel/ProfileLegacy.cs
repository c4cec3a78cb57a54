/*
 * Holds a saved player profile and moves it to and from a Thrift protocol stream. Read walks the
 * incoming fields by ID until the Stop marker. It fills eight required members (IDs 1–8) and eight
 * optional ones (IDs 9–16), then throws a TProtocolException if any required one did not arrive
 * with its expected wire type. Write emits the required fields unconditionally in ID order, and
 * each optional field only when its value is non-null and its __isset flag is raised; ToString
 * follows the same rule. The optional members share state with __isset through their setters,
 * which raise the matching flag on every assignment, null included.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using
 Thrift.Transport;

namespace NetworkModel
{
  /// <summary>
  /// The wire shape is fixed by the field IDs used in Read and Write: renumbering a field makes
  /// data written under the old number fall into Read's default branch and be skipped.
  /// </summary>
  [Serializable]
  public class ProfileLegacy : TAbstractBase, TBase
  {
    /// <summary>
    /// Only the optional members have backing fields, so that their setters can raise an __isset
    /// flag; the required members are plain auto-properties with no flag.
    /// </summary>
    private Dictionary<string, TournamentStats> _tournaments;
    private TournamentInfo _currentTournament;
    private ProgressEvents _progressEvents;
    private List<BoosterInfo> _boosters;
    private Dictionary<string, string> _info;
    private string _deviceId;
    private int _langSelected;
    private string _uniqSaveId;

    public Account Account { get; set; }

    public List<Car> Cars { get; set; }

    public string CurrentCar { get; set; }

    public Inventory Inventory { get; set; }

    public Options Options { get; set; }

    public Dictionary<string, LevelStats> Stats { get; set; }

    public CareerData CareerData { get; set; }

    public string TimeStamp { get; set; }

    /// <summary>
    /// Assigning null still raises the flag; Write and ToString test for null separately, so a null
    /// Tournaments is left out even with its flag set.
    /// </summary>
    public Dictionary<string, TournamentStats> Tournaments
    {
      get
      {
        return _tournaments;
      }
      set
      {
        __isset.tournaments = true;
        this._tournaments = value;
      }
    }

    public TournamentInfo CurrentTournament
    {
      get
      {
        return _currentTournament;
      }
      set
      {
        __isset.currentTournament = true;
        this._currentTournament = value;
      }
    }

    public ProgressEvents ProgressEvents
    {
      get
      {
        return _progressEvents;
      }
      set
      {
        __isset.progressEvents = true;
        this._progressEvents = value;
      }
    }

    public List<BoosterInfo> Boosters
    {
      get
      {
        return _boosters;
      }
      set
      {
        __isset.boosters = true;
        this._boosters = value;
      }
    }

    public Dictionary<string, string> Info
    {
      get
      {
        return _info;
      }
      set
      {
        __isset.info = true;
        this._info = value;
      }
    }

    public string DeviceId
    {
      get
      {
        return _deviceId;
      }
      set
      {
        __isset.deviceId = true;
        this._deviceId = value;
      }
    }

    /// <summary>
    /// An int has no null state, so for this member the flag alone decides whether Write emits
    /// field 15.
    /// </summary>
    public int LangSelected
    {
      get
      {
        return _langSelected;
      }
      set
      {
        __isset.langSelected = true;
        this._langSelected = value;
      }
    }

    public string UniqSaveId
    {
      get
      {
        return _uniqSaveId;
      }
      set
      {
        __isset.uniqSaveId = true;
        this._uniqSaveId = value;
      }
    }


    /// <summary>
    /// Public and mutable, so clearing a flag by hand drops that optional field from Write and
    /// ToString without touching the stored value. Read never clears flags, so an object read twice
    /// keeps the flags raised by the first read or by earlier assignments.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset
    {
      public bool tournaments;
      public bool currentTournament;
      public bool progressEvents;
      public bool boosters;
      public bool info;
      public bool deviceId;
      public bool langSelected;
      public bool uniqSaveId;
    }

    /// <summary>
    /// LangSelected starts at 0 with its flag already true, so a fresh profile writes field 15 with
    /// value 0 even if LangSelected is never assigned; every other optional flag starts false.
    /// </summary>
    public ProfileLegacy() {
      this._langSelected = 0;
      this.__isset.langSelected = true;
    }

    /// <summary>
    /// Takes only the eight required members, which Read insists on and Write writes without
    /// checks; the chained this() still leaves LangSelected flagged.
    /// </summary>
    public ProfileLegacy(Account account, List<Car> cars, string currentCar, Inventory inventory, Options options, Dictionary<string, LevelStats> stats, CareerData careerData, string timeStamp) : this() {
      this.Account = account;
      this.Cars = cars;
      this.CurrentCar = currentCar;
      this.Inventory = inventory;
      this.Options = options;
      this.Stats = stats;
      this.CareerData = careerData;
      this.TimeStamp = timeStamp;
    }

    /// <summary>
    /// Expects the protocol to be positioned at the start of a ProfileLegacy struct. Fields may
    /// come in any order, and a repeated ID replaces the value read earlier. The local isset_ flags
    /// track only the required fields; optional ones raise their __isset flag through the property
    /// setters instead.
    /// </summary>
    public void Read (TProtocol iprot)      {
      bool isset_account = false;
      bool isset_cars = false;
      bool isset_currentCar = false;
      bool isset_inventory = false;
      bool isset_options = false;
      bool isset_stats = false;
      bool isset_careerData = false;
      bool isset_timeStamp = false;
      TField field;
      iprot.ReadStructBegin();
      while (true)
      {
        field = iprot.ReadFieldBegin();
        // Stop ends the struct's field list; it has no ReadFieldEnd, which is why the loop breaks
        // before reaching it.
        if (field.Type == TType.Stop) { 
          break;
        }
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.Struct) {
              Account = new Account();
              Account.Read(iprot);
              isset_account = true;
            } else { 
              // A known ID with the wrong wire type is skipped, so a required field sent with a
              // mismatched type still fails the check after the loop.
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == TType.List) {
              {
                // A new list is built on each occurrence of field 2, so a repeated field replaces
                // the earlier cars rather than appending to them.
                Cars = new List<Car>();
                TList _list32 = iprot.ReadListBegin();
                // Reads exactly the announced count of Car structs; a count of 0 yields an empty,
                // non-null list, which still satisfies the required check.
                for( int _i33 = 0; _i33 < _list32.Count; ++_i33)
                {
                  Car _elem34 = new Car();
                  _elem34.Read(iprot);
                  Cars.Add(_elem34);
                }
                iprot.ReadListEnd();
              }
              isset_cars = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == TType.String) {
              CurrentCar = iprot.ReadString();
              isset_currentCar = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 4:
            if (field.Type == TType.Struct) {
              Inventory = new Inventory();
              Inventory.Read(iprot);
              isset_inventory = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 5:
            if (field.Type == TType.Struct) {
              Options = new Options();
              Options.Read(iprot);
              isset_options = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 6:
            if (field.Type == TType.Map) {
              {
                Stats = new Dictionary<string, LevelStats>();
                TMap _map35 = iprot.ReadMapBegin();
                for( int _i36 = 0; _i36 < _map35.Count; ++_i36)
                {
                  string _key37;
                  LevelStats _val38;
                  _key37 = iprot.ReadString();
                  _val38 = new LevelStats();
                  _val38.Read(iprot);
                  // Indexer assignment rather than Add, so a duplicate key in the stream
                  // overwrites the earlier entry instead of throwing; for keys a, b, a the map
                  // ends with two entries and the second value for a.
                  Stats[_key37] = _val38;
                }
                iprot.ReadMapEnd();
              }
              isset_stats = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 7:
            if (field.Type == TType.Struct) {
              CareerData = new CareerData();
              CareerData.Read(iprot);
              isset_careerData = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 8:
            if (field.Type == TType.String) {
              TimeStamp = iprot.ReadString();
              isset_timeStamp = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 9:
            if (field.Type == TType.Map) {
              {
                // No local flag is set for optional fields; going through the Tournaments property
                // raises __isset.tournaments.
                Tournaments = new Dictionary<string, TournamentStats>();
                TMap _map39 = iprot.ReadMapBegin();
                for( int _i40 = 0; _i40 < _map39.Count; ++_i40)
                {
                  string _key41;
                  TournamentStats _val42;
                  _key41 = iprot.ReadString();
                  _val42 = new TournamentStats();
                  _val42.Read(iprot);
                  Tournaments[_key41] = _val42;
                }
                iprot.ReadMapEnd();
              }
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 10:
            if (field.Type == TType.Struct) {
              CurrentTournament = new TournamentInfo();
              CurrentTournament.Read(iprot);
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 11:
            if (field.Type == TType.Struct) {
              ProgressEvents = new ProgressEvents();
              ProgressEvents.Read(iprot);
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 12:
            if (field.Type == TType.List) {
              {
                Boosters = new List<BoosterInfo>();
                TList _list43 = iprot.ReadListBegin();
                for( int _i44 = 0; _i44 < _list43.Count; ++_i44)
                {
                  BoosterInfo _elem45 = new BoosterInfo();
                  _elem45.Read(iprot);
                  Boosters.Add(_elem45);
                }
                iprot.ReadListEnd();
              }
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 13:
            if (field.Type == TType.Map) {
              {
                // Both key and value are plain strings here, so each entry costs two ReadString
                // calls and no nested struct read.
                Info = new Dictionary<string, string>();
                TMap _map46 = iprot.ReadMapBegin();
                for( int _i47 = 0; _i47 < _map46.Count; ++_i47)
                {
                  string _key48;
                  string _val49;
                  _key48 = iprot.ReadString();
                  _val49 = iprot.ReadString();
                  Info[_key48] = _val49;
                }
                iprot.ReadMapEnd();
              }
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 14:
            if (field.Type == TType.String) {
              DeviceId = iprot.ReadString();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 15:
            if (field.Type == TType.I32) {
              // Only an I32 wire type is accepted; otherwise LangSelected keeps the value it had,
              // which is 0 on a new object.
              LangSelected = iprot.ReadI32();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 16:
            if (field.Type == TType.String) {
              UniqSaveId = iprot.ReadString();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          default: 
            // IDs outside 1–16 are skipped whole, nested content included, so the next
            // ReadFieldBegin starts on a field boundary.
            TProtocolUtil.Skip(iprot, field.Type);
            break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
      // These checks run only after ReadStructEnd, so the struct is fully consumed even when one
      // fails, and members read before the failure stay assigned on this object.
      if (!isset_account)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_cars)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_currentCar)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_inventory)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_options)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_stats)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_careerData)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_timeStamp)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
    }

    /// <summary>
    /// Required members are written without null checks, so Account, Cars, Inventory, Options,
    /// Stats and CareerData must be set before the call; CurrentCar and TimeStamp go to WriteString
    /// as they are.
    /// </summary>
    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("ProfileLegacy");
      oprot.WriteStructBegin(struc);
      // One TField is reused for every field; Name, Type and ID are overwritten before each
      // WriteFieldBegin.
      TField field = new TField();
      field.Name = "account";
      field.Type = TType.Struct;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      Account.Write(oprot);
      oprot.WriteFieldEnd();
      field.Name = "cars";
      field.Type = TType.List;
      field.ID = 2;
      oprot.WriteFieldBegin(field);
      {
        oprot.WriteListBegin(new TList(TType.Struct, Cars.Count));
        foreach (Car _iter50 in Cars)
        {
          _iter50.Write(oprot);
        }
        oprot.WriteListEnd();
      }
      oprot.WriteFieldEnd();
      field.Name = "currentCar";
      field.Type = TType.String;
      field.ID = 3;
      oprot.WriteFieldBegin(field);
      oprot.WriteString(CurrentCar);
      oprot.WriteFieldEnd();
      field.Name = "inventory";
      field.Type = TType.Struct;
      field.ID = 4;
      oprot.WriteFieldBegin(field);
      Inventory.Write(oprot);
      oprot.WriteFieldEnd();
      field.Name = "options";
      field.Type = TType.Struct;
      field.ID = 5;
      oprot.WriteFieldBegin(field);
      Options.Write(oprot);
      oprot.WriteFieldEnd();
      field.Name = "stats";
      field.Type = TType.Map;
      field.ID = 6;
      oprot.WriteFieldBegin(field);
      {
        // The header announces Stats.Count pairs of String key and Struct value, and the loop must
        // write exactly that many, so Stats must not change while Write runs.
        oprot.WriteMapBegin(new TMap(TType.String, TType.Struct, Stats.Count));
        foreach (string _iter51 in Stats.Keys)
        {
          oprot.WriteString(_iter51);
          Stats[_iter51].Write(oprot);
        }
        oprot.WriteMapEnd();
      }
      oprot.WriteFieldEnd();
      field.Name = "careerData";
      field.Type = TType.Struct;
      field.ID = 7;
      oprot.WriteFieldBegin(field);
      CareerData.Write(oprot);
      oprot.WriteFieldEnd();
      field.Name = "timeStamp";
      field.Type = TType.String;
      field.ID = 8;
      oprot.WriteFieldBegin(field);
      oprot.WriteString(TimeStamp);
      oprot.WriteFieldEnd();
      // An optional field needs both a non-null value and its flag; a Tournaments assigned null,
      // or never assigned, writes nothing for ID 9.
      if (Tournaments != null && __isset.tournaments) {
        field.Name = "tournaments";
        field.Type = TType.Map;
        field.ID = 9;
        oprot.WriteFieldBegin(field);
        {
          oprot.WriteMapBegin(new TMap(TType.String, TType.Struct, Tournaments.Count));
          foreach (string _iter52 in Tournaments.Keys)
          {
            oprot.WriteString(_iter52);
            Tournaments[_iter52].Write(oprot);
          }
          oprot.WriteMapEnd();
        }
        oprot.WriteFieldEnd();
      }
      if (CurrentTournament != null && __isset.currentTournament) {
        field.Name = "currentTournament";
        field.Type = TType.Struct;
        field.ID = 10;
        oprot.WriteFieldBegin(field);
        CurrentTournament.Write(oprot);
        oprot.WriteFieldEnd();
      }
      if (ProgressEvents != null && __isset.progressEvents) {
        field.Name = "progressEvents";
        field.Type = TType.Struct;
        field.ID = 11;
        oprot.WriteFieldBegin(field);
        ProgressEvents.Write(oprot);
        oprot.WriteFieldEnd();
      }
      if (Boosters != null && __isset.boosters) {
        field.Name = "boosters";
        field.Type = TType.List;
        field.ID = 12;
        oprot.WriteFieldBegin(field);
        {
          oprot.WriteListBegin(new TList(TType.Struct, Boosters.Count));
          foreach (BoosterInfo _iter53 in Boosters)
          {
            _iter53.Write(oprot);
          }
          oprot.WriteListEnd();
        }
        oprot.WriteFieldEnd();
      }
      if (Info != null && __isset.info) {
        field.Name = "info";
        field.Type = TType.Map;
        field.ID = 13;
        oprot.WriteFieldBegin(field);
        {
          oprot.WriteMapBegin(new TMap(TType.String, TType.String, Info.Count));
          foreach (string _iter54 in Info.Keys)
          {
            oprot.WriteString(_iter54);
            oprot.WriteString(Info[_iter54]);
          }
          oprot.WriteMapEnd();
        }
        oprot.WriteFieldEnd();
      }
      if (DeviceId != null && __isset.deviceId) {
        field.Name = "deviceId";
        field.Type = TType.String;
        field.ID = 14;
        oprot.WriteFieldBegin(field);
        oprot.WriteString(DeviceId);
        oprot.WriteFieldEnd();
      }
      // No null test here, only the flag, which is true from construction; field 15 is therefore
      // written unless the flag is cleared by hand.
      if (__isset.langSelected) {
        field.Name = "langSelected";
        field.Type = TType.I32;
        field.ID = 15;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(LangSelected);
        oprot.WriteFieldEnd();
      }
      if (UniqSaveId != null && __isset.uniqSaveId) {
        field.Name = "uniqSaveId";
        field.Type = TType.String;
        field.ID = 16;
        oprot.WriteFieldBegin(field);
        oprot.WriteString(UniqSaveId);
        oprot.WriteFieldEnd();
      }
      // The Stop marker is what ends Read's loop; without it a reader would go on taking the
      // following bytes as fields.
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// Collections are passed to Append as objects, so their own ToString is used, which for List
    /// and Dictionary gives the type name rather than the entries.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("ProfileLegacy(");
      __sb.Append(", Account: ");
      __sb.Append(Account== null ? "<null>" : Account.ToString());
      __sb.Append(", Cars: ");
      __sb.Append(Cars);
      __sb.Append(", CurrentCar: ");
      __sb.Append(CurrentCar);
      __sb.Append(", Inventory: ");
      __sb.Append(Inventory== null ? "<null>" : Inventory.ToString());
      __sb.Append(", Options: ");
      __sb.Append(Options== null ? "<null>" : Options.ToString());
      __sb.Append(", Stats: ");
      __sb.Append(Stats);
      __sb.Append(", CareerData: ");
      __sb.Append(CareerData== null ? "<null>" : CareerData.ToString());
      __sb.Append(", TimeStamp: ");
      __sb.Append(TimeStamp);
      // Optional members appear only under the same null-and-flag test Write uses, so the text
      // lists just the optional fields Write would send.
      if (Tournaments != null && __isset.tournaments) {
        __sb.Append(", Tournaments: ");
        __sb.Append(Tournaments);
      }
      if (CurrentTournament != null && __isset.currentTournament) {
        __sb.Append(", CurrentTournament: ");
        __sb.Append(CurrentTournament== null ? "<null>" : CurrentTournament.ToString());
      }
      if (ProgressEvents != null && __isset.progressEvents) {
        __sb.Append(", ProgressEvents: ");
        __sb.Append(ProgressEvents== null ? "<null>" : ProgressEvents.ToString());
      }
      if (Boosters != null && __isset.boosters) {
        __sb.Append(", Boosters: ");
        __sb.Append(Boosters);
      }
      if (Info != null && __isset.info) {
        __sb.Append(", Info: ");
        __sb.Append(Info);
      }
      if (DeviceId != null && __isset.deviceId) {
        __sb.Append(", DeviceId: ");
        __sb.Append(DeviceId);
      }
      if (__isset.langSelected) {
        __sb.Append(", LangSelected: ");
        __sb.Append(LangSelected);
      }
      if (UniqSaveId != null && __isset.uniqSaveId) {
        __sb.Append(", UniqSaveId: ");
        __sb.Append(UniqSaveId);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
