/*
 * Draws a wheel's skid marks as one world-space ring-buffer mesh of 2048 quads. Each LateUpdate
 * estimates slip from wheel and car speed and smooths it into an alpha. While that alpha is
 * visible, a left/right vertex pair is appended at the wheel every half unit travelled. Old pairs
 * are overwritten when the ring wraps, and a guard pair keeps the newest mark from joining the
 * oldest.
 */
using CarX;
using UnityEngine;

[RequireComponent(typeof(WheelAccessor))]
public class WheelSkidmark : MonoBehaviour 
{
    const int MaxPatchCount = 2048;
    const int VertexCount = MaxPatchCount * 2 + 2;
    const int IndexCount = MaxPatchCount * 6 + 6;
    const float DistanceThreshold = 0.5f;
    const float MsToKmh = 3.6f;
    const float AlphaFilterTime = 0.2f;

    [SerializeField]
    UnityEngine.Material _material;

    float _alpha;
    bool _isFirstPatch = true;

    Mesh _mesh;
    Vector3[] _positions;
    int _insertIndexForVertex;
    WheelAccessor _wheelAccessor;

    public void Init(UnityEngine.Material material)
    {
        _material = material;
    }

    void Awake()
    {
        _wheelAccessor = gameObject.GetComponent<WheelAccessor>();
    }

    void OnEnable ()
    {
        _mesh = new Mesh();
        _mesh.MarkDynamic();

        _positions = new Vector3[VertexCount];
        int[] indices = new int[IndexCount];

        // Patch i joins pair i (2i, 2i+1) to pair i+1 with two triangles.
        for( int i = 0; i < MaxPatchCount; ++i)
        {
            indices[i * 6 + 0] = i * 2;
            indices[i * 6 + 1] = i * 2 + 3;
            indices[i * 6 + 2] = i * 2 + 1;
            indices[i * 6 + 3] = i * 2;
            indices[i * 6 + 4] = i * 2 + 2;
            indices[i * 6 + 5] = i * 2 + 3;
        }

        const int lastVertexIndex = MaxPatchCount * 2;

        // The last six indices join the final pair (4096, 4097) back to pair 0, closing the ring.
        indices[IndexCount - 6] = lastVertexIndex;
        indices[IndexCount - 5] = 1;
        indices[IndexCount - 4] = lastVertexIndex + 1;
        indices[IndexCount - 3] = lastVertexIndex;
        indices[IndexCount - 2] = 0;
        indices[IndexCount - 1] = 1;

        _mesh.vertices = _positions;
        _mesh.SetTriangles(indices, 0);
    }

    void OnDisable()
    {
        if(_mesh != null)
        {
            DestroyImmediate(_mesh);
            _mesh = null;
        }
    }

    private Vector3 encodeVertex(Vector3 position, float alpha, float texcoordV)
    {
        // The world height is replaced: alpha 0.5 gives y −0.5 on the left edge and +0.5 on the
        // right, so y carries both alpha and side.
        float liftedPositionY = (2.0f * texcoordV - 1.0f) * alpha;
        return new Vector3(position.x, liftedPositionY, position.z);
    }

    private void insertVertices(Vector3 l, Vector3 r)
    {
        _positions[_insertIndexForVertex] = l;
        _positions[_insertIndexForVertex + 1] = r;
        
        _insertIndexForVertex += 2;


        if (_insertIndexForVertex == VertexCount)
        {
            _insertIndexForVertex = 0;
        }
    }

    private void insertGuard(Vector3 l)
    {
        // Writes a collapsed pair at the next slot without advancing, then collapses the slot
        // after it onto the following vertex. The quads between the newest pair and the older data
        // therefore have zero area. The next insert overwrites the guard.
        _positions[_insertIndexForVertex] = l;
        _positions[_insertIndexForVertex + 1] = l;

        int nextInsertIndex = (_insertIndexForVertex + 2) == VertexCount ? 0 : _insertIndexForVertex + 2;
        int nextNextInsertIndex = (nextInsertIndex + 2) == VertexCount ? 0 : nextInsertIndex + 2;

        _positions[nextInsertIndex] = _positions[nextNextInsertIndex];
        _positions[nextInsertIndex + 1] = _positions[nextNextInsertIndex];
    }

    private void insertPatch(Vector3 l, Vector3 r)
    {
        // Index of the right vertex of the last pair written.
        int prevInsertIndex = (_insertIndexForVertex == 0) ? (VertexCount - 1) : (_insertIndexForVertex - 1);
        // Skips a patch when the car has moved less than DistanceThreshold in the ground plane
        // since the last one.
        if (new Vector2(_positions[prevInsertIndex].x - r.x, _positions[prevInsertIndex].z - r.z).magnitude < DistanceThreshold)
        {
            return;
        }
        if (_isFirstPatch)
        {
            // The leading duplicate pairs make the quads back to the previous mark zero-area, so a
            // new skid starts detached and its first visible quad comes with the next patch.
            insertVertices(_positions[prevInsertIndex], _positions[prevInsertIndex]);
            insertVertices(l, l);
            insertVertices(l, r);
            _isFirstPatch = false;
        }
        else
        {
            insertVertices(l, r);
        }

        insertGuard(l);
    }

    void LateUpdate ()
    {
        if (_wheelAccessor.car.speedKMH > 0.001f)
        {
            float wheelSpeedKmh = MsToKmh * _wheelAccessor.wheel.w * _wheelAccessor.wheel.radius;
            float carSpeed = _wheelAccessor.car.speedKMH;                          

            float maxSpeed = Mathf.Max(wheelSpeedKmh, carSpeed);
            float minSpeed = Mathf.Max(0.0001f, Mathf.Min(wheelSpeedKmh, carSpeed));

            float skidSpeedCoef = maxSpeed / minSpeed;

            // Example: wheel 60 km/h and car 40 km/h give a ratio of 1.5 and a target alpha of
            // 0.8; ratios up to 1.1 give 0. The 0.0001 floor avoids dividing by zero.
            float targetAlpha = Mathf.Clamp01((skidSpeedCoef - 1.1f) * 2.0f);
            _alpha += (targetAlpha - _alpha) * Time.deltaTime / AlphaFilterTime;

            if (_alpha > 1.0f / 255.0f)
            {
                Transform transform = _wheelAccessor.transform;

                float wheelHalfWidth = transform.localScale.x;

                Vector3 l = encodeVertex(transform.position, _alpha, 0);
                Vector3 r = encodeVertex(transform.position + transform.right * wheelHalfWidth, _alpha, 1);

                insertPatch(l, r);
                _mesh.vertices = _positions;
                _mesh.RecalculateBounds();
            }
            else
            {
                // Once the mark fades out, the next patch starts a detached strip.
                _isFirstPatch = true;
            }
        }

        // Drawn every frame with an identity matrix, since the positions are already in world
        // space.
        Graphics.DrawMesh(_mesh, Matrix4x4.identity, _material, gameObject.layer);
    }
}
