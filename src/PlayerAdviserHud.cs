/*
 * Decides each frame which coaching tips one player's HUD shows: press gas at the start, use
 * nitro, shift gear, get ready, shift up and launch. Start resolves the player's car and starts a
 * coroutine that polls HudTip.GetTip until the tips are found, and Update does nothing until then.
 * Update reads the current race stages. For each tip it adds unscaled time to a timer while that
 * tip's condition holds, resets the timer otherwise, and shows the tip once the timer passes its
 * delay. The gear tip can also drive slow motion through SloMoManager.
 */
using UnityEngine;
using System.Collections;
using dependency;

public class PlayerAdviserHud : MonoBehaviour {
	[Header("Gas button")]
	public float tipDelayGasButtonOnStart;
	private float gasElapsed = 0.0f;
	private HudTip pressStartTip = null;
	
	[Header("Nitro button")]
	public float tipDelayNitroButton;
	private float nitroElapsed = 0.0f;
	private HudTip pressNitroTip = null;
	public int tipNitroGear = 3;
	public int tipNitroGearSlalom = 4;
	
	[Header("Gear button")]
	public float tipDelayGearButton;
	public bool useHand;
	public bool useSlowdown;
	
	private int lastGear = 0;
	private float gearElapsed = 0.0f;
	private HudTip pressGearTip = null;
	private HudTip pressGearHandTip = null;
	private HudTip readyTip = null;
	private HudTip shifUpTip = null;
	public AnimationCurve timeSlowdown = new AnimationCurve();
	public bool timeReset;

    /// <summary>
    /// Shared by every instance and indexed by TipType; the Awake of any enabled instance sets all
    /// entries back to true.
    /// </summary>
    private static bool[] states = new bool[(int)HudTip.TipType.Last];
    /// <summary>
    /// Turns the four gear-related tips (PressGear, PressGearHand, ShiftUp, Ready) on or off
    /// together for all players.
    /// </summary>
    public static void GearState(bool state)
    {
        states[(int)HudTip.TipType.PressGear] = state;
        states[(int)HudTip.TipType.PressGearHand] = state;
        states[(int)HudTip.TipType.ShiftUp] = state;
        states[(int)HudTip.TipType.Ready] = state;
        
    }
	
	[Header("Launch button")]
	public float tipDelayLaunchButton;
	private float launchElapsed = 0.0f;
	private HudTip pressLaunchTip = null;
	
	[Header("Split screen info")]
	public int playerId = 0;
	
	private CarDragRace playerCar;
	
	private string stagesHash = null;
	
	private float stageElapsed = 0;
	
	private bool firstUpdate = false;
	
	private LevelData.RaceType raceType;

	void Awake()
	{
		// A HUD for a player above 0 turns itself off when split screen is not active, before it
		// resets the states or registers itself.
		if ((playerId > 0) && (!Settings.SplitScreen))
		{
			enabled = false;
			return;
		}

        for (int i = 0; i < (int)HudTip.TipType.Last; ++i)
        {
            states[i] = true;
        }

		this.RegisterDependency(playerId.ToString());
	}
	
	void OnDestroy()
	{
		this.UnregisterDependency(playerId.ToString());
	}
	
	// Use this for initialization
	void Start ()
	{
		raceType = Settings.Instance.levelData.raceType;
		
		StartCoroutine(TryToInit());
		playerCar = CarDragRace.holder.Resolve("player" + (playerId > 0 ? playerId.ToString() : ""));
	}
	
	bool inited = false;
	
	IEnumerator TryToInit()
	{
		inited = false;
		// Retries once per frame. Only the PressStart tip ends the loop, so the other tips keep
		// whatever the lookup returned on the last pass.
		while (pressStartTip == null)
		{
			pressStartTip = HudTip.GetTip(HudTip.TipType.PressStart, playerId);
			pressNitroTip = HudTip.GetTip(HudTip.TipType.Nitro, playerId);
			pressGearTip = HudTip.GetTip(HudTip.TipType.PressGear, playerId);
			pressGearHandTip = HudTip.GetTip(HudTip.TipType.PressGearHand, playerId);
			readyTip = HudTip.GetTip(HudTip.TipType.Ready, playerId);
			shifUpTip = HudTip.GetTip(HudTip.TipType.ShiftUp, playerId);
			pressLaunchTip = HudTip.GetTip(HudTip.TipType.Launch, playerId);
			yield return null;
		}
		inited = true;
	}

	void OnEnable()
	{
		firstUpdate = true;
	}

