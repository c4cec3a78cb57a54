// Stand-in for NGUI's NGUITools: hierarchy helpers (children, activation, parents, depth) and a sound call that plays nothing.
using UnityEngine;

public static class NGUITools
{
    // Plays nothing; NGUI would return the AudioSource that plays the clip.
    public static AudioSource PlaySound(AudioClip clip)
    {
        return PlaySound(clip, 1f, 1f);
    }

    public static AudioSource PlaySound(AudioClip clip, float volume)
    {
        return PlaySound(clip, volume, 1f);
    }

    public static AudioSource PlaySound(AudioClip clip, float volume, float pitch)
    {
        return null;
    }

    // Instantiates the prefab under the parent with a reset local placement and the parent's layer.
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab, parent != null ? parent.transform : null);
        go.name = prefab.name;
        if (parent != null)
            go.layer = parent.layer;
        Transform t = go.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        return go;
    }

    // The nearest T on the object or its parents, active or not.
    public static T FindInParents<T>(GameObject go) where T : Component
    {
        if (go == null)
            return null;
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            T comp = t.GetComponent<T>();
            if (comp != null)
                return comp;
        }
        return null;
    }

    public static bool GetActive(Behaviour mb)
    {
        return mb != null && mb.enabled && mb.gameObject.activeInHierarchy;
    }

    public static bool GetActive(GameObject go)
    {
        return go != null && go.activeInHierarchy;
    }

    // Activating an object whose children are all inactive activates the children too, down the tree.
    public static void SetActive(GameObject go, bool state)
    {
        if (go == null)
            return;
        if (state)
            Activate(go.transform);
        else
            go.SetActive(false);
    }

    static void Activate(Transform t)
    {
        t.gameObject.SetActive(true);
        for (int i = 0; i < t.childCount; i++)
            if (t.GetChild(i).gameObject.activeSelf)
                return;
        for (int i = 0; i < t.childCount; i++)
            Activate(t.GetChild(i));
    }

    // Whether the object is active and its widget, if it has one, is shown.
    public static bool IsVisibleWidget(GameObject go)
    {
        if (!GetActive(go))
            return false;
        UIWidget w = go.GetComponent<UIWidget>();
        return w == null || w.isShown;
    }

    // Puts the object's panels, or else its widgets, in front of the rest by raising their depth.
    public static void BringForward(GameObject go)
    {
        if (go == null)
            return;
        UIPanel[] panels = go.GetComponentsInChildren<UIPanel>(true);
        if (panels.Length > 0)
        {
            foreach (UIPanel p in panels)
                p.depth += 1000;
            return;
        }
        foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true))
            w.depth += 1000;
    }

    // The first camera that draws the layer, UI cameras first.
    public static Camera FindCameraForLayer(int layer)
    {
        int mask = 1 << layer;
        foreach (UICamera ui in Object.FindObjectsOfType<UICamera>())
        {
            Camera cam = ui.GetComponent<Camera>();
            if (cam != null && cam.enabled && (cam.cullingMask & mask) != 0)
                return cam;
        }
        foreach (Camera cam in Camera.allCameras)
            if ((cam.cullingMask & mask) != 0)
                return cam;
        return null;
    }
}
