// Stand-in for NGUI's UIWrapContent: keeps a scroll view's children itemSize apart in their on-screen order.
using System.Linq;
using UnityEngine;

public class UIWrapContent : MonoBehaviour
{
    public int itemSize = 100;

    // Orders the active children by position along the scroll view's axis, then spaces them evenly from the origin.
    public void SortBasedOnScrollMovement()
    {
        UIScrollView view = NGUITools.FindInParents<UIScrollView>(gameObject);
        bool horizontal = view == null || view.movement == UIScrollView.Movement.Horizontal;
        var children = transform.Cast<Transform>().Where(t => t.gameObject.activeInHierarchy);
        Transform[] sorted = horizontal
            ? children.OrderBy(t => t.localPosition.x).ToArray()
            : children.OrderByDescending(t => t.localPosition.y).ToArray();
        for (int i = 0; i < sorted.Length; i++)
            sorted[i].localPosition = horizontal ? new Vector3(i * itemSize, 0f, 0f) : new Vector3(0f, -i * itemSize, 0f);
    }
}