	// Update is called once per frame
	void Update () {
		// Skips the first frame after each enable, and every frame before TryToInit has found the
		// tips.
		if (firstUpdate || !inited)
		{
			firstUpdate = false;
			return;
		}
		
		bool waitPlayerStart = false;
		bool raceStarted = false;
		bool waitGongStart = false;
		foreach (StageBase stage in StagesManager.CurrentStages())
		{
			waitPlayerStart = waitPlayerStart || (stage as Welcome) != null;
			waitGongStart = waitGongStart || (stage as RaceOver) != null;
			raceStarted = raceStarted || (stage as Countdown) != null;
		}
		
		// The race counts as active only when none of the Welcome, Countdown or RaceOver stages is
		// running.
		bool raceActive = !waitPlayerStart && !raceStarted && !waitGongStart;
		
		if (!playerCar)
			return;
		
		//Player Brakes
		CarRpmInterpolator interpolator = playerCar.rpmInterpolator;
		if ((waitPlayerStart || raceStarted) && playerCar.carX.accelerate <= Mathf.Epsilon)
		{
			// Unscaled time keeps these delays in real seconds while slow motion is on.
			gasElapsed += Time.unscaledDeltaTime;
		}
		else
		{
			gasElapsed = 0.0f;
		}
		if (pressStartTip)
		{
			if (waitPlayerStart)
				pressStartTip.isVisible = gasElapsed > tipDelayGasButtonOnStart;
			else
				pressStartTip.isVisible = false;
		}
		
		//Press Nitro
		int nitroCount = playerCar.GetComponent<CarUpgradeData>().nitroCount;
		
		// Slalom races wait for a higher gear before suggesting nitro.
		int minGear = (raceType != LevelData.RaceType.Slalom) ? tipNitroGear : tipNitroGearSlalom;
		
		if (raceActive && nitroCount > 0 && playerCar.carX.gear == minGear && playerCar.nitroUsed == 0)
		{
			nitroElapsed += Time.unscaledDeltaTime;
		}
		else
		{
			nitroElapsed = 0.0f;
		}
		if (pressNitroTip != null)
		{
			pressNitroTip.isVisible = nitroElapsed > tipDelayNitroButton;
		}
		
		//Gear timer
		if (raceActive && playerCar.carX.gear == lastGear && 
			playerCar.carX.gear > 0 && 
			interpolator.rpm > interpolator.optimal - interpolator.greenZoneWidth / 2f && 
			!playerCar.carX.isShifting)
		{
			// Counts only while the gear is unchanged since the last frame, above neutral and not
			// shifting, with rpm above the lower edge of the green zone. For example, optimal 6000
			// and greenZoneWidth 1000 give a threshold of 5500.
			gearElapsed += Time.unscaledDeltaTime;
		}
		else
		{
			// Any failed condition records the current gear, so after a shift the timer starts
			// again on the following frame.
			lastGear = playerCar.carX.gear;
			gearElapsed = 0.0f;
		}
		
		bool show = gearElapsed > tipDelayGearButton;
		if (pressGearTip != null)
		{
            pressGearTip.isVisible = show && states[(int)HudTip.TipType.PressGear];
		}

        if (useHand && pressGearHandTip != null)
        {
            pressGearHandTip.isVisible = show && states[(int)HudTip.TipType.PressGearHand];
        }
        
		// While the gear tip is due, the time scale follows the timeSlowdown curve at the growing
		// gearElapsed. Once the tip is no longer due, timeReset makes SloMoManager.Reset run only
		// once.
		if (useSlowdown && show != false)
		{
			SloMoManager.Set(this, timeSlowdown.Evaluate(gearElapsed), false);
			timeReset = false;
		}
		else
		if (!timeReset)
		{
			timeReset = true;
			SloMoManager.Reset(this, false);
		}
		
		
		if (shifUpTip != null)
		{
			bool isSlolom = raceType == LevelData.RaceType.Slalom;
			bool showS = isSlolom && raceActive && !playerCar.carX.isShifting && playerCar.carX.gear > 0;
		    // ShiftUp appears only in slalom races, and only after the gear timer has passed its
		    // delay.
		    shifUpTip.isVisible = showS && show && states[(int)HudTip.TipType.ShiftUp];
		}
		
		if (readyTip != null)
		{
			bool isSlolom = raceType == LevelData.RaceType.Slalom;
			bool showS = isSlolom && raceActive && !playerCar.carX.isShifting && playerCar.carX.gear > 0;
            // Ready shows in slalom before the gear delay has passed, once rpm is within twice the
            // green zone width of optimal. For example, optimal 6000 and width 1000 give a
            // threshold of 4000.
            readyTip.isVisible = showS && !show && interpolator.rpm > interpolator.optimal - interpolator.greenZoneWidth * 2 && states[(int)HudTip.TipType.Ready];
		}
		
		//Launch Button
		if (raceActive && playerCar.onStart)
		{
			launchElapsed += Time.unscaledDeltaTime;
		}
		else
		{
			launchElapsed = 0.0f;
		}
		if (pressLaunchTip != null)
		{
			pressLaunchTip.isVisible = launchElapsed > tipDelayLaunchButton;
		}
	}
}
