using UnityEngine;

/// <summary>
/// Puts the camera it sits on into the PostProcessor's context: the main camera into the first,
/// and the second camera that CreateSecondaryCamera makes for split screen into the second.
/// </summary>
[RequireComponent(typeof(Camera))]
public class PostProcessorAttacher : MonoBehaviour
{
    int context;

    void Start()
    {
        var pp = PostProcessor.instance;
        if (!pp || context >= pp.ContextCount)
            return;
        int prev = pp.SelectActiveContext(context);
        pp.activeCamera = GetComponent<Camera>();
        pp.SelectActiveContext(prev);
    }

    /// <summary>
    /// A copy of this camera for the second player, without the main camera tag or an audio
    /// listener of its own.
    /// </summary>
    public Camera CreateSecondaryCamera()
    {
        var copy = Instantiate(gameObject);
        copy.name = name + "_secondary";
        copy.tag = "Untagged";
        copy.GetComponent<PostProcessorAttacher>().context = 1;
        var listener = copy.GetComponent<AudioListener>();
        if (listener)
            listener.enabled = false;
        return copy.GetComponent<Camera>();
    }
}
