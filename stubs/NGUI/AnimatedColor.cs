// Stand-in for NGUI's AnimatedColor: puts its colour (which an animation drives) on the widget each frame.
using UnityEngine;

[RequireComponent(typeof(UIWidget))]
public class AnimatedColor : MonoBehaviour
{
    public Color color = Color.white;

    UIWidget widget;

    void OnEnable()
    {
        widget = GetComponent<UIWidget>();
        LateUpdate();
    }

    void LateUpdate()
    {
        if (widget != null)
            widget.color = color;
    }
}
