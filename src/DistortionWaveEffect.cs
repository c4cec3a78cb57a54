/*
 * Drives a timed distortion wave by writing one shader vector per frame: Play stores the
 * parameters and restarts the clock, Update advances it and calls Apply with time normalized to
 * [0..1], and once inactive writes a zero vector.
 */
using UnityEngine;


public class DistortionWaveEffect
{
	public DistortionWaveEffect(Material material)
	{
		_material = material;
	}

	public void Play(PostProcessor.DistortionWaveEffectParams effectParams)
	{
		_params			= effectParams;
		_invEffectTime	= 1f / effectParams.EffectTime;

		_time			= 0f;
		_isActive		= true;
	}

	public void Update(float dt)
	{
		if (_isActive)
		{
			_time += Time.deltaTime;

			// Clamping lets the last active frame apply normalized time exactly 1 before the
			// effect switches off.
			if (_time > _params.EffectTime)
			{
				_time		= _params.EffectTime;
				_isActive	= false;
			}

			Apply(_params, _time * _invEffectTime);
		}
		else
		{
			_material.SetVector(ShaderPropertyIds.inst.DistortionWaveParams, Vector4.zero);
		}
	}

	public void Apply(PostProcessor.DistortionWaveEffectParams effectParams, float normalizedTime)
	{
		var dist	= effectParams.Distance.Evaluate(normalizedTime);
		var width	= effectParams.Width.Evaluate(normalizedTime);
		var amp		= effectParams.Amp.Evaluate(normalizedTime);

		// With .y = 2/width and .z = -2*dist/width, value * y + z equals 2 * (value - dist) /
		// width; for dist 3, width 2, value 4 gives 1.
		_material.SetVector(ShaderPropertyIds.inst.DistortionWaveParams, new Vector4(amp, 2f / width, -2f * dist / width, 0f));
	}

	public bool IsActive
	{
		get { return _isActive || !Application.isPlaying; } // always active in edit mode
	}

	// VARIABLES

	private Material								_material;

	private bool									_isActive;

	private float									_time;
	private float									_invEffectTime;

	private PostProcessor.DistortionWaveEffectParams	_params;
}
