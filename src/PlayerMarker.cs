/*
 * Draws a marker mesh from a timed spline of recorded points. AddPoint damps each new point's
 * height toward the previous one. Each unpaused frame, Update rebuilds the mesh: a small quad at
 * the spline's start when the curve has moved little in x, otherwise a ribbon trail sampled across
 * the record time. The renderer is hidden while the frame's time step is zero.
 */
using UnityEngine;

public class PlayerMarker : MonoBehaviour
{
    public float recordTime = 5;
    public TimedSpline xyCurve;
    private Vector3[] verticesTrail;
    private Vector2[] textureCoordinatesTrail;
    private int[] trianglesTrail;

    /// <summary>
    /// Sampling interval along the spline; with recordTime 5 the trail takes 5 / 0.25 = 20 samples
    /// and 40 vertices.
    /// </summary>
    float step = 0.25f;

    public float width = 0.002f;

    Vector3[] vertexesSimple = new Vector3[4];

    int[] trianglesSimple =
    {
            0,1,3,
            0,3,2
    };

    Vector2[] textureCoordinatesSimple =
    {
            new Vector2(1,1),
            new Vector2(1,0),
            new Vector2(0.5f,1),
            new Vector2(0.5f,0)
    };

    private int vertexNumTrail = -1;
    void Start()
    {
        Mesh mesh = new Mesh();
        GetComponent<MeshFilter>().mesh = mesh;

        if (xyCurve == null)
        {
            xyCurve = new TimedSpline(recordTime, 0.002f);
        }

        // Queue 4001 draws after Unity's overlay queue at 4000; it is set on the shared material,
        // so all renderers sharing it are affected.
        GetComponent<Renderer>().sharedMaterial.renderQueue = 4001;
    }


    void SimpleMesh()
    {
        float half = width * 0.5f;

        Vector3[] vertexes = vertexesSimple;
        Vector3 pos = xyCurve.Evaluate(0);
        // Corners sit half the width from the start point in x and y; with the fixed UVs, the quad
        // shows the texture's U range from 0.5 to 1.
        vertexes[0] = new Vector3(Vector3.right.x, Vector3.up.y, 0) * half + pos;
        vertexes[1] = new Vector3(Vector3.right.x, -Vector3.up.y, 0) * half + pos;

        vertexes[2] = new Vector3(Vector3.left.x, Vector3.up.y, 0) * half + pos;
        vertexes[3] = new Vector3(Vector3.left.x, -Vector3.up.y, 0) * half + pos;

        int[] triangles = trianglesSimple;

        Vector2[] textureCoords = textureCoordinatesSimple;

        Mesh mesh = GetComponent<MeshFilter>().mesh;
        mesh.Clear();

        mesh.vertices = vertexes;
        mesh.uv = textureCoords;
        mesh.triangles = triangles;
    }

    void GetBuffers(ref Vector3[] verticies, ref Vector2[] tectureCords, ref int[] triangles, ref int vertexNum, int size)
    {
        // Arrays are reallocated only when more vertices are needed; 40 vertices form 20 columns,
        // giving 19 quads and 19 * 2 * 3 = 114 triangle indices.
        if (vertexNum < size)
        {
            vertexNum = size;

            verticies = new Vector3[vertexNum];
            tectureCords = new Vector2[vertexNum];

            int halfVertexNum = vertexNum / 2;

            triangles = new int[(halfVertexNum - 1) * 2 * 3];
        }
    }

    void MeshWithTail()
    {
        int step_num = Mathf.RoundToInt(recordTime / step);

        int vertexNum = step_num * 2;
        GetBuffers(ref verticesTrail,
                   ref textureCoordinatesTrail,
                   ref trianglesTrail,
                   ref vertexNumTrail,
                   vertexNum);

        Vector3[] vertices = verticesTrail;

        int[] triangles = trianglesTrail;
        Vector2[] textureCoords = textureCoordinatesTrail;


        int vertexPositionCoord = 0;
        int trianglesPosition = 0;
        int textureCoordPosition = 0;

        float half = width * 0.5f;
        for (int i = 0; i < step_num; i++)
        {
            Vector3 pos = xyCurve.Evaluate(i * step);
            vertices[vertexPositionCoord++] = Vector3.up * half + pos;
            vertices[vertexPositionCoord++] = -Vector3.up * half + pos;

            if (i < step_num - 1)
            {
                // After column i is written, vertexPositionCoord points past its bottom vertex, so
                // the two triangles join column i (count - 2 and count - 1) to column i + 1 (count
                // and count + 1).
                triangles[trianglesPosition++] = vertexPositionCoord - 1;
                triangles[trianglesPosition++] = vertexPositionCoord + 1;
                triangles[trianglesPosition++] = vertexPositionCoord - 2;

                triangles[trianglesPosition++] = vertexPositionCoord;
                triangles[trianglesPosition++] = vertexPositionCoord - 2;
                triangles[trianglesPosition++] = vertexPositionCoord + 1;
            }

            // U falls from 1 at time 0 toward 0; with 20 samples the last column gets 1 - 19/20 =
            // 0.05.
            float textCoord = 1 - (float)i / step_num;
            textureCoords[textureCoordPosition++] = new Vector2(textCoord, 1);
            textureCoords[textureCoordPosition++] = new Vector2(textCoord, 0);
        }

        Mesh mesh = GetComponent<MeshFilter>().mesh;
        mesh.vertices = vertices;
        mesh.triangles = triangles;
        mesh.uv = textureCoords;
    }

    void UpdateMesh()
    {
        float x0, x1;
        Vector3 pos0 = xyCurve.Evaluate(0);
        x0 = pos0.x;

        Vector3 pos1 = xyCurve.Evaluate(this.recordTime / 2);
        x1 = pos1.x;
        // The trail is used only when the start point's x exceeds the x at half the record time by
        // more than the width.
        if (x0 - x1 > width)
            MeshWithTail();
        else
            SimpleMesh();
    }

    public void AddPoint(Vector3 point, float period)
    {
        if (xyCurve.pointsNum > 0)
        {
            const float force = 0.5f;
            Vector3 last = xyCurve.lastPoint;
            // Moves the height only part of the way toward the new point; with period 0.1 and
            // force 0.5 it covers 5% of the gap.
            point.y = last.y + period * force * (point.y - last.y);
        }
        xyCurve.AddPoint(point, period);
    }

    // Update is called once per frame
    void Update()
    {
        bool isPaused = Time.deltaTime < Mathf.Epsilon;

        GetComponent<Renderer>().enabled = !isPaused;
        if (isPaused)
            return;

        UpdateMesh();
    }


}
