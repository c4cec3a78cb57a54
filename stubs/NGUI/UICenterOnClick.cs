// Stand-in for NGUI's UICenterOnClick: a click centres the parent UICenterOnChild on this object.
using UnityEngine;

public class UICenterOnClick : MonoBehaviour
{
    public void OnClick()
    {
        UICenterOnChild center = NGUITools.FindInParents<UICenterOnChild>(gameObject);
        if (center != null && center.enabled)
            center.CenterOn(transform);
    }
}
