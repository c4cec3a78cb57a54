/*
 * Holds a user's profile as a Thrift struct and converts it to and from a Thrift protocol stream.
 * Fields 1 to 10 and 12 to 16 are required. Read records each one in a local flag and throws a
 * TProtocolException after the struct ends if any is absent, and Write emits them unconditionally.
 * Fields 11 and 17 to 21 are optional and live in backing fields whose property setters raise a
 * matching flag in the public __isset struct; Write and ToString include such a member only when
 * its flag is raised and its value is non-null. Read and Write must keep the same field IDs and
 * wire types, so both change together when a field is added or renumbered.
 */
namespace NetworkModel
{
  using System;
  using System.Collections.Generic;
  using System.Text;
  using Thrift;
  using Thrift.Collections;
  using Thrift.Protocol;
  /// <summary>
  /// Represent profile of a user
  /// </summary>
  [Serializable]
  public class Profile : TAbstractBase, TBase
  {
    /// <summary>
    /// Backing fields for the six optional members. Each is reached through a property whose setter
    /// also raises the matching __isset flag, so assigning the field directly would leave the flag
    /// false and Write would drop the value.
    /// </summary>
    private TournamentInfo _currentTournament;
    private List<Blueprint> _blueprints;
    private List<string> _unlockedCars;
    private Dictionary<string, OfferData> _offerData;
    private com.selsario.analytics.AnalyticsStorage _analytics;
    private ServiceData _serviceData;

    /// <summary>
    /// One flag per optional member, raised by its property setter and consulted by Write and
    /// ToString. Nothing in this class lowers a flag: assigning null keeps it true, and the null
    /// test in Write then omits the member anyway.
    /// </summary>
    [Serializable]
    public struct Isset {
      public bool currentTournament;
      public bool blueprints;
      public bool unlockedCars;
      public bool offerData;
      public bool analytics;
      public bool serviceData;
    }

    /// <summary>
    /// Leaves every reference-typed member null and every optional flag false, with LangSelected
    /// set explicitly to 0. The required members must be filled in before Write, since Write
    /// dereferences them without checks.
    /// </summary>
    public Profile() {
      this.LangSelected = 0;
    }

    /// <summary>
    /// Takes the fifteen required members in field-ID order and assigns them through plain
    /// auto-properties, so no __isset flag is raised and the optional members stay null. Chaining
    /// to this() first sets LangSelected to 0, which the last assignment then overwrites.
    /// </summary>
    public Profile(ProfileVersion version, Account account, List<Car> cars, string currentCar, Inventory inventory, Options options, Dictionary<string, LevelStats> stats, CareerData careerData, string timeStamp, Dictionary<string, TournamentStats> tournaments, ProgressEvents progressEvents, List<BoosterInfo> boosters, Dictionary<string, string> info, string deviceId, int langSelected) : this() {
      this.Version = version;
      this.Account = account;
      this.Cars = cars;
      this.CurrentCar = currentCar;
      this.Inventory = inventory;
      this.Options = options;
      this.Stats = stats;
      this.CareerData = careerData;
      this.TimeStamp = timeStamp;
      this.Tournaments = tournaments;
      this.ProgressEvents = progressEvents;
      this.Boosters = boosters;
      this.Info = info;
      this.DeviceId = deviceId;
      this.LangSelected = langSelected;
    }

    /// <summary>
    /// Version of the profile used for conversion
    /// </summary>
    public ProfileVersion Version { get; set; }

    /// <summary>
    /// Required field 2; Write calls Account.Write with no null check, so this must be set before
    /// serializing.
    /// </summary>
    public Account Account { get; set; }

    /// <summary>
    /// All cars of the user
    /// </summary>
    public List<Car> Cars { get; set; }

    /// <summary>
    /// Name of the current car
    /// </summary>
    public string CurrentCar { get; set; }

    /// <summary>
    /// Inventory stuff
    /// </summary>
    public Inventory Inventory { get; set; }

    /// <summary>
    /// Required field 6, read and written as a nested struct.
    /// </summary>
    public Options Options { get; set; }

    /// <summary>
    /// Level statistics
    /// </summary>
    public Dictionary<string, LevelStats> Stats { get; set; }

    /// <summary>
    /// Required field 8, read and written as a nested struct.
    /// </summary>
    public CareerData CareerData { get; set; }

    /// <summary>
    /// Time profile was last saved
    /// </summary>
    public string TimeStamp { get; set; }

