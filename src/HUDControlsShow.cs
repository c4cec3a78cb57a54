/*
 * Shows or hides a list of HUD objects each frame according to the current race type, the race's
 * enabled controls and a tutorial flag. Each entry's controls are packed into a bit mask in Start.
 * Every Check packs the race's enabled controls the same way, so an entry that requires specific
 * controls passes when the two masks share a bit. The component registers itself as a dependency
 * on Awake only if enabled, and it unregisters on destroy only if that registration happened.
 */
using dependency;
using System.Collections.Generic;
using UnityEngine;

public class HUDControlsShow : MonoBehaviour
{
        public bool isTutorial { get; set; }

        [System.Serializable]
        public class ControlInfo
        {
                public Transform target;
                public List<Race.Controls> controlType = new List<Race.Controls>();
                public bool showInSpecificRace;
                public Race.RaceType raceType;
                public bool hideInTutorial;
                public bool isSpecificControl = true;

                public ControlInfo()
                {
                }

                /// <summary>
                /// Copies the control list into a new list, so editing the copy's controls leaves
                /// the source unchanged; the mask is not copied, so the copy needs Init before its
                /// mask is used.
                /// </summary>
                public ControlInfo(ControlInfo src)
                {
                        target = src.target;
                        isSpecificControl = src.isSpecificControl;
                        controlType = new List<Race.Controls>(src.controlType);
                        showInSpecificRace = src.showInSpecificRace;
                        raceType = src.raceType;
                        hideInTutorial = src.hideInTutorial;
                }

                internal int mask;

                internal void Init()
                {
                        mask = MakeMask(controlType);
                }

                /// <summary>
                /// Sets bit n for each control whose integer value n is below 32, so a list of
                /// values 0 and 3 gives binary 1001 = 9. Values of 32 or more are skipped because
                /// an int holds only 32 bits, and an empty list gives 0.
                /// </summary>
                public static int MakeMask(List<Race.Controls> controlType)
                {
                        int result = 0;
                        foreach (var c in controlType)
                        {
                                int i = (int) c;
                                if (i < 32)
                                        result |= (1 << i);
                        }
                        return result;
                }
        }

        private Race race;
        public List<ControlInfo> controls;

        private bool registred = false;
        
        void Awake()
        {
                if (enabled)
                {
                        registred = true;
                        this.RegisterDependency<HUDControlsShow>();
                }
        }

        void OnDestroy()
        {
                if (registred)
                {
                        this.UnregisterDependency<HUDControlsShow>();
                }
        }

        void Start()
        {
                race = Race.Instance;

                Check();

                foreach (var c in controls)
                {
                        c.Init();
                }
        }



        void Check()
        {
                int currentContorlsMask = ControlInfo.MakeMask(race.enabledControls.GetList());
                foreach (var control in controls)
                {
                        if (control.target != null && control.target.gameObject != null && race != null)
                        {
                                bool value = true;

                                if (control.showInSpecificRace)
                                {
                                        value &= race.raceType == control.raceType;
                                }

                                if (control.isSpecificControl)
                                {
                                        // One shared bit is enough, so an entry listing two
                                        // controls stays visible while either of them is enabled.
                                        value &= (currentContorlsMask & control.mask) != 0;
                                }

                                // The tutorial rule is applied last and overrides the race type
                                // and control checks.
                                if (isTutorial && control.hideInTutorial)
                                {
                                        value = false;
                                }

                                control.target.gameObject.SetActive(value);
                        }
                }
        }


        void Update()
        {
                Check();
        }
}
