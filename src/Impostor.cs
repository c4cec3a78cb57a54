using UnityEngine;

/// <summary>
/// Flat stand-in for a piece of distant scenery: a quad of the impostor atlas, standing upright on
/// this object's position in its right and up axes. ImpostorManager batches the quads of a group
/// into one mesh, ordered by segmentIndex.
/// </summary>
public class Impostor : MonoBehaviour
{
    [SerializeField]
    int segmentIndex;
    [SerializeField]
    Vector2 size = Vector2.one;
    [SerializeField]
    Rect uvRect = new Rect(0f, 0f, 1f, 1f);

    public int SegmentIndex { get { return segmentIndex; } }

    /// <summary>
    /// Writes the quad's four corners (bottom left, top right, bottom right, top left, as the
    /// batch's triangles take them) at writeIndex and moves writeIndex past them.
    /// </summary>
    public void PushQuad(Color32 color, Vector3[] vertices, Vector2[] texcoords, Color32[] colors, ref int writeIndex)
    {
        Vector3 right = transform.right * (size.x * 0.5f * transform.lossyScale.x);
        Vector3 up = transform.up * (size.y * transform.lossyScale.y);
        Vector3 p = transform.position;
        vertices[writeIndex] = p - right;
        vertices[writeIndex + 1] = p + right + up;
        vertices[writeIndex + 2] = p + right;
        vertices[writeIndex + 3] = p - right + up;
        texcoords[writeIndex] = new Vector2(uvRect.xMin, uvRect.yMin);
        texcoords[writeIndex + 1] = new Vector2(uvRect.xMax, uvRect.yMax);
        texcoords[writeIndex + 2] = new Vector2(uvRect.xMax, uvRect.yMin);
        texcoords[writeIndex + 3] = new Vector2(uvRect.xMin, uvRect.yMax);
        for (int i = 0; i < 4; ++i)
            colors[writeIndex + i] = color;
        writeIndex += 4;
    }
}
