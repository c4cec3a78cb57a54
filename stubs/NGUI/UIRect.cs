// Stand-in for NGUI's UIRect: the base of widgets and panels, with cached parts, the root, anchors and the game's freeze switch.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    // One side's anchor: the target it follows, where on the target (0..1) and a pixel offset.
    [System.Serializable]
    public class AnchorPoint
    {
        public Transform target;
        public float relative;
        public int absolute;

        public AnchorPoint(float relative)
        {
            this.relative = relative;
        }

        public void SetHorizontal(Transform parent, float localPos)
        {
            target = parent;
            absolute = Mathf.FloorToInt(localPos + 0.5f);
        }

        public void SetVertical(Transform parent, float localPos)
        {
            target = parent;
            absolute = Mathf.FloorToInt(localPos + 0.5f);
        }
    }

    public AnchorPoint leftAnchor = new AnchorPoint(0f);
    public AnchorPoint rightAnchor = new AnchorPoint(1f);
    public AnchorPoint bottomAnchor = new AnchorPoint(0f);
    public AnchorPoint topAnchor = new AnchorPoint(1f);

    bool frozen;

    public GameObject cachedGameObject => gameObject;
    public Transform cachedTransform => transform;

    public UIRoot root => NGUITools.FindInParents<UIRoot>(gameObject);

    public abstract float alpha { get; set; }

    // Anchors all four sides to the target's edges with no offset.
    public void SetAnchor(Transform t)
    {
        foreach (AnchorPoint a in new[] { leftAnchor, rightAnchor, bottomAnchor, topAnchor })
        {
            a.target = t;
            a.absolute = 0;
        }
        leftAnchor.relative = bottomAnchor.relative = 0f;
        rightAnchor.relative = topAnchor.relative = 1f;
    }

    // The game's switch to stop layout work on hidden screens; nothing is laid out here, so it is only kept.
    public void Freeze()
    {
        frozen = true;
    }

    public void UnFreeze()
    {
        frozen = false;
    }
}
