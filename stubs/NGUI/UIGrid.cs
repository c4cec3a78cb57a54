// Stand-in for NGUI's UIGrid: lays the active children out in cells, maxPerLine to a line (0: one line).
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public enum Arrangement
    {
        Horizontal,
        Vertical
    }

    public Arrangement arrangement = Arrangement.Horizontal;
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;

    bool pending;

    // Asks for a layout at the next Update.
    public bool repositionNow
    {
        set
        {
            if (value)
            {
                pending = true;
                enabled = true;
            }
        }
    }

    void Start()
    {
        Reposition();
    }

    void Update()
    {
        if (pending)
            Reposition();
    }

    // Rows go down and columns go right from the first child's cell at the origin; each child keeps its z.
    public void Reposition()
    {
        pending = false;
        var children = new List<Transform>();
        foreach (Transform t in transform)
            if (t.gameObject.activeSelf)
                children.Add(t);
        int x = 0;
        int y = 0;
        foreach (Transform t in children)
        {
            float z = t.localPosition.z;
            t.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * x, -cellHeight * y, z)
                : new Vector3(cellWidth * y, -cellHeight * x, z);
            if (++x >= maxPerLine && maxPerLine > 0)
            {
                x = 0;
                ++y;
            }
        }
    }
}
