/*
 * Plays the nitro particle emitters while the car's turbo charge is active. A parent name ending
 * in "_slalom" marks the slalom variant. In a Custom race, each variant is not started during a
 * stage of the other type.
 */
using UnityEngine;

[AddComponentMenu("Vfx/Nitro")]
public class VfxNitro : MonoBehaviour
{
    [SerializeField]
    ParticleSystem[]emitters;

	CarDragRace _car;
    bool _effectEnabled;
    bool _started;
    LevelData.RaceType _skipRaceType;
    NitroEffectType _effectType;
	
	void Awake()
	{
        if (Race.IsTestRace())
        {
            gameObject.SetActive(false);
            return;
        }

        _car = gameObject.GetComponentOnParent<CarDragRace>();

        if (transform.parent.name.EndsWith("_slalom"))
        {
            _effectType = NitroEffectType.Slalom;
        }
        else
        {
            _effectType = NitroEffectType.Drag;
        }

        var levelData = Settings.Instance.levelData;

        if (levelData != null && levelData.raceType == LevelData.RaceType.Custom)
        {
            _skipRaceType = _effectType == NitroEffectType.Slalom ? LevelData.RaceType.Drag : LevelData.RaceType.Slalom;
        }
        else
        {
            // Outside Custom races, the skip applies only when the current stage equals Custom.
            _skipRaceType = LevelData.RaceType.Custom;
        }
	}
	
	void Update()
    {
		if (_effectEnabled != _car.IsTurboChargeActive)
        {
            _effectEnabled = _car.IsTurboChargeActive;
            // This return comes after _effectEnabled is updated, so a skipped start is not retried
            // until the turbo state changes again; once started, a stop always goes through.
            if (!_started && Settings.Instance.levelData != null && Settings.Instance.levelData.CurrentRaceStage == _skipRaceType)
            {
                return;
            }
            _started = _effectEnabled;
            foreach (ParticleSystem ps in emitters)
            {
                if (_effectEnabled)
                {
                    ps.Play();
                }
                else
                {
                    ps.Stop();
                }
            }
        }
	}
}
