/*
 * Holds one camera slot's state for an ImpostorGroup: an impostor tint whose alpha fades between 0
 * and 255 over half a second, plus an active flag. Activate shows the impostors and asks the owner
 * to hide its real scene objects for this slot; Deactivate does the reverse. Update has to run
 * each frame for a fade to advance.
 */
using UnityEngine;

public class ImpostorGroupContext
{
    const float TimeToFade = 0.5f;

    /// <summary>
    /// Alpha starts at 0, so a new context is hidden and isVisible is false.
    /// </summary>
    Color32 _color = new Color32(255, 255, 255, 0);
    float _fadeDelta = 1.0f;
    bool _fadeEnabled;
    float _fadeTime;
	float _fadeFrom;
    ImpostorGroup _owner;

    public ImpostorGroup owner
    {
        get { return _owner; }
    }
    public bool active;

    public Color32 color
    {
        get
        {
            return _color;
        }
    }

    public bool isVisible
    {
        get
        {
            return _color.a > 0;
        }
    }

    public int CameraContextIndex
    {
        get;
        private set;
    }

    public ImpostorGroupContext(ImpostorGroup group, int cameraContextIndex)
    {
        _owner = group;
        CameraContextIndex = cameraContextIndex;
    }

    public void Update(float dt)
    {
        if (_fadeEnabled)
        {
            _fadeTime -= Time.deltaTime;
            if (_fadeTime < 0)
            {
                _fadeEnabled = false;
                _fadeTime = 0;
            }

            // Example: showing from alpha 0 gives _fadeDelta 510 per second; with 0.25 s left,
            // alpha is 0 + 0.25 × 510 ≈ 127, and at the end _fadeTime is clamped to 0 so alpha
            // lands on 255.
            _color.a = (byte)(_fadeFrom + (TimeToFade - _fadeTime) * _fadeDelta);
        }
    }

    public void ShowImpostors(bool fadeIn = true)
    {
        if (!fadeIn)
        {
            _fadeEnabled = false;
            _color.a = 255;
        }
        else
        {
            _fadeEnabled = true;
            _fadeTime = TimeToFade;
            _fadeFrom = _color.a;
			// Fades start from the current alpha, so reversing mid-fade continues from there,
			// again over a full 0.5 s.
			_fadeDelta = (255.0f - _color.a) / TimeToFade;
        }
    }

    public void HideImpostors(bool fadeOut = true)
    {
        if (!fadeOut)
        {
            _fadeEnabled = false;
            _color.a = 0;
        }
        else
        {
            _fadeEnabled = true;
            _fadeTime = TimeToFade;
            _fadeFrom = _color.a;
            _fadeDelta = (0.0f - _color.a) / TimeToFade;
        }
    }

    public void Activate(bool fade = true)
    {
        active = true;
        ShowImpostors(fade);
        owner.SetSceneGameObjectsVisibility(CameraContextIndex, false);
    }

    public void Deactivate(bool fade = true)
    {
        active = false;
        HideImpostors(fade);
        owner.SetSceneGameObjectsVisibility(CameraContextIndex, true);
    }
}
