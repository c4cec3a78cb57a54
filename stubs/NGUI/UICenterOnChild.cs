// Stand-in for NGUI's UICenterOnChild: remembers the child it centres on and calls onStart and onFinished.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
    public delegate void Callback();

    // The game's switch to centre without the spring; centring is always at once here.
    public static bool immediate;

    public Callback onStart;
    public Callback onFinished;

    GameObject centered;

    public GameObject centeredObject => centered;

    public void CenterOn(Transform target)
    {
        centered = target != null ? target.gameObject : null;
        onStart?.Invoke();
        onFinished?.Invoke();
    }
}
