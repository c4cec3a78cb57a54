/*
 * Holds one championship result record and moves it to and from a Thrift protocol stream. Read
 * walks the incoming fields until a Stop marker and assigns each known field through its property.
 * Write emits champID unconditionally and every other field only when its flag in __isset is
 * raised. The property setters are what raise those flags, so Read, the constructors and caller
 * code all feed the same per-field state that Write and ToString later consult. Reading fails with
 * a TProtocolException when champID never arrived.
 */
using System.Text;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace NetworkModel
{
	[global::System.Serializable]
	public class ChampionshipResultInfo : TBase
	{
		/// <summary>
		/// Backing fields for the optional members; each pairs with a same-named flag in Isset that
		/// records whether it has been assigned.
		/// </summary>
		private int _ironCrates;
		private int _platinumCrates;
		private bool _needToShowOnMapScreen;
		private global::System.Collections.Generic.List<int> _rankInPercentList;
		private int _currentAnnounceDay;
		private bool _isShowedAnnounceBeforeChampionship;
		private global::System.Collections.Generic.List<int> _receivedSilverParts;
		private bool _isNeedShowFettyChampAnnounce;
		private bool _isTop1Percent;
		private ChampionshipFettyPrize _fettyPrize;
		private ChampionshipFettyPrize _fettyChampWinerPrize;

		/// <summary>
		/// One flag per optional field; Write and ToString skip a field whose flag is false, even
		/// when its backing value is non-default. Because this is a struct, copying __isset copies
		/// the flags rather than sharing them.
		/// </summary>
		[global::System.Serializable]
		public struct Isset
		{
			public bool ironCrates;
			public bool platinumCrates;
			public bool needToShowOnMapScreen;
			public bool rankInPercentList;
			public bool currentAnnounceDay;
			public bool isShowedAnnounceBeforeChampionship;
			public bool receivedSilverParts;
			public bool isNeedShowFettyChampAnnounce;
			public bool isTop1Percent;
			public bool fettyPrize;
			public bool fettyChampWinerPrize;
		}

		
		/// <summary>
		/// Required field 1 with no flag: Write always sends it, and Read throws if the stream
		/// lacks it.
		/// </summary>
		public byte[] ChampID
		{
			get;
			set;
		}

		public int IronCrates
		{
			get
			{
				return _ironCrates;
			}
			// Each setter in this class marks its flag before storing, so assigning even a default
			// value such as 0 or false makes the field go out on Write.
			set
			{
				__isset.ironCrates = true;
				this._ironCrates = value;
			}
		}

		public int PlatinumCrates
		{
			get
			{
				return _platinumCrates;
			}
			set
			{
				__isset.platinumCrates = true;
				this._platinumCrates = value;
			}
		}

		public bool NeedToShowOnMapScreen
		{
			get
			{
				return _needToShowOnMapScreen;
			}
			set
			{
				__isset.needToShowOnMapScreen = true;
				this._needToShowOnMapScreen = value;
			}
		}

		/// <summary>
		/// The setter stores the list reference as given, so Write sends whatever the list holds at
		/// call time; a null list is omitted even when its flag is set.
		/// </summary>
		public global::System.Collections.Generic.List<int> RankInPercentList
		{
			get
			{
				return _rankInPercentList;
			}
			set
			{
				__isset.rankInPercentList = true;
				this._rankInPercentList = value;
			}
		}

		public int CurrentAnnounceDay
		{
			get
			{
				return _currentAnnounceDay;
			}
			set
			{
				__isset.currentAnnounceDay = true;
				this._currentAnnounceDay = value;
			}
		}

		public bool IsShowedAnnounceBeforeChampionship
		{
			get
			{
				return _isShowedAnnounceBeforeChampionship;
			}
			set
			{
				__isset.isShowedAnnounceBeforeChampionship = true;
				this._isShowedAnnounceBeforeChampionship = value;
			}
		}

		public global::System.Collections.Generic.List<int> ReceivedSilverParts
		{
			get
			{
				return _receivedSilverParts;
			}
			set
			{
				__isset.receivedSilverParts = true;
				this._receivedSilverParts = value;
			}
		}

		public bool IsNeedShowFettyChampAnnounce
		{
			get
			{
				return _isNeedShowFettyChampAnnounce;
			}
			set
			{
				__isset.isNeedShowFettyChampAnnounce = true;
				this._isNeedShowFettyChampAnnounce = value;
			}
		}

		public bool IsTop1Percent
		{
			get
			{
				return _isTop1Percent;
			}
			set
			{
				__isset.isTop1Percent = true;
				this._isTop1Percent = value;
			}
		}

		public ChampionshipFettyPrize FettyPrize
		{
			get
			{
				return _fettyPrize;
			}
			set
			{
				__isset.fettyPrize = true;
				this._fettyPrize = value;
			}
		}

		public ChampionshipFettyPrize FettyChampWinerPrize
		{
			get
			{
				return _fettyChampWinerPrize;
			}
			set
			{
				__isset.fettyChampWinerPrize = true;
				this._fettyChampWinerPrize = value;
			}
		}

		/// <summary>
		/// Public, so callers can clear a flag to drop a field from Write without touching its
		/// value; the setters only ever set flags to true.
		/// </summary>
		public Isset __isset;

		/// <summary>
		/// Marks currentAnnounceDay as set with -1, so a freshly built object writes field 6 as -1
		/// unless reassigned, and a Read whose stream omits field 6 leaves -1 in place.
		/// </summary>
		public ChampionshipResultInfo()
		{
			this._currentAnnounceDay = -1;
			this.__isset.currentAnnounceDay = true;
		}

		/// <summary>
		/// Chains to the default constructor first, so the -1 announce day and its raised flag
		/// apply here too.
		/// </summary>
		public ChampionshipResultInfo(byte[] champID) : this()
		{
			this.ChampID = champID;
		}

		/// <summary>
		/// Only fields present in the stream are overwritten; values and flags already on this
		/// object for absent fields remain as they were.
		/// </summary>
		public void Read(TProtocol iprot)
		{
			// ChampID has no Isset flag, so its presence is tracked in this local and checked once
			// the struct ends.
			bool isset_champID = false;
			TField field;
			iprot.ReadStructBegin();
			while (true)
			{
				field = iprot.ReadFieldBegin();
				if (field.Type == TType.Stop) { 
					break;
				}
				// A known ID with the wrong wire type is skipped, not rejected: field 2 arriving
				// as I64 is skipped, IronCrates keeps its old value and flag, and a fresh object
				// would then omit it on Write. IDs outside 1 to 12 fall to default and are
				// consumed and ignored.
				switch (field.ID)
				{
					case 1:
						if (field.Type == TType.String) {
							ChampID = iprot.ReadBinary();
							isset_champID = true;
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 2:
						if (field.Type == TType.I32) {
							IronCrates = iprot.ReadI32();
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 3:
						if (field.Type == TType.I32) {
							PlatinumCrates = iprot.ReadI32();
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 4:
						if (field.Type == TType.Bool) {
							NeedToShowOnMapScreen = iprot.ReadBool();
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 5:
						if (field.Type == TType.List) {
							{
								// A new list replaces any previous one and is sized by the list
								// header; a header count of 3 yields exactly three ReadI32 calls.
								RankInPercentList = new global::System.Collections.Generic.List<int>();
								TList _list29 = iprot.ReadListBegin();
								for( int _i30 = 0; _i30 < _list29.Count; ++_i30)
								{
									int _elem31 = 0;
									_elem31 = iprot.ReadI32();
									RankInPercentList.Add(_elem31);
								}
								iprot.ReadListEnd();
							}
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 6:
						if (field.Type == TType.I32) {
							CurrentAnnounceDay = iprot.ReadI32();
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 7:
						if (field.Type == TType.Bool) {
							IsShowedAnnounceBeforeChampionship = iprot.ReadBool();
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 8:
						if (field.Type == TType.List) {
							{
								ReceivedSilverParts = new global::System.Collections.Generic.List<int>();
								TList _list32 = iprot.ReadListBegin();
								for( int _i33 = 0; _i33 < _list32.Count; ++_i33)
								{
									int _elem34 = 0;
									_elem34 = iprot.ReadI32();
									ReceivedSilverParts.Add(_elem34);
								}
								iprot.ReadListEnd();
							}
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 9:
						if (field.Type == TType.Bool) {
							IsNeedShowFettyChampAnnounce = iprot.ReadBool();
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 10:
						if (field.Type == TType.Bool) {
							IsTop1Percent = iprot.ReadBool();
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 11:
						if (field.Type == TType.Struct) {
							// The nested struct is created fresh and fills itself through its own
							// Read from the current stream position.
							FettyPrize = new ChampionshipFettyPrize();
							FettyPrize.Read(iprot);
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 12:
						if (field.Type == TType.Struct) {
							FettyChampWinerPrize = new ChampionshipFettyPrize();
							FettyChampWinerPrize.Read(iprot);
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					default: 
						TProtocolUtil.Skip(iprot, field.Type);
						break;
				}
				// Runs after every field, including skipped ones, so each ReadFieldBegin is paired
				// with a ReadFieldEnd.
				iprot.ReadFieldEnd();
			}
			iprot.ReadStructEnd();
			// The required check runs only after ReadStructEnd, so the whole struct has been
			// consumed from the stream before the exception is thrown.
			if (!isset_champID)
				throw new TProtocolException(TProtocolException.INVALID_DATA);
		}

		/// <summary>
		/// One TField instance is reused, with its name, type and ID reassigned before each
		/// WriteFieldBegin; fields go out in ID order 1 to 12, followed by a Stop marker.
		/// </summary>
		public void Write(TProtocol oprot) {
			TStruct struc = new TStruct("ChampionshipResultInfo");
			oprot.WriteStructBegin(struc);
			TField field = new TField();
			field.Name = "champID";
			field.Type = TType.String;
			field.ID = 1;
			oprot.WriteFieldBegin(field);
			// Sent with no flag or null test, since field 1 is required.
			oprot.WriteBinary(ChampID);
			oprot.WriteFieldEnd();
			if (__isset.ironCrates) {
				field.Name = "ironCrates";
				field.Type = TType.I32;
				field.ID = 2;
				oprot.WriteFieldBegin(field);
				oprot.WriteI32(IronCrates);
				oprot.WriteFieldEnd();
			}
			if (__isset.platinumCrates) {
				field.Name = "platinumCrates";
				field.Type = TType.I32;
				field.ID = 3;
				oprot.WriteFieldBegin(field);
				oprot.WriteI32(PlatinumCrates);
				oprot.WriteFieldEnd();
			}
			if (__isset.needToShowOnMapScreen) {
				field.Name = "needToShowOnMapScreen";
				field.Type = TType.Bool;
				field.ID = 4;
				oprot.WriteFieldBegin(field);
				oprot.WriteBool(NeedToShowOnMapScreen);
				oprot.WriteFieldEnd();
			}
			// Lists and structs need both a non-null value and a raised flag; assigning null
			// through the setter raises the flag but still leads to omission.
			if (RankInPercentList != null && __isset.rankInPercentList) {
				field.Name = "rankInPercentList";
				field.Type = TType.List;
				field.ID = 5;
				oprot.WriteFieldBegin(field);
				{
					oprot.WriteListBegin(new TList(TType.I32, RankInPercentList.Count));
					foreach (int _iter35 in RankInPercentList)
					{
						oprot.WriteI32(_iter35);
					}
					oprot.WriteListEnd();
				}
				oprot.WriteFieldEnd();
			}
			if (__isset.currentAnnounceDay) {
				field.Name = "currentAnnounceDay";
				field.Type = TType.I32;
				field.ID = 6;
				oprot.WriteFieldBegin(field);
				oprot.WriteI32(CurrentAnnounceDay);
				oprot.WriteFieldEnd();
			}
			if (__isset.isShowedAnnounceBeforeChampionship) {
				field.Name = "isShowedAnnounceBeforeChampionship";
				field.Type = TType.Bool;
				field.ID = 7;
				oprot.WriteFieldBegin(field);
				oprot.WriteBool(IsShowedAnnounceBeforeChampionship);
				oprot.WriteFieldEnd();
			}
			if (ReceivedSilverParts != null && __isset.receivedSilverParts) {
				field.Name = "receivedSilverParts";
				field.Type = TType.List;
				field.ID = 8;
				oprot.WriteFieldBegin(field);
				{
					oprot.WriteListBegin(new TList(TType.I32, ReceivedSilverParts.Count));
					foreach (int _iter36 in ReceivedSilverParts)
					{
						oprot.WriteI32(_iter36);
					}
					oprot.WriteListEnd();
				}
				oprot.WriteFieldEnd();
			}
			if (__isset.isNeedShowFettyChampAnnounce) {
				field.Name = "isNeedShowFettyChampAnnounce";
				field.Type = TType.Bool;
				field.ID = 9;
				oprot.WriteFieldBegin(field);
				oprot.WriteBool(IsNeedShowFettyChampAnnounce);
				oprot.WriteFieldEnd();
			}
			if (__isset.isTop1Percent) {
				field.Name = "isTop1Percent";
				field.Type = TType.Bool;
				field.ID = 10;
				oprot.WriteFieldBegin(field);
				oprot.WriteBool(IsTop1Percent);
				oprot.WriteFieldEnd();
			}
			if (FettyPrize != null && __isset.fettyPrize) {
				field.Name = "fettyPrize";
				field.Type = TType.Struct;
				field.ID = 11;
				oprot.WriteFieldBegin(field);
				FettyPrize.Write(oprot);
				oprot.WriteFieldEnd();
			}
			if (FettyChampWinerPrize != null && __isset.fettyChampWinerPrize) {
				field.Name = "fettyChampWinerPrize";
				field.Type = TType.Struct;
				field.ID = 12;
				oprot.WriteFieldBegin(field);
				FettyChampWinerPrize.Write(oprot);
				oprot.WriteFieldEnd();
			}
			// This Stop marker is what ends the field loop in Read.
			oprot.WriteFieldStop();
			oprot.WriteStructEnd();
		}

		/// <summary>
		/// Uses the same inclusion tests as Write, so the text shows exactly the fields Write would
		/// emit.
		/// </summary>
		public override string ToString() {
			StringBuilder __sb = new StringBuilder("ChampionshipResultInfo(");
			__sb.Append(", ChampID: ");
			__sb.Append(ChampID);
			if (__isset.ironCrates) {
				__sb.Append(", IronCrates: ");
				__sb.Append(IronCrates);
			}
			if (__isset.platinumCrates) {
				__sb.Append(", PlatinumCrates: ");
				__sb.Append(PlatinumCrates);
			}
			if (__isset.needToShowOnMapScreen) {
				__sb.Append(", NeedToShowOnMapScreen: ");
				__sb.Append(NeedToShowOnMapScreen);
			}
			if (RankInPercentList != null && __isset.rankInPercentList) {
				__sb.Append(", RankInPercentList: ");
				__sb.Append(RankInPercentList);
			}
			if (__isset.currentAnnounceDay) {
				__sb.Append(", CurrentAnnounceDay: ");
				__sb.Append(CurrentAnnounceDay);
			}
			if (__isset.isShowedAnnounceBeforeChampionship) {
				__sb.Append(", IsShowedAnnounceBeforeChampionship: ");
				__sb.Append(IsShowedAnnounceBeforeChampionship);
			}
			if (ReceivedSilverParts != null && __isset.receivedSilverParts) {
				__sb.Append(", ReceivedSilverParts: ");
				__sb.Append(ReceivedSilverParts);
			}
			if (__isset.isNeedShowFettyChampAnnounce) {
				__sb.Append(", IsNeedShowFettyChampAnnounce: ");
				__sb.Append(IsNeedShowFettyChampAnnounce);
			}
			if (__isset.isTop1Percent) {
				__sb.Append(", IsTop1Percent: ");
				__sb.Append(IsTop1Percent);
			}
			if (FettyPrize != null && __isset.fettyPrize) {
				__sb.Append(", FettyPrize: ");
				__sb.Append(FettyPrize);
			}
			if (FettyChampWinerPrize != null && __isset.fettyChampWinerPrize) {
				__sb.Append(", FettyChampWinerPrize: ");
				__sb.Append(FettyChampWinerPrize);
			}
			__sb.Append(")");
			return __sb.ToString();
		}

	}

}
