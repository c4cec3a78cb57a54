using UnityEngine;

/// <summary>
/// A flash of color over the screen that fades out over duration, laid on the PostProcessor's
/// additive layer. The owner drives it with ManualUpdate, in real time.
/// </summary>
public class ScreenFlash : MonoBehaviour
{
    public Color color = Color.white;
    public float duration = 0.3f;

    float elapsed = -1f;

    public void Play()
    {
        elapsed = 0f;
        Show(1f);
    }

    public void ManualUpdate(float deltaTime)
    {
        if (elapsed < 0f)
            return;
        elapsed += deltaTime;
        if (elapsed >= duration)
        {
            elapsed = -1f;
            Show(0f);
        }
        else
        {
            Show(1f - elapsed / duration);
        }
    }

    void Show(float strength)
    {
        if (PostProcessor.instance)
            PostProcessor.instance.AdditiveLayerColor = color * strength;
    }
}
