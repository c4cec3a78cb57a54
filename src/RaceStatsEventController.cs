/*
 * Collects race analytics for one car and pushes them through GameEvents. On activation it records
 * the launch grade. During the race it counts upshifts, grades each gear change and notes the gear
 * when nitro is used. When the car is deactivated after race start or destroyed, it pushes one
 * finish event and, depending on the result, a win or detailed lose event. The event depends on
 * the race mode of the level sequence. If winEvt or exitEvt is set, the tutorial mode pushes those
 * configured events instead. The _emit, finishPushed and loosePushed flags keep the start, finish
 * and detailed-lose events to one send each.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

    public class RaceStatsEventController : CarController
    {
        /// <summary>
        /// Adds the upshift count to the tutorial win event.
        /// </summary>
        public bool addShiftsNum;

        bool raceStarted;
        bool _emit;
        bool _showOnActivate;

        CarRpmInterpolator carRpm;
        /// <summary>
        /// Read on activation before race start, so it grades the launch. A later activation before
        /// the start replaces it.
        /// </summary>
        CarRpmInterpolator.ExtGrade launchGrade;
        List<CarRpmInterpolator.ExtGrade> gearSwitches = new List<CarRpmInterpolator.ExtGrade>();
        int gearsUp;
        /// <summary>
        /// Gear at the most recent nitro use. A value of 0 or less is reported as "not used".
        /// </summary>
        int nitroAt;
        bool nitroAvailable;
        bool finishPushed;
        bool loosePushed;

        public bool EmitOnActivate { get { return _showOnActivate; } set { _showOnActivate = value; } }

        /// <summary>
        /// Last serves as the "not set" marker. Setting winEvt or exitEvt turns on the tutorial
        /// events.
        /// </summary>
        public GameEvents.Event winEvt = GameEvents.Event.Last;
        public GameEvents.Event loseEvt = GameEvents.Event.Last;
        public GameEvents.Event exitEvt = GameEvents.Event.Last;
        bool tutorEvent { get { return winEvt != GameEvents.Event.Last || exitEvt != GameEvents.Event.Last; } }

        public override void SetActive(bool state)
        {
            // Repeated calls with the same state do nothing, so start and finish logic cannot run
            // twice from them.
            if (state == isActive)
                return;

            base.SetActive(state);

            if (state && EmitOnActivate)
                EmitStart();

            if (state && !raceStarted)
            {
                carRpm = car.rpmInterpolator;
                launchGrade = carRpm.GetActionGrade();
            }

            if (raceStarted)
            {
                if (!state)
                {
                    // The unsubscribe sits under `if (!state)`, so it runs on a deactivation
                    // that comes after race start.
                    car.carX.onGearChange -= onGearChange;

                    if (nitroAvailable)
                        car.onNitro -= onNitro;

                    // A false start takes precedence over a crash, and both skip the win check.
                    if (car.isFalseStart)
                    {
                        PushFinish("false start");
                    }
                    else if (car.crashed)
                    {
                        PushFinish("crash");
                    }
                    else
                    {

                        WinConditionalController win =dependency.DependencyInjectionExt.ResolveType<WinConditionalController>(this, string.Empty);

                        bool win_ = win.CheckWinConditionals();
                        PushFinish(win_ ? "win" : "lose");

                        if (win_)
                        {
                            PushWin();
                        }
                        else if(!loosePushed)
                        {
                            // loosePushed keeps the detailed lose event to a single send even if
                            // deactivation repeats.
                            loosePushed = true;
                            PushLoose();
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Subscribes to gear changes, and to nitro only if the car has nitro installed. EmitStart
        /// does nothing if it already ran on activation.
        /// </summary>
        public override void OnRaceStart()
        {
            base.OnRaceStart();

            raceStarted = true;
            gearsUp = 0;
            car.carX.onGearChange += onGearChange;

            nitroAvailable = car.GetComponent<CarUpgradeData>().nitroCount > 0;
            if (nitroAvailable)
                car.onNitro += onNitro;

            EmitStart();
        }

        /// <summary>
        /// Emits at most once per instance. If the level has no sequence, the flag is still set but
        /// nothing is pushed.
        /// </summary>
        void EmitStart()
        {
            if(_emit)
            {
                return;
            }
            _emit = true;

            var seq = Sequence();


            if(seq)GameEvents.Push(GameEvents.Event.RaceStartChapter, "GameMode", seq.mode.ToString(), "Chapter", seq.chapter.ToString(), "Fuel", InfoCarData.instance.gasData.GetAmountInt().ToString());
        }

        void onNitro()
        {
            nitroAt = car.carX.gear;
        }

        /// <summary>
        /// Only upshifts in forward gears are counted, for example 2→3 adds 1. Every change,
        /// downshifts included, adds a grade to gearSwitches.
        /// </summary>
        void onGearChange(int change)
        {
            if (car.carX.gear > 0 && change > 0)
                gearsUp += change;
            gearSwitches.Add(carRpm.GetActionGrade());
        }

        public override void Awake()
        {
            finishPushed = false;
            loosePushed = false;
        }

        /// <summary>
        /// Destruction reports "exit" only if no finish was pushed earlier.
        /// </summary>
        public override void OnDestroy()
        {
            PushFinish("exit");
        }

       

        /// <summary>
        /// Outside the tutorial this pushes the mode-specific win event. In the tutorial it pushes
        /// winEvt with the race time.
        /// </summary>
        void PushWin()
        {
            if (!tutorEvent)
            {
                _PushWinCommon();
                return;
            }

            RaceStats.CarStats rs = stats.GetCarStats(car);
            if (addShiftsNum)
                GameEvents.Push(winEvt, "Time", rs.raceTime.ToString(), "Shift number", gearsUp.ToString());
            else
                GameEvents.Push(winEvt, "Time", rs.raceTime.ToString());
        }

        LevelsSequence Sequence()
        {
            return Settings.Instance.levelData.levelsSequence;
        }

        string StreetType()
        {
            switch (Settings.Instance.levelData.difficulty)
            {
                case LevelData.Difficulty.Easy: return "newbie";
                case LevelData.Difficulty.Medium: return "regular";
                case LevelData.Difficulty.Hard: return "elite";
                default: return "none";
            }
        }

        GameEvents.Event TournamentEvt(bool win)
        {
            // modeEvents is indexed by mode and by win (1) or loss (0). A win then moves forward
            // by the number of rounds played minus one: after round 3 the event is base + 2. A
            // loss always uses the base event.
            return GameEvents.modeEvents[(int)LevelsSequence.RaceEventMode.Underground, win ? 1 : 0] + (win ? Tournament.current.RoundPlayed() - 1 : 0);
        }

        /// <summary>
        /// Possible results are "false start", "crash", "win", "lose" and "exit". Only the first
        /// call per instance is pushed.
        /// </summary>
        void PushFinish(string result)
        {
            if (finishPushed)
            {
                return;
            }

            finishPushed = true;

            if (!tutorEvent)
            {
                _PushFinishCommon(result);
                return;
            }

            GameEvents.Push(exitEvt, "Result", result);
        }

        /// <summary>
        /// Modes not listed push nothing. StoryBoss also records the boss win in Settings before
        /// pushing.
        /// </summary>
        void _PushWinCommon()
        {
            var seq = Sequence();
            if (!seq)
            {
                return;
            }

            switch (seq.mode)
            {
                case LevelsSequence.RaceEventMode.StoryBoss: Settings.Instance.OnBossWin(); GameEvents.Push(GameEvents.modeEvents[(int)LevelsSequence.RaceEventMode.StoryBoss, 1], "Chapter", Career.currentChapter.ToString(), "Car", car.carName); break;
                case LevelsSequence.RaceEventMode.Story:
                case LevelsSequence.RaceEventMode.Division:
                case LevelsSequence.RaceEventMode.ProStreet:
                case LevelsSequence.RaceEventMode.OnlineLadder:
                    {
                        GameEvents.Push(GameEvents.modeEvents[(int)seq.mode, 1], "ChapterRace", Settings.Instance.levelData.name, "Car", car.carName);
                        break;
                    }
                case LevelsSequence.RaceEventMode.StreetRaces:
                    {
                        GameEvents.Push(GameEvents.modeEvents[(int)seq.mode, 1], "ChapterRace", Settings.Instance.levelData.name, "Type", StreetType());
                        break;
                    }
                case LevelsSequence.RaceEventMode.Underground:
                    {
                        GameEvents.Push(TournamentEvt(true), 
                            "Chapter", Career.currentChapter.ToString(), "Boosters", Tournament.current.boosters.AsString(), "Car", car.carName, "Championship", Championship.IsChampionshipDay() ? "true" : "false"
                            );
                        break;
                    }
                case LevelsSequence.RaceEventMode.DailyRaces:
                    {
                        GameEvents.Push(GameEvents.modeEvents[(int)seq.mode, 1], "Chapter", Career.currentChapter.ToString(),
                            "Stage", (DailyRaceController.stage + 1).ToString(), "Car", car.carName);
                        break;
                    }

            }
        }


        void _PushFinishCommon(string result)
        {
            var seq = Sequence();
            if (!seq)
            {
                return;
            }

            switch (seq.mode)
            {
                case LevelsSequence.RaceEventMode.Story:
                case LevelsSequence.RaceEventMode.Division:
                case LevelsSequence.RaceEventMode.ProStreet:
                case LevelsSequence.RaceEventMode.StoryBoss:
                case LevelsSequence.RaceEventMode.OnlineLadder:
                    {
                        GameEvents.Push(GameEvents.modeEvents[(int)seq.mode, 0], "ChapterRace", Settings.Instance.levelData.name, "Result", result);

                        break;
                    }
                case LevelsSequence.RaceEventMode.StreetRaces:
                    {
                        GameEvents.Push(GameEvents.modeEvents[(int)seq.mode, 0], "ChapterRace", Settings.Instance.levelData.name, "Result", result, "Type", StreetType());

                        break;
                    }
                case LevelsSequence.RaceEventMode.Underground:
                    {
                        GameEvents.Push(TournamentEvt(false), "Chapter", Career.currentChapter.ToString(), "Boosters", Tournament.current.boosters.AsString(), "Result", result);

                        // Any result other than "win", including "exit", also pushes the detailed
                        // Underground lose event.
                        if (result.CompareTo("win") != 0)
                        {

                            GameEvents.Push(GameEvents.Event.RaceLoseUnderground,
                                "Chapter", Career.currentChapter.ToString(), "Boosters", Tournament.current.boosters.AsString(), "RaceNumber", Tournament.current.RoundPlayed().ToString(), "Car", car.carName, "Reson", result, 
                                "Championship", Championship.IsChampionshipDay() ? "true" : "false");
                        }

                        break;
                    }

                case LevelsSequence.RaceEventMode.DailyRaces:
                {
                        GameEvents.Push(GameEvents.modeEvents[(int)seq.mode, 0], "Chapter", Career.currentChapter.ToString(),
                            "Stage", (DailyRaceController.stage + 1).ToString(),
                            "Result", result,
                            "Car", car.carName);
                        break;
                    }
            }

        }

        /// <summary>
        /// Pushes the configured loseEvt with the race time, then a detailed lose event.
        /// AiTimeDifference is the race time minus the level's base time.
        /// </summary>
        void PushLoose()
        {

            var data = Settings.Instance.levelData;
            RaceStats.CarStats rs = stats.GetCarStats(car);

            GameEvents.Push(loseEvt, "Time", rs.raceTime.ToString());

            var seq = Settings.Instance.levelData.levelsSequence;

            var parameters = new List<Tuple<string, string>>()
            {
                Tuple.Create("GameMode", seq ? seq.mode.ToString() : "unknown"),
                Tuple.Create("Chapter", seq ? seq.chapter.ToString() : Career.currentChapter.ToString()),
                Tuple.Create("AiTimeDifference", (rs.raceTime - data.CurrentRaceBaseTime()).ToString()),
            };

            if (data.raceType == LevelData.RaceType.Drag)
            {
                string burn = "no";

                float term = car.GetComponent<FakeCarPhysic>().wheelTerm;
                // Wheel term is sorted into quarters. For example, 0.3 gives "50%" and 0.8 gives
                // "100%". A value of Epsilon or less gives "no".
                if (Mathf.Epsilon < term)
                {
                    if (term < 0.25f)
                        burn = "25%";
                    else if (term < 0.5f)
                        burn = "50%";
                    else if (term < 0.75f)
                        burn = "75%";
                    else
                        burn = "100%";
                }

                parameters.Add(Tuple.Create("Burnout ", burn));
            }
            else
            {
                // Opponents plus the player's car.
                parameters.Add(Tuple.Create("Racers", (data.opponentData.Count + 1).ToString()));
            }


            parameters.Add(Tuple.Create("Launch", launchGrade.ToString()));
            // The first two recorded gear changes, or "none" if the car did not shift that often.
            parameters.Add(Tuple.Create("Shift1", gearSwitches.Count > 0 ? gearSwitches[0].ToString() : "none"));
            parameters.Add(Tuple.Create("Shift2", gearSwitches.Count > 1 ? gearSwitches[1].ToString() : "none"));
            // For example, nitro used in third gear is reported as "gear3".
            parameters.Add(Tuple.Create("Nitro", !nitroAvailable ? "not installed" : nitroAt <= 0 ? "not used" : "gear" + nitroAt));


            GameEvents.Push(data.raceType == LevelData.RaceType.Drag ? GameEvents.Event.RaceLoseDrag : GameEvents.Event.RaceLoseInsideCircuit, parameters, false);

        }
    }
