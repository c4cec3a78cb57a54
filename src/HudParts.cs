/*
 * HUD screen that registers its widgets and named parts with the dependency container on Awake so
 * other scripts can resolve them. It toggles the pause button's screen input when the screen is
 * activated or deactivated. Widgets left unassigned are skipped in both registration and
 * unregistration.
 */
using UnityEngine;
using dependency;
using System.Collections.Generic;


public class HudParts : IScreen
{

        [SerializeField]
        ActionButton pauseBtn;

        public AmmoClip ammoClip;
        public TargetSight targetSight;
        public BossDistance bossDistance;
        public Svetofor svetofor;

        public GoHud go;


        [System.Serializable]
        public class HudUIPart
        {
                public string name;
                public GameObject part;
        }


        public List<HudUIPart> parts;

        public override bool Optimize { get { return true; } } // это может сделать оптимизацию. смотреть в описания

        void Awake()
        {
                if (ammoClip) this.RegisterDependency(ammoClip);
                if (targetSight) this.RegisterDependency(targetSight);
                if (bossDistance) this.RegisterDependency(bossDistance);
                if (svetofor) this.RegisterDependency(svetofor);
                // The pause and Go widgets use explicit keys, so OnDestroy must unregister them
                // with the same strings.
                if (pauseBtn) this.RegisterDependency(pauseBtn, "pauseBtn");
                if (go) this.RegisterDependency(go, "Go");

                // Each part is registered under its own name string, which is the key a resolver
                // such as HudPartActivator passes to look it up.
                for (int i = 0; i < parts.Count; i++)
                        parts[i].RegisterDependency(parts[i].name);
        }

        void OnDestroy()
        {
                if (ammoClip) this.UnregisterDependency(ammoClip);
                if (targetSight) this.UnregisterDependency(targetSight);
                if (bossDistance) this.UnregisterDependency(bossDistance);
                if (svetofor) this.UnregisterDependency(svetofor);
                if (pauseBtn) this.UnregisterDependency(pauseBtn, "pauseBtn");
                if (go) this.UnregisterDependency(go, "Go");
        }

        public override void Activate()
        {
                ActivatePause(true);
        }

        public override void OnDeactivate()
        {
                ActivatePause(false);
        }

        /// <summary>
        /// Visibility does not depend on the flag: the button is hidden in online ladder sequences
        /// and shown otherwise. The flag only turns the button's screen input on or off.
        /// </summary>
        public void ActivatePause(bool activate)
        {
                if (pauseBtn)
                {
                        LevelData level = Settings.Instance.levelData;
                        // Each link of the chain is tested before use, so a missing level or
                        // sequence falls through to showing the button.
                        if (level && level.levelsSequence && level.levelsSequence.mode == LevelsSequence.RaceEventMode.OnlineLadder)
                        {
                                pauseBtn.gameObject.SetActive(false);
                        }
                        else
                        {
                                pauseBtn.gameObject.SetActive(true);
                        }

                        ScreenController.ScreenInput.SetInput(pauseBtn.gameObject, activate);
                }
        }
}
