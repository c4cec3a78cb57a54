// Stand-in for Unity's LineRenderer: the points of a line, two by default.
namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= positions.Length)
            {
                Debug.LogError("LineRenderer.SetPosition: index " + index + " is out of bounds.");
                return;
            }
            positions[index] = position;
        }
    }
}
