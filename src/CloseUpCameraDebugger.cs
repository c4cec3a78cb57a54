/*
 * Simulates a two-car drag finish in the editor so a spline-driven close-up camera can be
 * previewed without a real race. Turning play on resets a run: the two front points of the sibling
 * SplineDrivenCameraController are placed on the x axis and given start speeds. Each later Update
 * moves them by speed times a scaled real-time step, then adds acceleration. The nested bridge
 * hands this simulated clock and car 1 data to the camera controller, and the camera can write
 * back a time scale that slows or speeds up the simulation. A run stops after timeBeforeFinish
 * plus timeAfterFinish simulated seconds, and restarts on the next frame when loop is set.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CloseUpCameraDebugger : MonoBehaviour
{
    private class CloseUpCameraDataBridge : SplineDrivenCameraController.ICloseUpCameraDataBridge
    {
        private CloseUpCameraDebugger _parent;

        public CloseUpCameraDataBridge(CloseUpCameraDebugger parent)
        {
            _parent = parent;
        }

        /// <summary>
        /// Counts down in simulated seconds and goes negative once the run passes the finish
        /// moment; for example, with timeBeforeFinish 5 and 3.5 s elapsed it reports 1.5.
        /// </summary>
        public float timeBeforeFinish { get { return _parent.timeBeforeFinish - _parent._time; } }
        public float deltaTime { get { return _parent._deltaTime; } }
        /// <summary>
        /// Write-only: the camera controller sets the factor that multiplies each real frame step
        /// in the Playing branch.
        /// </summary>
        public float timeScale { set { _parent._timeScale = value; } }
        public float deltaTimeReal { get { return _parent._deltaTimeReal; } }
        public float car1_speedKMH { get { return _parent._car1_Speed; } }
        public Vector3 car1_frontPointPosition { get { return _parent._cameraController.frontPoint1.position; } }
        public void Update() { }
    }

    public SplineDrivenCameraController.ICloseUpCameraDataBridge DebuggerCloseUpCameraDataBridge()
    {
        return new CloseUpCameraDataBridge(this);
    }

    [SerializeField] private bool play;
    [SerializeField] private bool loop;
    [SerializeField] private float car1_StartSpeed;
    [SerializeField] private float car1_Accel;
    [SerializeField] private float car2_StartSpeed;
    [SerializeField] private float car2_Accel;
    [SerializeField] private float cars_DeltaPosition;
    [SerializeField] private float timeBeforeFinish;
    [SerializeField] private float timeAfterFinish;

    private float _time;
    private float _deltaTime;
    private float _deltaTimeReal;

    private SplineDrivenCameraController _cameraController;

    private float _car1_Speed;
    private float _car2_Speed;
    private float _prevTimeStamp;

    private float _timeScale = 1;

    private State _state = State.Disabled;

    enum State
    {
        Playing,
        Disabled
    }

    public bool isPlaying { get { return play; } }

    void Awake()
    {
        _cameraController = GetComponent<SplineDrivenCameraController>();
    }

    void Update()
    {
        if (!play)
        {
            _state = State.Disabled;
        }
        else if (_state == State.Disabled)
        {
            _state = State.Playing;
            _time = 0;
            _deltaTime = 0;
            _timeScale = 1;
            _prevTimeStamp = Time.realtimeSinceStartup;
            // A run starts on the first Update with play on while the state is Disabled; car 1
            // starts cars_DeltaPosition ahead of car 2's fixed x of -300.
            _cameraController.frontPoint1.position = SetVectorX(_cameraController.frontPoint1.position, -300 + cars_DeltaPosition);
            _cameraController.frontPoint2.position = SetVectorX(_cameraController.frontPoint2.position, -300);
            _car1_Speed = car1_StartSpeed;
            _car2_Speed = car2_StartSpeed;
        }
        else if (_state == State.Playing)
        {
            float currentTimeStamp = Time.realtimeSinceStartup;
            // The step is measured from realtimeSinceStartup, so it reflects wall-clock time
            // between updates even in edit mode.
            _deltaTimeReal = currentTimeStamp - _prevTimeStamp;
            _deltaTime = _deltaTimeReal * _timeScale;
            _time += _deltaTime;
            _prevTimeStamp = currentTimeStamp;
            // Positions advance with the speed from before this frame's acceleration; for example,
            // speed 20 and accel 4 over 0.5 s moves 10 units, and the speed then becomes 22.
            _cameraController.frontPoint1.position = SetVectorX(_cameraController.frontPoint1.position, _cameraController.frontPoint1.position.x + _car1_Speed * _deltaTime);
            _cameraController.frontPoint2.position = SetVectorX(_cameraController.frontPoint2.position, _cameraController.frontPoint2.position.x + _car2_Speed * _deltaTime);
            _car1_Speed += car1_Accel * _deltaTime;
            _car2_Speed += car2_Accel * _deltaTime;

            if (_time >= timeBeforeFinish + timeAfterFinish)
            {
                _deltaTime = 0;
                _timeScale = 1;
                _state = State.Disabled;
                // Setting play to loop makes the next Update take the restart branch when looping;
                // otherwise the component stays Disabled.
                play = loop;
            }
        }
    }

    Vector3 SetVectorX(Vector3 vec, float val)
    {
        return new Vector3(val, vec.y, vec.z);
    }
}
