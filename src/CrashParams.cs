/*
 * Holds the serialized tuning for the crash effect and exposes it read-only to CrashController. It
 * supplies the impulse and explosion strengths, curves that CrashController evaluates at real
 * seconds since the crash, and the target post-process values for the effect and death phases.
 */
using UnityEngine;
using System;


/// <summary>
/// Описание: Данный класс упрошает задачу выбора параметров эффекта "крэша"
/// </summary>
[Serializable]
public
class
CrashParams
{
	/// <summary>
	/// The time-scale value is passed to SloMoManager every frame of the crash.
	/// </summary>
	public AnimationCurve	TimeScaleCurve	{	get {	return _timeScaleCurve;	}	}
	public AnimationCurve	FovCurve		{	get	{	return _fovCurve;	}	}
	public float Fov 						{	get {	return _fov;	}	}
	public AnimationCurve	EffectCurve		{	get	{	return _effectCurve;	}	}
	public Color			EffectColor		{	get	{	return _effectColor;	}	}
	public float			EffectBloomIntensity		{	get {	return _effectBloomIntensity;		}	}
	public float			EffectBloomThreshold		{	get	{	return _effectBloomThreshold;		}	}
	public float			EffectHdrGamma	{	get	{	return _effectHdrGamma;	}	}

	public	float			VignetteBeginRadius {	get	{	return _vignetteStartRadius;	}	}
	public	float			VignetteExpandRadius {	get	{	return _vignetteEndRadius;	}	}
	public	Color			VignetteColor	{	get	{	return _vignetteColor;	}	}

	public AnimationCurve	DeathCurve		{	get {	return _deathCurve;	}	}
	public float			HeadLeanAngle	{	get	{	return _headLeanAngle;	}	}
	/// <summary>
	/// Seconds of real time that separate the effect phase from the death phase.
	/// </summary>
	public float			DeathTime		{	get	{	return _deathTime;	}	}
	public Color			DeathColor		{	get	{	return _deathColor;	}	}
	public float			DeathBloomThreshold	{	get	{	return _deathBloomThreshold;	}	}
	public float			DeathBloomIntensity	{	get	{	return _deathBloomIntensity;	}	}
	public float			DeathHdrGamma	{	get	{	return _deathHdrGamma;	}	}
	
	// сила, которую прикладывает эффект взрыва к разрушенной машине
	[SerializeField]
	float	_expForceOther		=	3000.0f;	public float ExpForceOther	{	get	{	return _expForceOther;	}	}
	// сила, котоую прикладывает эффект взрыва к игроку. 
	[SerializeField]
	float	_expForcePlayer		=	4000.0f;	public float ExpForcePlayer	{	get {	return _expForcePlayer;	}	}

	/// <summary>
	/// Multiplied by the relative velocity as an impulse on the other body; _forcePlayer does the
	/// same in the opposite direction on the player.
	/// </summary>
	[SerializeField]
	float	_forceOther			=	400.0f;		public float ForceOther		{	get	{	return _forceOther;		}	}
	[SerializeField]
	float	_forcePlayer		=	800.0f;		public float ForcePlayer	{	get	{	return _forcePlayer;	}	}

	[SerializeField]
	AnimationCurve	_timeScaleCurve;
	[SerializeField]
	AnimationCurve	_fovCurve;
	/// <summary>
	/// FOV used where FovCurve is 0.
	/// </summary>
	[SerializeField]
	float	_fov			=	30f;

	[SerializeField]
	AnimationCurve	_effectCurve;
	/// <summary>
	/// Effect values apply where EffectCurve is 0 and fade to the scene's own values at 1.
	/// </summary>
	[SerializeField]
	Color	_effectColor		=	new Color(1, 1, 1, 0.75f);
	
	[SerializeField]
	float	_effectBloomThreshold = 0.5f;
	[SerializeField]
	float	_effectBloomIntensity = 5.0f;
	[SerializeField]
	float	_effectHdrGamma = 0.25f;

	[SerializeField]
	float	_vignetteStartRadius;
	[SerializeField]
	float	_vignetteEndRadius	=	1.5f;
	[SerializeField]
	Color	_vignetteColor;

	[SerializeField]
	AnimationCurve	_deathCurve;
	[SerializeField]
	float	_deathTime = 4.0f;
	//Кренится голова игрока: 
	// 0-не кренится
	// 90-кренится целиком
	[SerializeField]
	float	_headLeanAngle = 30.0f;
	/// <summary>
	/// Death values are reached when DeathCurve reaches 1.
	/// </summary>
	[SerializeField]
	Color	_deathColor = new Color(1.0f, 0.7f, 0.7f, 0.6f);
	[SerializeField]
	float	_deathBloomThreshold;
	[SerializeField]
	float	_deathBloomIntensity = 5.0f;
	[SerializeField]
	float	_deathHdrGamma = 0.75f;
}
