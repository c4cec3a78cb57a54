/*
 * Counts down a radial fill while the button is held. When turboTime has passed, it sends a
 * release to the EventProxy listener and hides itself.
 */
using UnityEngine;

public class TurboButton : MonoBehaviour
{
    public float turboTime;
    public float fillFrom;
    public float fillTo;
    private float elapsed;
    private bool pressed;
    public UISprite circle;

    void Start()
    {
        Reset();
        pressed = false;
        circle.gameObject.SetActive(true);
    }

    void OnPress(bool isDown)
    {
        // A release keeps elapsed, so the next press resumes the countdown instead of restarting
        // it.
        pressed = isDown;
    }

    void Update()
    {
        if (pressed)
        {
            elapsed += Time.deltaTime;
            // The fill runs from fillTo down to fillFrom over turboTime seconds of scaled time:
            // turboTime 2, fillFrom 0.2 and fillTo 1 give 0.6 after one second. A turboTime of 0
            // ends the press on the first held frame.
            float val = Mathf.Clamp01(1 - elapsed/turboTime);
            circle.fillAmount = val * (fillTo - fillFrom) + fillFrom;
            if (val <= 0)
            {
                EventProxy proxy = gameObject.GetComponent<EventProxy>();
                if (proxy && proxy.listener)
                {
                    proxy.listener.OnPress(proxy.id, false, 0);
                }
                elapsed = 0;
                pressed = false;
                // Deactivating the object also runs OnDisable, which sends the same release call.
                gameObject.SetActive(false);
                circle.gameObject.SetActive(false);
            }
        }
    }

    void OnDisable()
    {
        EventProxy proxy = gameObject.GetComponent<EventProxy>();
        if (proxy && proxy.listener)
        {
            proxy.listener.OnPress(proxy.id, false, 0);
        }
    }

    void Reset()
    {
        elapsed = 0;
        circle.fillAmount = 1;
        gameObject.SetActive(true);
        circle.gameObject.SetActive(true);
    }
}
