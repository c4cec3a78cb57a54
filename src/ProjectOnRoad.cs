/*
 * Keeps an object on the road surface below its authored position, tilted to the surface normal,
 * and exposes a fade value. Each frame the position captured in Awake goes to world space through
 * the parent's matrix. A height and normal are then sampled from the road collision service
 * resolved in Start, or from a flat fallback without one. The corrected world point and normal are
 * brought back into parent space. While enabled the component is registered with CarAOManager.
 */
using dependency;
using UnityEngine;

public class ProjectOnRoad : MonoBehaviour
{
    /// <summary>
    /// Lift above the sampled road height, in world units.
    /// </summary>
    private const float Epsilon = 0.05f;

    private Vector3 _localPosition;
    private Transform _transform;
    private Transform _parent;
    private bool _hasParent;

    private IRoadCollision roadCollision;

    public Transform Transform
    {
        get
        {
            return _transform;
        }
    }

    public Mesh Mesh { get; set; }

    public float Alpha { get; set; }


    void Awake()
    {
        Mesh = GetComponent<MeshFilter>().sharedMesh;

        _localPosition = transform.localPosition;
        _transform = transform;
        _parent = transform.parent;
        _hasParent = _parent != null;

        // Update overwrites localRotation every frame from the road normal, so any authored
        // rotation is replaced.
        if (transform.localRotation != Quaternion.identity)
        {
            Debug.LogError("Local rotation should be identical (" + gameObject.name + ")");
        }
    }

    void Start()
    {
        roadCollision = this.ResolveType<IRoadCollision>(string.Empty, true);

        if (roadCollision != null)
        {
            roadCollision = roadCollision.Instance();
        }
    }

    void OnEnable()
    {
        CarAOManager.AddAO(this);
    }

    void OnDisable()
    {
        CarAOManager.RemoveAO(this);
    }

    public void Update()
    {
        Matrix4x4 localToWorld;

        if (_hasParent)
        {
            localToWorld = _parent.localToWorldMatrix;
        }
        else {
            localToWorld = Matrix4x4.identity;
        }

        Vector3 localPosition;
        MatrixMultiplyPointFast(out localPosition, ref localToWorld, ref _localPosition);

        float heightPlusEpsilon;
        Vector3 normal;

        if (roadCollision != null)
        {
            heightPlusEpsilon = Epsilon + roadCollision.GetHeight(localPosition, out normal, 1f);
        }
        else {
            normal = Vector3.up;
            // Without a road service the object sits at world height 0.01 with world up as its
            // normal.
            heightPlusEpsilon = 0.01f;
        }

        // World x and z are kept; only y is replaced by the road height.
        _transform.localPosition = MatrixMultiplyPointInvertOrthoFast(ref localToWorld, localPosition.x, heightPlusEpsilon, localPosition.z);

        _transform.localRotation = Quaternion.FromToRotation(Vector3.up, MatrixMultiplyVectorInvertOrthoFast(ref localToWorld, ref normal));

        var position = _transform.localPosition;
        // Alpha is 1 at or above the parent's origin and fades linearly below it, reaching 0 at
        // 0.5 units down; e.g. y = -0.2 gives 0.6.
        if (position.y >= 0)
        {
            Alpha = 1;
        }
        else {
            Alpha = Mathf.Clamp01(1 - Mathf.Abs(_transform.localPosition.y) * 2);
        }
    }

    private static void MatrixMultiplyPointFast(out Vector3 result, ref Matrix4x4 mtx, ref Vector3 v)
    {
        result.x = mtx.m00 * v.x + mtx.m01 * v.y + mtx.m02 * v.z + mtx.m03;
        result.y = mtx.m10 * v.x + mtx.m11 * v.y + mtx.m12 * v.z + mtx.m13;
        result.z = mtx.m20 * v.x + mtx.m21 * v.y + mtx.m22 * v.z + mtx.m23;
    }

    /// <summary>
    /// Inverts a rotation-plus-translation matrix: it subtracts the translation, then applies the
    /// transpose of the 3x3 part. This matches the true inverse only while the parent has no scale
    /// or shear.
    /// </summary>
    private static Vector3 MatrixMultiplyPointInvertOrthoFast(ref Matrix4x4 mtx, float x, float y, float z)
    {
        float vx = x - mtx.m03;
        float vy = y - mtx.m13;
        float vz = z - mtx.m23;

        Vector3 res;
        res.x = mtx.m00 * vx + mtx.m10 * vy + mtx.m20 * vz;
        res.y = mtx.m01 * vx + mtx.m11 * vy + mtx.m21 * vz;
        res.z = mtx.m02 * vx + mtx.m12 * vy + mtx.m22 * vz;

        return res;
    }

    /// <summary>
    /// Applies the transpose of the 3x3 part, which is the inverse rotation for an orthonormal
    /// matrix; translation is left out because v is a direction.
    /// </summary>
    private static Vector3 MatrixMultiplyVectorInvertOrthoFast(ref Matrix4x4 mtx, ref Vector3 v)
    {
        Vector3 res;
        res.x = mtx.m00 * v.x + mtx.m10 * v.y + mtx.m20 * v.z;
        res.y = mtx.m01 * v.x + mtx.m11 * v.y + mtx.m21 * v.z;
        res.z = mtx.m02 * v.x + mtx.m12 * v.y + mtx.m22 * v.z;

        return res;
    }
}
