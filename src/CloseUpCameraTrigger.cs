/*
 * Fires a close-up camera callback once, when the player's car is about to finish close to its
 * opponent. Init supplies the callback and both cars and re-arms the trigger. Update then
 * estimates the time to finish as track distance over current speed and checks the horizontal gap
 * between the cars' front points.
 */
using UnityEngine;
using System;
using dependency;

public class CloseUpCameraTrigger : MonoBehaviour
{
    [SerializeField] private float _timeBeforeFinishBegin;
    [SerializeField] private float _timeBeforeFinishEnd;
    [SerializeField] private float _distanceThreshold;

    private Action<TrackControl> _action;
    private CarDragRace _carPlayer;
    private CarDragRace _carOpponent;
    private TrackControl _trackControl;
    private bool _isTriggered;

	void Awake()
	{
		this.RegisterDependency (string.Empty);
	}

	void OnDestroy()
	{
		this.UnregisterDependency (string.Empty);
	}
	
    public void Init(Action<TrackControl> action, CarDragRace carPlayer, CarDragRace carOpponent)
    {
        _action = action;
        _carPlayer = carPlayer;
        _carOpponent = carOpponent;
        _trackControl = TrackControl.Instance;
        _isTriggered = false;
    }

    void Update()
    {
        if (!_isTriggered &&
            _carPlayer != null &&
            _carOpponent != null &&
            _carPlayer.obstacle != null &&
            _carPlayer != _carOpponent &&
            _trackControl != null &&
            _action != null)
        {
            float speed = _carPlayer.carX.velocity.magnitude;
            // Skips near-stationary frames, which would make the time estimate huge or divide by
            // zero.
            if (speed < 0.001f)
                return;
            float timeBeforeFinish = _trackControl.DistanceToFinish(_carPlayer.obstacle) / speed;
			var playerFrontPointPos = _carPlayer.frontPoint.position;
            float distance = Mathf.Abs(playerFrontPointPos.x - _carOpponent.frontPoint.position.x);
            // Both window bounds are exclusive: with distance 200 and speed 50 the estimate is 4
            // s, which fires for Begin 5 and End 1 if the gap is under the threshold.
            if (timeBeforeFinish < _timeBeforeFinishBegin &&
                timeBeforeFinish > _timeBeforeFinishEnd &&
                distance < _distanceThreshold)
            {
                _action(_trackControl);
                _isTriggered = true;
            }
        }
    }
}
