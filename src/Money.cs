/*
 * Represents a price or balance as two currency amounts, common and premium, kept in
 * ObscuredDouble fields, with a separately tracked in-game share of each. Instance members format,
 * compare and combine amounts. The static methods apply amounts to the store's virtual currencies:
 * spending draws from the bought balances first, while adding credits only the in-game ones, and
 * both then refresh Settings.Instance's fund and save the profile. Static flags connect a
 * real-money purchase to the next spend: a caller sets BeforePurchase, OnPremiumPurchase or
 * OnCommonPurchase turns it into a just-purchased flag, and the next successful SpendIt reports
 * and clears that flag.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using com.selsario.analytics;
using Soomla.Store;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class Money
{
	/// <summary>
	/// UpdateSpendStats saves these as their int values in the profile, so inserting or reordering
	/// members changes the meaning of counts already saved.
	/// </summary>
	public enum SpendType
	{
		Gas,
		Car,
		Booster,
		Upgrade,
		UpgradePack,
		SkipTournamentTimer,
		Tournament,
		TournamentRestart,
		FalseStartRelaunch,
		Styling,
		RestoreUndeground,
		RestartUndeground,
		UndegroundPrize,
		RestartDailyRace,
		WorkShop,
		Blueprint,
		RestartOnlineLadder,
		BlackMarketPack1,
		AttempOnlineLadder,
		RefreshOnlineLadder,
		ChampionshipBooster,
		ChampionshipDayCar,
		BlackMarketPack10,
		OfferUpgradeCarLikeBestCar,
		SupportSolution,
		Unknown
	}
	[System.Serializable]
	public enum Type { Common = 0, Premium = 1 };


	/// <summary>
	/// Built from en-US without user overrides, so the device's regional settings do not change the
	/// output; the static constructor then sets the separators and symbol used by "C0".
	/// </summary>
	public static NumberFormatInfo commonFormat  = new CultureInfo("en-US", false).NumberFormat;
	public static NumberFormatInfo premiumFormat = new CultureInfo("en-US", false).NumberFormat;

	static Money()
	{
		commonFormat.CurrencyDecimalSeparator  = ".";
		commonFormat.CurrencyGroupSeparator    = ",";
		commonFormat.CurrencySymbol            = string.Empty;
		
		premiumFormat.CurrencyDecimalSeparator = ".";
		premiumFormat.CurrencyGroupSeparator   = ",";
		premiumFormat.CurrencySymbol           = string.Empty;
	}

	/// <summary>
	/// "C0" rounds to whole units and groups thousands with commas; NaN prints as "0", and sign
	/// puts the "$ " prefix before either result.
	/// </summary>
	public static string ToStringCommon( double val , bool sign = true )
	{
		string signStr = sign ? "$ " : string.Empty;
		return signStr + ( !double.IsNaN( val ) ? val.ToString( "C0" , commonFormat ) : "0" );
	}

	public static string ToStringPremium( double val )
	{
		return val.ToString( "C0" , premiumFormat );
	}
	
	public Money()
	{
		this._common = 0;
		this._premium = 0;
	}
	
	public Money( double commonValue , double premiumValue )
	{
		this.common       = commonValue;
		this.premium      = premiumValue;
		
        this._common_ingame  = commonValue;
        this._premium_ingame = premiumValue;

	}
	
	/// <summary>
	/// Totals are the sums of the two parts; Money(10, 2, 5, 1) gives common 15 and premium 3, with
	/// in-game parts 5 and 1.
	/// </summary>
	public Money( double commonValue , double premiumValue , double commonValue_ingame , double premiumValue_ingame )
	{
		this.common        = commonValue + commonValue_ingame;
		this.premium       = premiumValue + premiumValue_ingame;
		
        this._premium_ingame = premiumValue_ingame;
        this._common_ingame = commonValue_ingame;
	}

    public Money( Money value )
    {
        this.common = value.common;
        this.premium = value.premium;
        
        this._premium_ingame = value._premium_ingame;
        this._common_ingame = value._common_ingame;
    }
    [SerializeField]
    ObscuredDouble _common = 0d;
    public double   tmp_common = 0;
    ObscuredDouble  _common_ingame = 0d;
	public double   common{ get{return _common; } set{ _common = value;} }
	public double   common_ingame_part{ get{return _common_ingame;} }

	[SerializeField]
	ObscuredDouble _premium = 0d;
	public double tmp_premium = 0;
	ObscuredDouble _premium_ingame = 0d;
	public double   premium{ get { return _premium;  } set{ _premium = value;} }
	public double   premium_ingame_part{ get{return _premium_ingame;} }

	public bool		nothing { get{return this.common.Equals( 0d ) && this.premium.Equals( 0d );} }
	
	static public bool BeforePurchase{ get; set; }
	static public bool PremiumJustPurchased{ get; private set; }
	static public bool CommonJustPurchased{ get; private set; }
	
	/// <summary>
	/// Uses operator ==, so only the totals matter and in-game parts are ignored; GetHashCode
	/// hashes the same two values.
	/// </summary>
	public override bool Equals( object obj )
	{
		return this == obj as Money;		
	}
	
	public override int GetHashCode()
	{
		return this.premium.GetHashCode() ^ this.common.GetHashCode();
	}

	/// <summary>
	/// Pushes one spend event for each currency whose total is positive, marked "Real" when some of
	/// it came from a bought balance; a pending just-purchased flag is cleared and turned into two
	/// follow-up events. Clearing BeforePurchase means a later OnPremiumPurchase or
	/// OnCommonPurchase leaves its flag false.
	/// </summary>
	void EmitFlurryEvents( SpendType spendType , int spendRealPrem , int spendRealComm )
	{
		if( this.common > 0d )
		{
			GameEvents.Push( GameEvents.Event.SpendCash, "PurchaseType", spendType.ToString(), "Real", spendRealComm <= 0 ? "False" : "True" );
			if( CommonJustPurchased )
			{
				CommonJustPurchased = false;
				GameEvents.Push( GameEvents.Event.SpendCashAfterPurchace, "PurchaseType" , spendType.ToString() );
				GameEvents.Push( GameEvents.Event.SpendCashAfterPurchaceFT, true, "PurchaseType" , spendType.ToString() );
			}
		}
		
		if( this.premium > 0d )
		{
            GameEvents.Push( GameEvents.Event.SpendGold, "PurchaseType", spendType.ToString(), "Real", spendRealPrem <= 0 ? "False" : "True" );
			if( PremiumJustPurchased )
			{
				PremiumJustPurchased = false;
				GameEvents.Push( GameEvents.Event.SpendGoldAfterPurchace, "PurchaseType" , spendType.ToString() );
				GameEvents.Push( GameEvents.Event.SpendGoldAfterPurchaceFT, true, "PurchaseType" , spendType.ToString() );
			}
		}

		BeforePurchase = false;
	}

    public bool CanIbuyIt()
    {
        return Money.CanIbuyIt( this );
    }

    /// <summary>
    /// A zero amount is skipped; otherwise the amount is added to the existing record for the type,
    /// or a new record is appended, so spending 50 on Car twice leaves one Car record of 100.
    /// </summary>
    private static void UpdateSpendStats( SpendType spendType , int amount , List< SpendInfo > container )
    {
        if( amount == 0 )
            return;

        SpendInfo spendInfo = container.Find( si => si.SpendType == (int)spendType );

        if( spendInfo != null )
            spendInfo.Amount += amount;
        else
            container.Add( new SpendInfo( (int)spendType , amount ) );
    }

	/// <summary>
	/// Amounts are truncated to int for both the stats and the store, so a price of 12.9 counts and
	/// spends as 12.
	/// </summary>
	public bool SpendIt( SpendType spendType )
	{
        int spendRealPrem = 0, spendRealComm = 0;
        UpdateSpendStats( spendType , (int)this.premium , Settings.Instance.profile.Analytics.ExtProfile.Spend_premium );
        UpdateSpendStats( spendType , (int)this.common , Settings.Instance.profile.Analytics.ExtProfile.Spend_common );
		// The ref values come back as the portions taken from bought balances; analytics, events
		// and achievements run only when the spend went through.
		if( Money.SpendIt( this, ref spendRealPrem, ref spendRealComm ) )
		{			
			JAnalytics.OnSpend( spendRealPrem, spendRealComm );
			EmitFlurryEvents( spendType, spendRealPrem, spendRealComm );
			AllAchievements.OnSpendMoney( this, spendType );
			
			return true;
		}
		return false;
	}
	
	public bool AddIt()
	{
		return Money.AddIt( this );
	}
	
    /// <summary>
    /// Only positive amounts appear: when both are positive they are joined with del, when one is
    /// positive it is shown alone, and when neither is the result is an empty string.
    /// </summary>
    public string ToString( string del = " " , bool sign = true )
	{
		if( this.common > 0d && this.premium > 0d )
		{
            return string.Format( "{0}{1}{2}" , ToStringCommon( sign ) , del , ToStringPremium( sign ) );
		}
		
		if( this.common > 0d )
		{
			return ToStringCommon( sign );
		}
		
		if( this.premium > 0d )
		{
            return ToStringPremium( sign );
		}
		
		return string.Empty;
	}

    public string ToStringCommon(bool sign = true)
    {
        return Money.ToStringCommon(this.common, sign);
    }

    public string ToStringPremium(bool sign = true)
    {
        return Money.ToStringPremium(this.premium);
    }

    /// <summary>
    /// The current fund must cover both currencies; a fund of (100, 5) cannot pay (50, 6).
    /// </summary>
    public static bool CanIbuyIt( Money price )
    {
        Money fund = Settings.Instance.fund;
        return fund.common >= price.common && fund.premium >= price.premium;
    }

    /// <summary>
    /// Nothing is taken unless the fund covers the whole price. Premium is taken before common.
    /// </summary>
    private static bool SpendIt( Money price , ref int spendRealPrem , ref int spendRealComm )
    {
        if( !CanIbuyIt( price ) )
            return false;

        spendRealPrem = spendIt((int)price.premium, "currency_premium10_bought", "currency_premium10");
        spendRealComm = spendIt((int)price.common, "currency_common_bought", "currency_common");

        Settings.Instance.UpdateAndGetFund();
        Settings.Instance.SaveProfile();
        return true;
    }

    /// <summary>
    /// Takes from the bought balance first and from the in-game balance for the rest, then returns
    /// the bought portion. With 30 bought and toSpend 100, 30 comes from bought, 70 from in-game,
    /// and 30 is returned. Amounts of zero or less return 0 and take nothing.
    /// </summary>
    static int spendIt(int toSpend, string bought_key, string ingame_key)
    {
        if (toSpend <= 0) return 0;

        VirtualCurrency bought_currency = (VirtualCurrency)StoreInfo.GetItemByItemId(bought_key);
        int bought = bought_currency.GetBalance();
        int soomlaSpent = Mathf.Min(bought, toSpend);
        // Takes only soomlaSpent from the bought balance when any is
        // present.
        if (soomlaSpent > 0) bought_currency.Take(soomlaSpent, false);
        if (soomlaSpent < toSpend)
        {
            VirtualCurrency ingame_currency = (VirtualCurrency)StoreInfo.GetItemByItemId(ingame_key);
            ingame_currency.Take(toSpend - soomlaSpent, false);
        }

        return soomlaSpent;
    }

    /// <summary>
    /// Credits only the in-game items, truncating to int, and adds the same truncated amounts to
    /// the received totals. Always returns true.
    /// </summary>
    public static bool AddIt( Money price )
    {
        VirtualCurrency premium = (VirtualCurrency)StoreInfo.GetItemByItemId( "currency_premium10" );
        VirtualCurrency common  = (VirtualCurrency)StoreInfo.GetItemByItemId( "currency_common" );

        premium.Give( (int)price.premium, false );
        common.Give((int)price.common, false);

        Settings.Instance.profile.Analytics.ExtProfile.Total_premium.Received += (int)price.premium;
        Settings.Instance.profile.Analytics.ExtProfile.Total_common.Received  += (int)price.common;

        Settings.Instance.UpdateAndGetFund();
        Settings.Instance.SaveProfile();
        return true;
    }

    /// <summary>
    /// Overwrites all four balances with the given values instead of adjusting them.
    /// </summary>
    public static bool ResetBalance(int premium_bought, int premium_ingame, int common_bought, int common_ingame)
    {
        VirtualCurrency premium = (VirtualCurrency)StoreInfo.GetItemByItemId("currency_premium10_bought");
        VirtualCurrency common = (VirtualCurrency)StoreInfo.GetItemByItemId("currency_common_bought");
        VirtualCurrency premium_ingame_item = (VirtualCurrency)StoreInfo.GetItemByItemId("currency_premium10");
        VirtualCurrency common_ingame_item = (VirtualCurrency)StoreInfo.GetItemByItemId("currency_common");

        premium.ResetBalance(premium_bought, false);
        common.ResetBalance(common_bought, false);
        premium_ingame_item.ResetBalance(premium_ingame, false);
        common_ingame_item.ResetBalance(common_ingame, false);

        Settings.Instance.UpdateAndGetFund();
        Settings.Instance.SaveProfile();
        return true;
    }

    /// <summary>
    /// Counts the bought amount and turns a pending BeforePurchase into PremiumJustPurchased; if
    /// BeforePurchase was not set first, no after-purchase events follow.
    /// </summary>
    public static void OnPremiumPurchase( int amount )
    {
        Settings.Instance.profile.Analytics.ExtProfile.Total_premium.Bought += amount;

        PremiumJustPurchased = BeforePurchase;
        BeforePurchase = false;
    }

    public static void OnCommonPurchase( int amount )
    {
        Settings.Instance.profile.Analytics.ExtProfile.Total_common.Bought  += amount;

        CommonJustPurchased = BeforePurchase;
        BeforePurchase = false;
    }

	
	/// <summary>
	/// Two nulls or the same reference are equal, exactly one null is not, and otherwise both
	/// totals must match; the object casts avoid recursing into this operator.
	/// </summary>
	public static bool operator == ( Money o1 , Money o2 )
	{
		if( object.ReferenceEquals( o1, o2 ) )
		{
			return true;
		}
		
		if( ((object)o1 == null) || ((object)o2 == null) )
		{
			return false;
		}
		
        return o1.common.Equals( o2.common ) && o1.premium.Equals( o2.premium );
	}
	
	public static bool operator != ( Money o1 , Money o2 )
	{
		return !( o1 == o2 );
	}
		
	/// <summary>
	/// The constructor sets the in-game parts to the new totals, so they are then overwritten with
	/// the summed parts: common 10 with in-game 4, plus common 5 with in-game 5, gives common 15
	/// with in-game 9.
	/// </summary>
	public static Money operator + ( Money m1 , Money m2 )
	{
		Money m = new Money( m1.common + m2.common , m1.premium + m2.premium );
        m._common_ingame = m1.common_ingame_part + m2.common_ingame_part;
        m._premium_ingame = m1.premium_ingame_part + m2.premium_ingame_part;
		return m;
	}
	
	/// <summary>
	/// Each currency is compared separately, so (10, 0) &gt;= (0, 10) and (10, 0) &lt;= (0, 10) are
	/// both false.
	/// </summary>
	public static bool operator >= ( Money m1 , Money m2 )
	{
		return m1.common >= m2.common && m1.premium >= m2.premium;
	}
	
	public static bool operator <= ( Money m1 , Money m2 )
	{
		return m1.common <= m2.common && m1.premium <= m2.premium;
	}
	
	/// <summary>
	/// Totals and in-game parts scale alike; (10, 4) times 1.5 gives (15, 6).
	/// </summary>
	public static Money operator *( Money m1 , double mul )
	{
		Money m = new Money( m1.common*mul , m1.premium*mul );
        m._common_ingame = m1.common_ingame_part * mul;
        m._premium_ingame = m1.premium_ingame_part * mul;
		return m;
	}
	
	public static Money operator *( Money m1 , float mul )
	{
		return m1*(double)mul;
	}
}
