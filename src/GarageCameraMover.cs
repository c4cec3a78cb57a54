/*
 * Orbits the camera around a point of interest, using a distance, a polar angle and an azimuth.
 * Each frame it eases the current values toward the desired ones, or, in random animation mode, it
 * instead plays clips from the camera's Animation component one after another. Init sets current
 * and desired values together. SetDesired changes only the targets and works out the target
 * position, which Update checks to fire the one-shot onFinished callback. SetDesired and
 * MinimizeAzimuth shift the azimuth by whole turns so that easing does not spin the long way
 * round.
 */
using UnityEngine;

public class GarageCameraMover : MonoBehaviour
{
    [SerializeField] private Camera mainCamera;
    [SerializeField] private float positionFadeTime = 0.5f;
    /// <summary>
    /// When true, only the polar angle eases; the point, distance and azimuth jump straight to
    /// their targets because Update uses a factor of 1 for them.
    /// </summary>
    [SerializeField] private bool fadeOnlyPolar;

    private Vector3 _poi;
    private float _distance;
    private float _polar;
    private float _azimuth;

    private Vector3 _desiredPoi;
    private float _desiredDistance;
    private float _desiredPolar;
    private float _desiredAzimuth;

    /// <summary>
    /// Computed only in SetDesired; Update fires onFinished once the camera comes within 0.1 units
    /// of it.
    /// </summary>
    private Vector3 _desiredPosition;


    private bool _randomAnimationMode;
    private Animation _animation;
    private string[] _animationClipNames;
    private int _lastClip;

    void OnEnable()
    {
        // Collects every clip name on the camera's Animation so one can be picked by index. The -1
        // lets the first random pick be any clip.
        _animation = mainCamera.GetComponent<Animation>();
        _lastClip = -1;
        if (_animation != null)
        {
            _animationClipNames = new string[_animation.GetClipCount()];
            int i = 0;
            foreach (AnimationState state in _animation)
            {
                _animationClipNames[i] = state.name;
                i++;
            }
        }
    }

    void PlayRandomCameraAnimation()
    {
        int nextClip = Random.Range(0, _animationClipNames.Length);
        // Avoids playing the same clip twice in a row by stepping to the next index with
        // wraparound: with 3 clips, a repeat pick of 2 becomes 0. With a single clip, (0+1)%1 is
        // 0, so it repeats.
        if (_lastClip == nextClip)
            nextClip = (nextClip + 1) % _animationClipNames.Length;
        _animation.Play(_animationClipNames[nextClip]);
        _lastClip = nextClip;
    }

    public void SetRandomAnimationMode(bool isEnabled)
    {
        if (_randomAnimationMode != isEnabled)
        {
            _randomAnimationMode = isEnabled;
            if (_animation != null)
            {
                if (isEnabled)
                    PlayRandomCameraAnimation();
                else
                    _animation.Stop();
            }
        }
    }

    public void SetDesired(Vector3 poi, float distance, float polar, ref float azimuthInp)
    {
        // Shifts both the input and the current azimuth by a full turn when both are past ±360.
        // The gap between them stays the same: 400 and 370 become 40 and 10. The shifted input
        // goes back to the caller through ref.
        if (azimuthInp > 360 && _azimuth > 360)
        {
            azimuthInp -= 360;
            _azimuth -= 360;
        }
        else
        if (azimuthInp < -360 && _azimuth < -360)
        {
            azimuthInp += 360;
            _azimuth += 360;
        }

        _desiredPoi = poi;
        _desiredDistance = distance;
        _desiredPolar = polar;
        _desiredAzimuth = azimuthInp;
        // The eye direction starts as +X, is tilted by the polar angle about Z and then turned by
        // the azimuth about world up. The camera sits this far back from the point along that
        // direction.
        Vector3 eyeDir = Quaternion.AngleAxis(_desiredAzimuth, Vector3.up) * Quaternion.AngleAxis(-_desiredPolar, Vector3.forward) * Vector3.right;
        _desiredPosition = _desiredPoi - eyeDir * _desiredDistance;
    }

    public void MinimizeAzimuth(float azimuthInp)
    {
        // Wraps the current azimuth into 0..360, then moves it one turn up or down if that brings
        // it closer to azimuthInp. For example, 350 against 10 gives delta 340; delta-360 is -20,
        // which is smaller, so _azimuth becomes -10 and easing turns 20 degrees instead of 340.
        while (_azimuth > 360)
        {
            _azimuth -= 360;
        }
        while (_azimuth < 0)
        {
            _azimuth += 360;
        }

        float delta = _azimuth - azimuthInp;
        float absDelta = Mathf.Abs(delta);
        if (Mathf.Abs(delta + 360) < absDelta)
        {
            _azimuth += 360;
        }
        else
        if (Mathf.Abs(delta - 360) < absDelta)
        {
            _azimuth -= 360;
        }
    }

    public void Init(Vector3 poi, float distance, float polar, float azimuthInp)
    {
        // Current and desired values are equal after this, so the camera does not ease.
        _desiredPoi = _poi = poi;
        _desiredDistance = _distance = distance;
        _desiredPolar = _polar = polar;
        _desiredAzimuth = _azimuth = azimuthInp;
    }

    public delegate void OnMoverFinished();

    /// <summary>
    /// One-shot: Update clears it before invoking it, so the handler can set a new callback without
    /// it being wiped.
    /// </summary>
    public OnMoverFinished onFinished;

    public void Update()
    {
        if (!_randomAnimationMode)
        {
            // k is the share of the remaining gap closed this frame, giving an exponential ease:
            // deltaTime 0.02 with a fade time of 0.5 gives k = 0.04, or 4% per frame. Outside play
            // mode k is 1, so the camera snaps.
            float k = Application.isPlaying ? Time.deltaTime / positionFadeTime : 1f;

            float k_2 = fadeOnlyPolar ? 1 : k;

            _poi += (_desiredPoi - _poi) * k_2;
            _distance += (_desiredDistance - _distance) * k_2;

            _polar += (_desiredPolar - _polar) * k;

            float deltaAzimtuh = _desiredAzimuth - _azimuth;
            _azimuth += deltaAzimtuh * k_2;

            Vector3 eyeDir = Quaternion.AngleAxis(_azimuth, Vector3.up) * Quaternion.AngleAxis(-_polar, Vector3.forward) * Vector3.right;
            mainCamera.transform.position = _poi - eyeDir * _distance;
            mainCamera.transform.LookAt(_poi);

            // Compares the camera's actual position with the position stored by SetDesired.
            if (Vector3.Distance(mainCamera.transform.position, _desiredPosition) < 0.1f)
            {
                var t = onFinished;
                onFinished = null;
                if (t != null)
                {
                    t();
                }
            }
        }
        else if (_animation != null && !_animation.isPlaying)
        {
            // In random mode, a new clip starts as soon as the previous one stops playing.
            PlayRandomCameraAnimation();
        }
    }
}
