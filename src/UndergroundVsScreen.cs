/*
 * Shows the face-off before a tournament race: the player's car against the selected opponent,
 * their boosters, the race distance, the difficulty and the race number. Each enable that
 * DelayedEnable lets through rebuilds the player's entry from the current car. Repaint then reads
 * Tournament.current and the level data, and the race button starts the next round.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UndergroundVsScreen : IScreen
{
	[SerializeField] CarBooster	boosterBottom;
    public UIButton             boosterButton;
    public UIButton             raceButton;
    public UILabel              stageLabel;
    public UILabel              raceTypeLabel;

    public UndergroundOpponentList.OpponentIcon playerCarIcon;
    public UndergroundOpponentList.OpponentIcon opponentCarIcon;

	public List<GameObject>     difficultyIcons = new List<GameObject>();
	public string               raceTypeFormat = "DRAG RACE {0} mile";
	/// <summary>
	/// Indexed by the level's dragDistance value, so the order must follow that enum.
	/// </summary>
	private static string[]     distanceStr = new[] {"1", "1/2", "1/4"};

    NetworkModel.TournamentOpponent playerData;
    DelayedEnable state = new DelayedEnable();

	public Tournament	tournament			{ get { return Tournament.current; } }
    public LevelData    currentLevelData    { get { return Settings.Instance.levelData; } }

    void Awake()
    {
        raceButton.onClick.Add(new EventDelegate(StartRace));
    }

	void Start()
    {
        state.ProcessStart(OnEnable);
	}

    void InitPlayerData()
    {
        playerData = new NetworkModel.TournamentOpponent(
            Settings.Instance.currentCar.Model,
            InfoCarData.instance.driverNames.playerName,
            false, false, 0,
            Settings.Instance.currentCar.Rating,
            null, Settings.Instance.currentCar.PaintId, 0, 0,
            (int)InfoCarData.CurrentCarClass()
        );
    }

	void OnEnable()
	{
        if (!state.ProcessEnable()) return;

        InitPlayerData();
        Repaint();
	}

	public void RepaintBoosters()
	{
	    playerCarIcon.boosters.SetBoosters(tournament.boosters);
		boosterBottom.SetBoosters(tournament.boosters);
	}

	public void Repaint()
	{
        var currentLevel = currentLevelData;

        int difficulty = -1;
        // Difficulty stays -1 without level data, which hides every difficulty icon; tutorial
        // races always show icon 0.
        if (currentLevel)
        {
            difficulty = currentLevel.raceType == LevelData.RaceType.Tutorial ? 0 : (int)currentLevel.GetRaceDifficulty();
        }
        for (int i = 0; i < difficultyIcons.Count; i++)
        {
            difficultyIcons[i].SetActive(i == difficulty);
        }

		boosterBottom.SetBoosters(tournament.boosters);

        playerCarIcon.boosters.SetBoosters(tournament.boosters);
        // The opponent's boosters come from fakeInfo at the selected index, so an opponent must be
        // selected before this runs.
        opponentCarIcon.boosters.SetBoosters(tournament.fakeInfo[tournament.opponentSelected].boosters);

		var opponentData			= Tournament.current.opponentData;

        opponentCarIcon.Setup(opponentData);
        playerCarIcon.Setup(playerData);

        if (raceTypeLabel && currentLevel)
        {
            // Skipped when there is no level data, since the distance comes from it.
            raceTypeLabel.text = string.Format(LocaleContainer.Process(raceTypeFormat), distanceStr[(int)currentLevel.dragDistance]);
        }
        if (stageLabel)
        {
            int raceNum = tournament.RoundPlayed() + 1;
            // Replaces the label's last word with the race number, so "Race 1" becomes "Race 3"
            // after two rounds played. Text with no space is left unchanged.
            int index = stageLabel.text.LastIndexOf(' ');
            if (index > -1)
            {
                stageLabel.text = stageLabel.text.Substring(0, index) + " " + raceNum.ToString();
            }
        }
    }

    void StartRace()
    {
        Tournament.current.NextRound();
		PlaySoundCarStarter.Play(string.Empty);
	}
}