    /// <summary>
    /// Tournament stats
    /// </summary>
    public Dictionary<string, TournamentStats> Tournaments { get; set; }

    /// <summary>
    /// Tournament the user is currently in
    /// </summary>
    public TournamentInfo CurrentTournament
    {
      get {
        return _currentTournament;
      }
      // The flag is raised before the value is stored and even when the value is null; Write still
      // skips a null value because it checks both conditions.
      set {
        __isset.currentTournament = true;
        this._currentTournament = value;
      }
    }

    /// <summary>
    /// Required field 12, placed on the wire after the optional field 11.
    /// </summary>
    public ProgressEvents ProgressEvents { get; set; }

    /// <summary>
    /// Boosters available to the user
    /// </summary>
    public List<BoosterInfo> Boosters { get; set; }

    /// <summary>
    /// Miscellaneous information about the user
    /// </summary>
    public Dictionary<string, string> Info { get; set; }

    /// <summary>
    /// UDID of the unit this profile was generated from
    /// </summary>
    public string DeviceId { get; set; }

    /// <summary>
    /// Index of selected language
    /// </summary>
    public int LangSelected { get; set; }

    /// <summary>
    /// Car unlocking stuff
    /// </summary>
    public List<Blueprint> Blueprints
    {
      get {
        return _blueprints;
      }
      set {
        // Read assigns a fresh list here when field 17 arrives, so a decoded list also raises the
        // flag and is re-emitted by a later Write.
        __isset.blueprints = true;
        this._blueprints = value;
      }
    }

    /// <summary>
    /// Unlocked cars
    /// </summary>
    public List<string> UnlockedCars
    {
      get {
        return _unlockedCars;
      }
      set {
        // Holds plain strings, written as a list of strings rather than of structs.
        __isset.unlockedCars = true;
        this._unlockedCars = value;
      }
    }

    /// <summary>
    /// Data about the Offer system
    /// </summary>
    public Dictionary<string, OfferData> OfferData
    {
      get {
        return _offerData;
      }
      set {
        // Only replacing the dictionary raises the flag; adding entries to the dictionary this
        // getter returns leaves the flag as it was.
        __isset.offerData = true;
        this._offerData = value;
      }
    }

    /// <summary>
    /// Storage for analytics tracking system
    /// </summary>
    public com.selsario.analytics.AnalyticsStorage Analytics
    {
      get {
        return _analytics;
      }
      set {
        // Same flag rule as the other optional members, for field 20.
        __isset.analytics = true;
        this._analytics = value;
      }
    }

    /// <summary>
    /// Service data
    /// </summary>
    public ServiceData ServiceData
    {
      get {
        return _serviceData;
      }
      set {
        // Same flag rule as the other optional members, for field 21.
        __isset.serviceData = true;
        this._serviceData = value;
      }
    }

    /// <summary>
    /// Public and mutable. Read never resets it, so reading into a reused instance keeps the flags
    /// and values of earlier optional members that the new stream lacks.
    /// </summary>
    public Isset __isset;

