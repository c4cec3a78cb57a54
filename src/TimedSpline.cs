/*
 * Records a trajectory as a ring buffer of samples spaced delta seconds apart and interpolates
 * positions a given time back from the newest. AddPoint resamples each incoming point linearly
 * from the last stored key, carrying the leftover time in unsavedDelta and the raw point in
 * unsavedPoint. Evaluate first interpolates within that leftover span, then steps back through the
 * ring. Init fills every key with one point, so early lookbacks return it.
 */
using UnityEngine;

public class TimedSpline
{
	private float delta;
	private int keysNum;
	private Vector3[] keys;

	private Vector3 unsavedPoint = Vector3.zero;
	private float unsavedDelta;

	private int current;
	public int pointsNum { get { return current; } }

	public Vector3 lastPoint
	{
		get { return keys[current]; }
	}

	public TimedSpline(float period, float delta = 0.002f)
	{
		this.delta = delta <= float.Epsilon ? Time.fixedDeltaTime : delta;
		// The +1 makes the ring cover the whole period: period 1 with delta 0.002 gives 501 keys.
		keysNum = (int)(period / this.delta) + 1;
		keys = new Vector3[keysNum];
	}

	public void Init(Vector3 point)
	{
		unsavedDelta = 0;
		unsavedPoint = point;
		current = 0;
		for (int i = 0; i < keysNum; ++i)
			keys[i] = point;
	}

	public void AddExactNextPoint(Vector3 point)
	{
		current = (current + 1) % keysNum;
		keys[current] = point;
	}

	public void AddPoint(Vector3 point, float period)
	{
		period += unsavedDelta;
		float counter = 0;
		Vector3 prev = keys[current];
		// Example: delta 0.002, no carry, period 0.005 stores keys at k = 0.4 and 0.8, leaving
		// 0.001 to carry into the next call.
		while (counter + delta <= period)
		{
			current = (current + 1) % keysNum;
			counter += delta;
			float k = counter / period;
			keys[current] = k * point + (1 - k) * prev;
		}

		unsavedPoint = point;
		unsavedDelta = period - counter;
	}

	public Vector3 Evaluate(float backTime)
	{
		float k;
		if (backTime < unsavedDelta)
		{
			k = backTime / unsavedDelta;
			return keys[current] * k + (1 - k) * unsavedPoint;
		}

		backTime -= unsavedDelta;
		int delayedFrames = (int)(backTime / delta);
		// Lookbacks longer than the buffer wrap around the ring; adding keysNum keeps the index
		// non-negative.
		int curr = (current - delayedFrames % keysNum + keysNum) % keysNum;
		int next = (curr - 1 + keysNum) % keysNum;
		k = (backTime - delta * delayedFrames) / delta;
		return k * keys[next] + (1 - k) * keys[curr];
	}
}
