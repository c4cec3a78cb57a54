using UnityEngine;

/// <summary>
/// Optional detail under a car or scene object. When forced, its owner shows and hides it by
/// enabling and disabling it, and its children follow.
/// </summary>
public class StuffingInstance : MonoBehaviour
{
    public bool forced;

    void OnEnable()
    {
        Show(true);
    }

    void OnDisable()
    {
        Show(false);
    }

    void Show(bool state)
    {
        if (!forced)
            return;
        foreach (Transform child in transform)
            child.gameObject.SetActive(state);
    }
}