    /// <summary>
    /// Decodes one Profile by reading field headers until a Stop marker, dispatching on field ID
    /// and checking the wire type before decoding. A field with an unexpected type or an unknown ID
    /// is skipped with TProtocolUtil.Skip rather than rejected. Members absent from the stream are
    /// not cleared, so values already on this instance survive the call.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      // Local flags for the fifteen required fields. They start false on every call, so presence
      // is judged for this stream alone, not by what the instance already holds.
      bool isset_version = false;
      bool isset_account = false;
      bool isset_cars = false;
      bool isset_currentCar = false;
      bool isset_inventory = false;
      bool isset_options = false;
      bool isset_stats = false;
      bool isset_careerData = false;
      bool isset_timeStamp = false;
      bool isset_tournaments = false;
      bool isset_progressEvents = false;
      bool isset_boosters = false;
      bool isset_info = false;
      bool isset_deviceId = false;
      bool isset_langSelected = false;
      TField field;
      iprot.ReadStructBegin();
      // The loop's only exit is the Stop marker, which Write emits after the last field.
      while (true)
      {
        field = iprot.ReadFieldBegin();
        if (field.Type == TType.Stop) { 
          break;
        }
        // Each case checks the wire type first; a mismatch falls through to Skip so the stream
        // stays aligned on the next field header.
        switch (field.ID)
        {
          case 1:
            // A required field sent with the wrong wire type is skipped and its flag stays false,
            // so the checks after ReadStructEnd reject the whole struct.
            if (field.Type == TType.Struct) {
              Version = new ProfileVersion();
              Version.Read(iprot);
              isset_version = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == TType.Struct) {
              Account = new Account();
              Account.Read(iprot);
              isset_account = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == TType.List) {
              {
                // A new list replaces any earlier one, so if field 3 appears twice the later
                // occurrence wins. The element count comes from the list header: for a header of
                // 3, exactly three Car structs are read in sequence.
                Cars = new List<Car>();
                TList _list0 = iprot.ReadListBegin();
                for( int _i1 = 0; _i1 < _list0.Count; ++_i1)
                {
                  Car _elem2;
                  _elem2 = new Car();
                  _elem2.Read(iprot);
                  Cars.Add(_elem2);
                }
                iprot.ReadListEnd();
              }
              isset_cars = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 4:
            if (field.Type == TType.String) {
              // Strings are read in place, with no nested struct or header to consume.
              CurrentCar = iprot.ReadString();
              isset_currentCar = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 5:
            if (field.Type == TType.Struct) {
              Inventory = new Inventory();
              Inventory.Read(iprot);
              isset_inventory = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 6:
            if (field.Type == TType.Struct) {
              Options = new Options();
              Options.Read(iprot);
              isset_options = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 7:
            if (field.Type == TType.Map) {
              {
                // Entries are stored with the indexer, so a repeated key overwrites the earlier
                // value instead of throwing as Add would. A header of 4 entries with one key
                // repeated yields a dictionary of 3.
                Stats = new Dictionary<string, LevelStats>();
                TMap _map3 = iprot.ReadMapBegin();
                for( int _i4 = 0; _i4 < _map3.Count; ++_i4)
                {
                  string _key5;
                  LevelStats _val6;
                  _key5 = iprot.ReadString();
                  _val6 = new LevelStats();
                  _val6.Read(iprot);
                  Stats[_key5] = _val6;
                }
                iprot.ReadMapEnd();
              }
              isset_stats = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 8:
            if (field.Type == TType.Struct) {
              CareerData = new CareerData();
              CareerData.Read(iprot);
              isset_careerData = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 9:
            if (field.Type == TType.String) {
              TimeStamp = iprot.ReadString();
              isset_timeStamp = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 10:
            if (field.Type == TType.Map) {
              {
                // Same map decoding as Stats: string keys, struct values, last duplicate key wins.
                Tournaments = new Dictionary<string, TournamentStats>();
                TMap _map7 = iprot.ReadMapBegin();
                for( int _i8 = 0; _i8 < _map7.Count; ++_i8)
                {
                  string _key9;
                  TournamentStats _val10;
                  _key9 = iprot.ReadString();
                  _val10 = new TournamentStats();
                  _val10.Read(iprot);
                  Tournaments[_key9] = _val10;
                }
                iprot.ReadMapEnd();
              }
              isset_tournaments = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 11:
            if (field.Type == TType.Struct) {
              // Optional, so there is no local flag; assigning through the property raises
              // __isset.currentTournament, and the getter then returns the new object for Read to
              // fill.
              CurrentTournament = new TournamentInfo();
              CurrentTournament.Read(iprot);
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 12:
            if (field.Type == TType.Struct) {
              ProgressEvents = new ProgressEvents();
              ProgressEvents.Read(iprot);
              isset_progressEvents = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 13:
            if (field.Type == TType.List) {
              {
                Boosters = new List<BoosterInfo>();
                TList _list11 = iprot.ReadListBegin();
                for( int _i12 = 0; _i12 < _list11.Count; ++_i12)
                {
                  BoosterInfo _elem13;
                  _elem13 = new BoosterInfo();
                  _elem13.Read(iprot);
                  Boosters.Add(_elem13);
                }
                iprot.ReadListEnd();
              }
              isset_boosters = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 14:
            if (field.Type == TType.Map) {
              {
                // Both keys and values are strings, so each entry is two ReadString calls in a row
                // with no nested struct.
                Info = new Dictionary<string, string>();
                TMap _map14 = iprot.ReadMapBegin();
                for( int _i15 = 0; _i15 < _map14.Count; ++_i15)
                {
                  string _key16;
                  string _val17;
                  _key16 = iprot.ReadString();
                  _val17 = iprot.ReadString();
                  Info[_key16] = _val17;
                }
                iprot.ReadMapEnd();
              }
              isset_info = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 15:
            if (field.Type == TType.String) {
              DeviceId = iprot.ReadString();
              isset_deviceId = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 16:
            if (field.Type == TType.I32) {
              // Required even though the constructor defaults it to 0: a stream without field 16
              // is rejected by the checks below.
              LangSelected = iprot.ReadI32();
              isset_langSelected = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 17:
            if (field.Type == TType.List) {
              {
                // Optional list; the property setter raises __isset.blueprints before any element
                // is read.
                Blueprints = new List<Blueprint>();
                TList _list18 = iprot.ReadListBegin();
                for( int _i19 = 0; _i19 < _list18.Count; ++_i19)
                {
                  Blueprint _elem20;
                  _elem20 = new Blueprint();
                  _elem20.Read(iprot);
                  Blueprints.Add(_elem20);
                }
                iprot.ReadListEnd();
              }
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 18:
            if (field.Type == TType.List) {
              {
                // Elements are read as bare strings, matching the string element type Write
                // declares in the list header.
                UnlockedCars = new List<string>();
                TList _list21 = iprot.ReadListBegin();
                for( int _i22 = 0; _i22 < _list21.Count; ++_i22)
                {
                  string _elem23;
                  _elem23 = iprot.ReadString();
                  UnlockedCars.Add(_elem23);
                }
                iprot.ReadListEnd();
              }
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 19:
            if (field.Type == TType.Map) {
              {
                // Inside this block OfferData names the property, so the indexer below fills the
                // dictionary just assigned to it.
                OfferData = new Dictionary<string, OfferData>();
                TMap _map24 = iprot.ReadMapBegin();
                for( int _i25 = 0; _i25 < _map24.Count; ++_i25)
                {
                  string _key26;
                  OfferData _val27;
                  _key26 = iprot.ReadString();
                  _val27 = new OfferData();
                  _val27.Read(iprot);
                  OfferData[_key26] = _val27;
                }
                iprot.ReadMapEnd();
              }
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 20:
            if (field.Type == TType.Struct) {
              // Optional struct assigned through its property, which raises __isset.analytics.
              Analytics = new com.selsario.analytics.AnalyticsStorage();
              Analytics.Read(iprot);
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 21:
            if (field.Type == TType.Struct) {
              // Optional struct assigned through its property, which raises __isset.serviceData.
              ServiceData = new ServiceData();
              ServiceData.Read(iprot);
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          // Unknown field IDs are skipped whatever their type, so a stream carrying extra fields
          // still decodes.
          default: 
            TProtocolUtil.Skip(iprot, field.Type);
            break;
        }
        // Called for every field, skipped ones included, to keep the protocol's field bookkeeping
        // balanced.
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
      // Validation runs only after the whole struct is consumed, so the stream is already past the
      // struct end when an exception is thrown. The first missing field in ID order triggers the
      // throw, and the INVALID_DATA exception does not name it.
      if (!isset_version)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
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
      if (!isset_tournaments)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_progressEvents)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_boosters)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_info)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_deviceId)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_langSelected)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
    }

    /// <summary>
    /// Emits the fields in ascending ID order, reusing one TField whose Name, Type and ID are
    /// overwritten before each WriteFieldBegin. Required members are written without null checks,
    /// so a null one throws before the struct is finished. Optional members are written only when
    /// non-null and flagged.
    /// </summary>
    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("Profile");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      field.Name = "version";
      field.Type = TType.Struct;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      // Nested structs write their own begin, fields and end through the same protocol object.
      Version.Write(oprot);
      oprot.WriteFieldEnd();
      field.Name = "account";
      field.Type = TType.Struct;
      field.ID = 2;
      oprot.WriteFieldBegin(field);
      Account.Write(oprot);
      oprot.WriteFieldEnd();
      field.Name = "cars";
      field.Type = TType.List;
      field.ID = 3;
      oprot.WriteFieldBegin(field);
      {
        // The list header carries element type and count up front, taken from Cars.Count: with two
        // cars the header says 2 and exactly two Car structs follow, which is the count Read loops
        // over.
        oprot.WriteListBegin(new TList(TType.Struct, Cars.Count));
        foreach (Car _iter28 in Cars)
        {
          _iter28.Write(oprot);
        }
        oprot.WriteListEnd();
      }
      oprot.WriteFieldEnd();
      field.Name = "currentCar";
      field.Type = TType.String;
      field.ID = 4;
      oprot.WriteFieldBegin(field);
      oprot.WriteString(CurrentCar);
      oprot.WriteFieldEnd();
      field.Name = "inventory";
      field.Type = TType.Struct;
      field.ID = 5;
      oprot.WriteFieldBegin(field);
      Inventory.Write(oprot);
      oprot.WriteFieldEnd();
      field.Name = "options";
      field.Type = TType.Struct;
      field.ID = 6;
      oprot.WriteFieldBegin(field);
      Options.Write(oprot);
      oprot.WriteFieldEnd();
      field.Name = "stats";
      field.Type = TType.Map;
      field.ID = 7;
      oprot.WriteFieldBegin(field);
      {
        // Entries are written by iterating Keys and indexing back in, so they appear in the
        // dictionary's enumeration order; Read stores them by key and does not depend on that
        // order.
        oprot.WriteMapBegin(new TMap(TType.String, TType.Struct, Stats.Count));
        foreach (string _iter29 in Stats.Keys)
        {
          oprot.WriteString(_iter29);
          Stats[_iter29].Write(oprot);
        }
        oprot.WriteMapEnd();
      }
      oprot.WriteFieldEnd();
      field.Name = "careerData";
      field.Type = TType.Struct;
      field.ID = 8;
      oprot.WriteFieldBegin(field);
      CareerData.Write(oprot);
      oprot.WriteFieldEnd();
      field.Name = "timeStamp";
      field.Type = TType.String;
      field.ID = 9;
      oprot.WriteFieldBegin(field);
      oprot.WriteString(TimeStamp);
      oprot.WriteFieldEnd();
      field.Name = "tournaments";
      field.Type = TType.Map;
      field.ID = 10;
      oprot.WriteFieldBegin(field);
      {
        oprot.WriteMapBegin(new TMap(TType.String, TType.Struct, Tournaments.Count));
        foreach (string _iter30 in Tournaments.Keys)
        {
          oprot.WriteString(_iter30);
          Tournaments[_iter30].Write(oprot);
        }
        oprot.WriteMapEnd();
      }
      oprot.WriteFieldEnd();
      // Both tests are needed: the flag records that the member was assigned, and the null test
      // covers an assignment of null.
      if (CurrentTournament != null && __isset.currentTournament) {
        field.Name = "currentTournament";
        field.Type = TType.Struct;
        field.ID = 11;
        oprot.WriteFieldBegin(field);
        CurrentTournament.Write(oprot);
        oprot.WriteFieldEnd();
      }
      field.Name = "progressEvents";
      field.Type = TType.Struct;
      field.ID = 12;
      oprot.WriteFieldBegin(field);
      ProgressEvents.Write(oprot);
      oprot.WriteFieldEnd();
      field.Name = "boosters";
      field.Type = TType.List;
      field.ID = 13;
      oprot.WriteFieldBegin(field);
      {
        oprot.WriteListBegin(new TList(TType.Struct, Boosters.Count));
        foreach (BoosterInfo _iter31 in Boosters)
        {
          _iter31.Write(oprot);
        }
        oprot.WriteListEnd();
      }
      oprot.WriteFieldEnd();
      field.Name = "info";
      field.Type = TType.Map;
      field.ID = 14;
      oprot.WriteFieldBegin(field);
      {
        // The map header declares string keys and string values, matching the two ReadString calls
        // per entry in Read.
        oprot.WriteMapBegin(new TMap(TType.String, TType.String, Info.Count));
        foreach (string _iter32 in Info.Keys)
        {
          oprot.WriteString(_iter32);
          oprot.WriteString(Info[_iter32]);
        }
        oprot.WriteMapEnd();
      }
      oprot.WriteFieldEnd();
      field.Name = "deviceId";
      field.Type = TType.String;
      field.ID = 15;
      oprot.WriteFieldBegin(field);
      oprot.WriteString(DeviceId);
      oprot.WriteFieldEnd();
      field.Name = "langSelected";
      field.Type = TType.I32;
      field.ID = 16;
      oprot.WriteFieldBegin(field);
      // LangSelected is a value type, so it is always written, 0 included.
      oprot.WriteI32(LangSelected);
      oprot.WriteFieldEnd();
      // Written only when the list was assigned through its property and is non-null; an empty
      // list is still written, with a count of 0.
      if (Blueprints != null && __isset.blueprints) {
        field.Name = "blueprints";
        field.Type = TType.List;
        field.ID = 17;
        oprot.WriteFieldBegin(field);
        {
          oprot.WriteListBegin(new TList(TType.Struct, Blueprints.Count));
          foreach (Blueprint _iter33 in Blueprints)
          {
            _iter33.Write(oprot);
          }
          oprot.WriteListEnd();
        }
        oprot.WriteFieldEnd();
      }
      if (UnlockedCars != null && __isset.unlockedCars) {
        field.Name = "unlockedCars";
        field.Type = TType.List;
        field.ID = 18;
        oprot.WriteFieldBegin(field);
        {
          // The header declares string elements, and each name is written as a bare string.
          oprot.WriteListBegin(new TList(TType.String, UnlockedCars.Count));
          foreach (string _iter34 in UnlockedCars)
          {
            oprot.WriteString(_iter34);
          }
          oprot.WriteListEnd();
        }
        oprot.WriteFieldEnd();
      }
      if (OfferData != null && __isset.offerData) {
        field.Name = "offerData";
        field.Type = TType.Map;
        field.ID = 19;
        oprot.WriteFieldBegin(field);
        {
          // Same key-then-value layout as Stats, with each OfferData writing itself after its key.
          oprot.WriteMapBegin(new TMap(TType.String, TType.Struct, OfferData.Count));
          foreach (string _iter35 in OfferData.Keys)
          {
            oprot.WriteString(_iter35);
            OfferData[_iter35].Write(oprot);
          }
          oprot.WriteMapEnd();
        }
        oprot.WriteFieldEnd();
      }
      if (Analytics != null && __isset.analytics) {
        field.Name = "analytics";
        field.Type = TType.Struct;
        field.ID = 20;
        oprot.WriteFieldBegin(field);
        Analytics.Write(oprot);
        oprot.WriteFieldEnd();
      }
      // The last optional member; when no optional member qualifies, the stream goes straight from
      // field 16 to the Stop marker.
      if (ServiceData != null && __isset.serviceData) {
        field.Name = "serviceData";
        field.Type = TType.Struct;
        field.ID = 21;
        oprot.WriteFieldBegin(field);
        ServiceData.Write(oprot);
        oprot.WriteFieldEnd();
      }
      // The Stop marker is what ends the read loop on the other side; without it Read would keep
      // consuming field headers.
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// Builds a one-line description in field-ID order, with required members always shown and
    /// optional ones only under the same flag and null test as Write. Struct members print through
    /// their own ToString or as "&lt;null&gt;". Collections are passed straight to Append, which
    /// prints the collection's type name rather than its contents, and a null collection or string
    /// appends nothing.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("Profile(");
      __sb.Append(", Version: ");
      __sb.Append(Version== null ? "<null>" : Version.ToString());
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
      __sb.Append(", Tournaments: ");
      __sb.Append(Tournaments);
      if (CurrentTournament != null && __isset.currentTournament) {
        __sb.Append(", CurrentTournament: ");
        // The inner null check repeats the outer condition and always takes the ToString branch
        // here.
        __sb.Append(CurrentTournament== null ? "<null>" : CurrentTournament.ToString());
      }
      __sb.Append(", ProgressEvents: ");
      __sb.Append(ProgressEvents== null ? "<null>" : ProgressEvents.ToString());
      __sb.Append(", Boosters: ");
      __sb.Append(Boosters);
      __sb.Append(", Info: ");
      __sb.Append(Info);
      __sb.Append(", DeviceId: ");
      __sb.Append(DeviceId);
      __sb.Append(", LangSelected: ");
      // Appended as a number through Append(int), so 0 appears as "0".
      __sb.Append(LangSelected);
      if (Blueprints != null && __isset.blueprints) {
        __sb.Append(", Blueprints: ");
        __sb.Append(Blueprints);
      }
      if (UnlockedCars != null && __isset.unlockedCars) {
        __sb.Append(", UnlockedCars: ");
        __sb.Append(UnlockedCars);
      }
      if (OfferData != null && __isset.offerData) {
        __sb.Append(", OfferData: ");
        __sb.Append(OfferData);
      }
      if (Analytics != null && __isset.analytics) {
        __sb.Append(", Analytics: ");
        __sb.Append(Analytics== null ? "<null>" : Analytics.ToString());
      }
      if (ServiceData != null && __isset.serviceData) {
        __sb.Append(", ServiceData: ");
        __sb.Append(ServiceData== null ? "<null>" : ServiceData.ToString());
      }
      // Closes the parenthesis opened in the StringBuilder's initial text.
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
