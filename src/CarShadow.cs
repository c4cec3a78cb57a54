/*
 * Bakes a car's top-down shadow into a grid of yaw-angle frames and feeds it to shaders every
 * frame. InitCarShadowMap turns a clone of the manager's shadow light into a hidden orthographic
 * camera (Init). It renders the car at every frame angle into its own cell, blurs and downsamples
 * the result, and copies it into one quadrant of a shared atlas. UpdateInternal picks the two
 * frames around the car's current yaw and publishes their atlas matrices, blend weight, ambient
 * and position as per-slot global shader properties. It then rebuilds the ground rectangle, clip
 * planes and visibility, and returns early while no light instance exists. CarDragRace and
 * CarAmbient must be assigned before either runs.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CarShadow : MonoBehaviour
{
    private const float MaxVisibleDistance = 100;

    /// <summary>
    /// Scratch array for the eight bounds corners, shared by every instance and refilled on each
    /// UpdateShadowGeometry call.
    /// </summary>
    private static Vector3[] _corners = new Vector3[8];
    /// <summary>
    /// Looked up on the first InitCarShadowMap and reused by all instances.
    /// </summary>
    private static Shader _shadowCasterShader = null;
    
    /// <summary>
    /// Hidden clone of the manager's shadow light, with its Light removed, that carries the shadow
    /// camera; Init replaces it and OnDestroy destroys it.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    private GameObject _lightInstance;

    private Camera _camera;
    /// <summary>
    /// Cells per atlas row and column, so a slot holds framesSize × framesSize frames.
    /// </summary>
    private int _framesSize;
    /// <summary>
    /// Number of yaw angles spread evenly over 360 degrees.
    /// </summary>
    private int _framesCount;
    private int _shadowMapIndex;
    /// <summary>
    /// UV offset of this slot's quadrant, 0 or 0.5 on each axis.
    /// </summary>
    private float _indexX;
    private float _indexY;
    /// <summary>
    /// Property ids for this slot's two shader matrices, one per neighbouring frame.
    /// </summary>
    private int _matrixPropertyId0;
    private int _matrixPropertyId1;
    private int _positionPropertyId;
    private int _shadowParamsPropertyId;
    private bool _visible = true;
    private Vector3 _rectLb;
    private Vector3 _rectRt;

    private Bounds _bounds;

    private Vector3 _boundsMin;
    private Vector3 _boundsMax;

    private Vector3 _lb;
    private Vector3 _rt;
    private Vector3 _lt;
    private Vector3 _rb;

    private Vector3 _lbWorld;
    private Vector3 _rtWorld;
    private Vector3 _ltWorld;
    private Vector3 _rbWorld;

    private Vector3 _scale;

    /// <summary>
    /// Maps clip-space -1..1 to 0..1 in x and y.
    /// </summary>
    private Matrix4x4 _uvRangeMatrix;

    private Matrix4x4 _tempMatrix0;
    private Matrix4x4 _tempMatrix1;

    private Matrix4x4 _shadowMatrix0;
    private Matrix4x4 _shadowMatrix1;

    private Matrix4x4 _toCameraSpaceMatrix;
    private Matrix4x4 _viewMatrix;
    private Matrix4x4 _projMatrix;
    private Matrix4x4 _localToWorldMatrix;

    /// <summary>
    /// Scale and offset into the atlas cell of each of the two bracketing frames; starting from
    /// identity keeps z and w unchanged.
    /// </summary>
    private Matrix4x4 _scaleOffsetMatrix0 = Matrix4x4.identity;
    private Matrix4x4 _scaleOffsetMatrix1 = Matrix4x4.identity;

    private Vector3 _position;

    /// <summary>
    /// Last integer frame indexes; -1 forces both matrices to be built on the first update.
    /// </summary>
    private int _paramPrev = -1;
    private int _param1Prev = -1;

    public bool Visible
    {
        get { return _visible; }
    }

    public CarDragRace CarDragRace { get; set; }
    public CarAmbient CarAmbient { get; set; }

    public Vector3 RectLb
    {
        get { return _rectLb; }
    }

    public Vector3 RectRt
    {
        get { return _rectRt; }
    }

    /// <summary>
    /// Four world planes (normal in xyz, distance in w) around the shadow rectangle, rebuilt by
    /// UpdateShadowGeometry; null until Init runs.
    /// </summary>
    public Vector4[] ShadowPlanes { get; private set; }

    public Camera Camera
    {
        get { return _camera; }
    }

    public int ShadowMapIndex
    {
        get { return _shadowMapIndex; }
    }

    private void Init()
    {
        // Re-initialising destroys the previous camera object before making a new one.
        if (_lightInstance != null)
        {
            DestroyImmediate(_lightInstance);
        }

        _lightInstance =
            Instantiate(CarShadowManager.Instance.ShadowLight.gameObject, transform.position,
                CarShadowManager.Instance.ShadowLight.transform.rotation) as GameObject;

        // HideAndDontSave keeps the object out of the hierarchy and saved scenes, so OnDestroy has
        // to destroy it.
        _lightInstance.hideFlags = HideFlags.HideAndDontSave;

        // Keeps the light's facing direction but rebuilds the rotation around world up, dropping
        // any roll.
        _lightInstance.transform.rotation = Quaternion.LookRotation(_lightInstance.transform.forward, Vector3.up);
        _lightInstance.name = "_CarShadowLight_" + name;
        // Only the transform is kept; the camera added below does the rendering.
        DestroyImmediate(_lightInstance.GetComponent<Light>(), true);

        _camera = _lightInstance.gameObject.AddComponent<Camera>();
        // No clearing, because several cells are rendered into one target; InitCarShadowMap clears
        // it once before its loop.
        _camera.clearFlags = CameraClearFlags.Nothing;
        _camera.backgroundColor = Color.clear;
        _camera.orthographic = true;
        _camera.orthographicSize = 2.75f;
        _camera.farClipPlane = 4f;
        // A negative near plane lets the orthographic view take in geometry 4 units on both sides
        // of the camera position.
        _camera.nearClipPlane = -4f;
        _camera.depth = 1000;
        // Disabled so it renders only when InitCarShadowMap calls Render.
        _camera.enabled = false;
        _camera.cullingMask = 1 << LayerMask.NameToLayer("VelocityPass");

        // At least one MeshFilter under the car is required: the first one seeds the bounds even
        // if the loop would skip it, and filters with no mesh or with ProjectOnRoad are left out.
        MeshFilter[] meshFilters = CarDragRace.gameObject.GetComponentsInChildren<MeshFilter>();
        _bounds = meshFilters[0].sharedMesh.bounds;

        foreach (MeshFilter filter in meshFilters)
        {
            if (filter.sharedMesh != null && filter.GetComponent<ProjectOnRoad>() == null)
            {
                _bounds.Encapsulate(filter.sharedMesh.bounds);
            }
        }
        
        _boundsMin = _bounds.min;
        _boundsMax = _bounds.max;

        ShadowPlanes = new Vector4[4];
    }

    private void OnDrawGizmos()
    {
        if (!CarShadowManager.Instance || !CarShadowManager.Instance.Debug)
        {
            return;
        }

        // The bounds are drawn in the car's local space and the shadow rectangle in world space.
        Gizmos.color = Color.blue;
        Gizmos.matrix = gameObject.transform.localToWorldMatrix;
        Gizmos.DrawWireCube(_bounds.center, _bounds.size);

        Gizmos.color = Color.red;
        Gizmos.DrawCube(_boundsMin, new Vector3(0.2f, 0.2f, 0.2f));
        Gizmos.DrawCube(_boundsMax, new Vector3(0.2f, 0.2f, 0.2f));

        Gizmos.matrix = Matrix4x4.identity;

        if (Visible)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawWireCube((_rectLb + _rectRt) / 2, _rectRt - _rectLb);
        }
    }

    public void UpdateInternal()
    {
        if (_lightInstance == null)
        {
            return;
        }

        _localToWorldMatrix = transform.localToWorldMatrix;
        // Translation column of the matrix, which is the car's world position; the light camera
        // follows it.
        _position = new Vector3(_localToWorldMatrix.m03, _localToWorldMatrix.m13, _localToWorldMatrix.m23);
        _lightInstance.transform.position = _position;

        // Example with 16 frames at yaw 100°: the step is 22.5°, frame is 4.44, so frames 4 and 5
        // blend with weight 0.44. At yaw 350° index1 is 16, which wraps to frame 0.
        float frame = (transform.eulerAngles.y) / (360f / _framesCount);
        var index0 = (int) frame;
        var index1 = index0 + 1;
        int frameIndex0 = index0 % _framesCount;
        int frameIndex1 = index1 % _framesCount;

        // x carries the blend weight between the two frames and y the ambient value.
        Shader.SetGlobalVector(_shadowParamsPropertyId, new Vector4(frame - index0, CarAmbient.Ambient, 0, 0));
        Shader.SetGlobalVector(_positionPropertyId, _position);

        // Matrices are rebuilt only when the integer index changes. Column is index % framesSize,
        // row is index / framesSize, and each cell is 1/(2·framesSize) wide: framesSize 4, slot 3,
        // frame 6 gives offset (0.125·2+0.5, 0.125·1+0.5) = (0.75, 0.625).
        if (index0 != _paramPrev)
        {
            _scaleOffsetMatrix0.m00 = _scale.x;
            _scaleOffsetMatrix0.m11 = _scale.y;
            _scaleOffsetMatrix0.m03 = (_scale.x * (frameIndex0 % _framesSize)) + _indexX;
            _scaleOffsetMatrix0.m13 = (_scale.y * (frameIndex0 / _framesSize)) + _indexY;
        }

        if (index1 != _param1Prev)
        {
            _scaleOffsetMatrix1.m00 = _scale.x;
            _scaleOffsetMatrix1.m11 = _scale.y;
            _scaleOffsetMatrix1.m03 = (_scale.x * (frameIndex1 % _framesSize)) + _indexX;
            _scaleOffsetMatrix1.m13 = (_scale.y * (frameIndex1 / _framesSize)) + _indexY;
        }

        _paramPrev = index0;
        _param1Prev = index1;

        // Chain: world to light view, then clip space with the projection captured after baking,
        // then 0..1, then the atlas cell of each frame.
        _viewMatrix = _camera.worldToCameraMatrix;

        MathUtils.MatrixMultiply4x4(ref _projMatrix, ref _viewMatrix, ref _tempMatrix0);
        MathUtils.MatrixMultiply4x4(ref _uvRangeMatrix, ref _tempMatrix0, ref _tempMatrix1);

        MathUtils.MatrixMultiply4x4(ref _scaleOffsetMatrix0, ref _tempMatrix1, ref _shadowMatrix0);
        MathUtils.MatrixMultiply4x4(ref _scaleOffsetMatrix1, ref _tempMatrix1, ref _shadowMatrix1);

        Shader.SetGlobalMatrix(_matrixPropertyId0, _shadowMatrix0);
        Shader.SetGlobalMatrix(_matrixPropertyId1, _shadowMatrix1);

        UpdateShadowGeometry();
        UpdateVisibility();
    }

    private void UpdateShadowGeometry()
    {
        // Maps the car's local bounds corners into the light camera's space.
        MathUtils.MatrixMultiply4x4(ref _viewMatrix, ref _localToWorldMatrix, ref _toCameraSpaceMatrix);
        _corners[0] = _bounds.min;
        _corners[1] = new Vector3(_bounds.min.x, _bounds.max.y, _bounds.min.z);
        _corners[2] = new Vector3(_bounds.min.x, _bounds.max.y, _bounds.max.z);
        _corners[3] = new Vector3(_bounds.min.x, _bounds.min.y, _bounds.max.z);
        _corners[4] = _bounds.max;
        _corners[5] = new Vector3(_bounds.max.x, _bounds.min.y, _bounds.max.z);
        _corners[6] = new Vector3(_bounds.max.x, _bounds.min.y, _bounds.min.z);
        _corners[7] = new Vector3(_bounds.max.x, _bounds.max.y, _bounds.min.z);

        // Starting from zero keeps the camera-space origin, the car's position, inside the
        // rectangle.
        _lb.x = 0;
        _lb.y = 0;
        _lb.z = 0;
        _rt.x = 0;
        _rt.y = 0;
        _rt.z = 0;

        // Only x and y are used; the rectangle lies in the camera's z = 0 plane.
        for (int i = 0; i < _corners.Length; i++)
        {
            float x = _corners[i].x * _toCameraSpaceMatrix.m00 + _corners[i].y * _toCameraSpaceMatrix.m01 +
                      _corners[i].z * _toCameraSpaceMatrix.m02 + _toCameraSpaceMatrix.m03;

            float y = _corners[i].x * _toCameraSpaceMatrix.m10 + _corners[i].y * _toCameraSpaceMatrix.m11 +
                      _corners[i].z * _toCameraSpaceMatrix.m12 + _toCameraSpaceMatrix.m13;

            _lb.x = Mathf.Min(x, _lb.x);
            _lb.y = Mathf.Min(y, _lb.y);
            _rt.x = Mathf.Max(x, _rt.x);
            _rt.y = Mathf.Max(y, _rt.y);
        }

        _lt.x = _lb.x;
        _lt.y = _rt.y;
        _lt.z = 0;

        _rb.x = _rt.x;
        _rb.y = _lb.y;
        _rb.z = 0;

        // World positions of the camera-space points (rt.x, 0, 0) and (lt.x, 0, 0), used with the
        // right and left corners below.
        Matrix4x4 camera2WorldMatrix = _camera.cameraToWorldMatrix;
        var vectorFar0 = new Vector3(_rt.x * camera2WorldMatrix.m00 + camera2WorldMatrix.m03,
            _rt.x * camera2WorldMatrix.m10 + camera2WorldMatrix.m13, _rt.x * camera2WorldMatrix.m20 + camera2WorldMatrix.m23);

        var vectorFar1 = new Vector3(_lt.x * camera2WorldMatrix.m00 + camera2WorldMatrix.m03,
            _lt.x * camera2WorldMatrix.m10 + camera2WorldMatrix.m13, _lt.x * camera2WorldMatrix.m20 + camera2WorldMatrix.m23);

        MathUtils.MatrixMultiplyPointFast(ref _lbWorld, ref camera2WorldMatrix, ref _lb);
        MathUtils.MatrixMultiplyPointFast(ref _rtWorld, ref camera2WorldMatrix, ref _rt);
        MathUtils.MatrixMultiplyPointFast(ref _ltWorld, ref camera2WorldMatrix, ref _lt);
        MathUtils.MatrixMultiplyPointFast(ref _rbWorld, ref camera2WorldMatrix, ref _rb);

        // Planes are stored as (n, -n·p), so n·x + w is positive on the side n points to. Each
        // opposite pair faces inward, so points between the rectangle's edges give non-negative
        // values for all four. Normals are not normalised, so the values scale with rectangle
        // size. The planes use the corners before they are projected.
        Vector3 normal = _rtWorld - _ltWorld;
        ShadowPlanes[0] = new Vector4(normal.x, normal.y, normal.z, -MathUtils.Dot(ref _ltWorld, ref normal));

        normal = _ltWorld - _rtWorld;
        ShadowPlanes[1] = new Vector4(normal.x, normal.y, normal.z, -MathUtils.Dot(ref _rtWorld, ref normal));

        normal = _ltWorld - _lbWorld;
        ShadowPlanes[2] = new Vector4(normal.x, normal.y, normal.z, -MathUtils.Dot(ref _lbWorld, ref normal));

        normal = _lbWorld - _ltWorld;
        ShadowPlanes[3] = new Vector4(normal.x, normal.y, normal.z, -MathUtils.Dot(ref _ltWorld, ref normal));

        // Each corner is updated in place through ref, right corners with vectorFar0 and left ones
        // with vectorFar1.
        CarShadowUtils.ProjectVectorToYPlane(ref _rtWorld, ref vectorFar0);
        CarShadowUtils.ProjectVectorToYPlane(ref _ltWorld, ref vectorFar1);
        CarShadowUtils.ProjectVectorToYPlane(ref _rbWorld, ref vectorFar0);
        CarShadowUtils.ProjectVectorToYPlane(ref _lbWorld, ref vectorFar1);

        // XZ bounds of the four projected corners, placed at the height of the car's root.
        _rectLb = _lbWorld;
        _rectRt = _lbWorld;

        _rectLb.x = Mathf.Min(_rbWorld.x, _rectLb.x);
        _rectLb.z = Mathf.Min(_rbWorld.z, _rectLb.z);

        _rectRt.x = Mathf.Max(_rbWorld.x, _rectRt.x);
        _rectRt.z = Mathf.Max(_rbWorld.z, _rectRt.z);

        _rectLb.x = Mathf.Min(_ltWorld.x, _rectLb.x);
        _rectLb.z = Mathf.Min(_ltWorld.z, _rectLb.z);

        _rectRt.x = Mathf.Max(_ltWorld.x, _rectRt.x);
        _rectRt.z = Mathf.Max(_ltWorld.z, _rectRt.z);

        _rectLb.x = Mathf.Min(_rtWorld.x, _rectLb.x);
        _rectLb.z = Mathf.Min(_rtWorld.z, _rectLb.z);

        _rectRt.x = Mathf.Max(_rtWorld.x, _rectRt.x);
        _rectRt.z = Mathf.Max(_rtWorld.z, _rectRt.z);

        _rectLb.y = _localToWorldMatrix.m13;
        _rectRt.y = _rectLb.y;
    }

    private void OnDestroy()
    {
        DestroyImmediate(_lightInstance);
    }

    private void UpdateVisibility()
    {
        Camera cam = Camera.main;

        // Without a main camera the shadow is treated as visible.
        if (cam == null)
        {
            _visible = true;
            return;
        }

        // The player's car keeps its previous value, which starts as true.
        if (CarDragRace.isPlayerCar)
        {
            return;
        }

        _visible = true;

        Transform camTransform = cam.transform;

        if ((_position - camTransform.position).magnitude > MaxVisibleDistance)
        {
            _visible = false;
            return;
        }

        Plane plane = new Plane(camTransform.forward, camTransform.position);

        // Tests only the rectangle corner farthest along the view direction in XZ: if even that
        // corner is behind the camera plane, the whole rectangle is. For example, normal x ≥ 0 and
        // z < 0 picks (rt.x, lb.z).
        if (plane.normal.x >= 0)
        {
            if (plane.normal.z >= 0)
            {
                _visible = plane.GetSide(_rectRt);
            }
            else
            {
                _visible = plane.GetSide(new Vector3(_rectRt.x, _rectRt.y, _rectLb.z));
            }
        }
        else
        {
            if (plane.normal.z >= 0)
            {
                _visible = plane.GetSide(new Vector3(_rectLb.x, _rectLb.y, _rectRt.z));
            }
            else
            {
                _visible = plane.GetSide(_rectLb);
            }
        }
    }

    private void BlurShadowMap(RenderTexture texture, Material blurMaterial)
    {
        RenderTexture renderTexture = RenderTexture.GetTemporary(texture.width, texture.height, 0, texture.format);
        renderTexture.filterMode = FilterMode.Bilinear;

        // pass never changes, so each iteration ping-pongs through passes 1 and 2 and ends back in
        // texture. The spread grows by 1 per iteration, so BlurSize 1 with 3 iterations gives 1, 2
        // and 3; zero iterations leave texture untouched.
        int pass = 0;
        for (int i = 0; i < CarShadowManager.Instance.BlurIterations; i++)
        {
            float iterationOffs = i * 1.0f;
            blurMaterial.SetVector("_Parameter", new Vector4(CarShadowManager.Instance.BlurSize + iterationOffs, -CarShadowManager.Instance.BlurSize - iterationOffs, 0, 0));
            Graphics.Blit(texture, renderTexture, blurMaterial, 1 + pass);
            Graphics.Blit(renderTexture, texture, blurMaterial, 2 + pass);
        }

        RenderTexture.ReleaseTemporary(renderTexture);
    }

    /// <summary>
    /// Copies from whichever RenderTexture is active, so callers set it first; Apply is not called
    /// here, so uploading the atlas is left to the caller.
    /// </summary>
    private static void ResolveToTexture(Rect sourceRect, int destX, int destY, Texture2D target)
    {
        target.ReadPixels(sourceRect, destX, destY);
    }

    /// <summary>
    /// Overwrites one quadrant of the atlas with transparent black by reading a cleared temporary
    /// texture of the same size; slot 1 lands at (width, 0), slot 2 at (0, height) and slot 3 at
    /// (width, height).
    /// </summary>
    public static void ClearShadowMapSlot(int framesSize, int frameResolution, int shadowMapIndex,
        Texture2D shadowMapAtlas)
    {
        int width = frameResolution * framesSize;
        int height = frameResolution * framesSize;
        var shadowTexture = RenderTexture.GetTemporary(width, height, 0, RenderTextureFormat.ARGB32);

        // The previous active target is restored afterwards.
        RenderTexture savedRT = RenderTexture.active;

        RenderTexture.active = shadowTexture;

        GL.Clear(false, true, new Color(0, 0, 0, 0));
        ResolveToTexture(new Rect(0, 0, width, height), shadowMapIndex % 2 * width, shadowMapIndex / 2 * height, shadowMapAtlas);
        RenderTexture.active = savedRT;

        RenderTexture.ReleaseTemporary(shadowTexture);
    }

    /// <summary>
    /// Each slot owns two consecutive matrix properties, so slot 1 uses _ShadowMapMatrixes2 and
    /// _ShadowMapMatrixes3.
    /// </summary>
    public void InitCarShadowMap(int framesCount, int framesSize, int frameResolution, int shadowMapIndex,
        Texture2D shadowMapAtlas)
    {
        _matrixPropertyId0 = Shader.PropertyToID("_ShadowMapMatrixes" + shadowMapIndex * 2);
        _matrixPropertyId1 = Shader.PropertyToID("_ShadowMapMatrixes" + (shadowMapIndex * 2 + 1));
        _shadowParamsPropertyId = Shader.PropertyToID("_ShadowParams" + shadowMapIndex);
        _positionPropertyId = Shader.PropertyToID("_ShadowPositions" + shadowMapIndex);

        _shadowMapIndex = shadowMapIndex;
        _indexX = 0.5f * (_shadowMapIndex % 2);
        _indexY = 0.5f * (_shadowMapIndex / 2);

        _framesCount = framesCount;
        _framesSize = framesSize;

        // Each cell spans 1/(2·framesSize) of the atlas, because one slot is half the atlas in
        // each direction.
        _scale = new Vector3(1f / (_framesSize * 2), 1f / (_framesSize * 2), 1);
        _uvRangeMatrix = Matrix4x4.TRS(new Vector3(0.5f, 0.5f, 0), Quaternion.identity, new Vector3(0.5f, 0.5f, 1f));

        Init();

        Vector3 savedPosition = transform.position;
        Quaternion savedRotation = transform.rotation;

        RenderTexture savedRT = RenderTexture.active;

        Material blurMaterial = new Material(Shader.Find("Hidden/FastBlur"));

        int width = frameResolution * framesSize;
        int height = frameResolution * framesSize;
        // Baked at twice the slot resolution, then blurred and blitted down to width × height.
        RenderTexture shadowTexture = RenderTexture.GetTemporary(2 * width, 2 * height, 0, RenderTextureFormat.ARGB32);
        shadowTexture.filterMode = FilterMode.Bilinear;

        if (_shadowCasterShader == null)
        {
            _shadowCasterShader = Shader.Find("CarShadow/ShadowCaster");
        }

        // An empty tag makes every rendered object use the shadow caster shader.
        _camera.SetReplacementShader(_shadowCasterShader, string.Empty);

        try
        {
            _camera.targetTexture = shadowTexture;
            // The car is moved to y = -1000 with zero rotation and the camera moved with it; the
            // finally block restores the transform.
            transform.position = new Vector3(savedPosition.x, -1000, savedPosition.z);
            transform.rotation = Quaternion.identity;
            _lightInstance.transform.position = transform.position;

            RenderTexture.active = shadowTexture;
            // Clears the whole target once, since the camera itself never clears.
            GL.Clear(true, true, new Color(0, 0, 0, 0));

            for (int y = 0; y < framesSize; y++)
            {
                for (int x = 0; x < framesSize; x++)
                {
                    Vector3 euler = transform.eulerAngles;
                    // Cell (x, y) holds frame x + y·framesSize at that frame's yaw, matching the
                    // column and row lookup in UpdateInternal; with framesSize 4, cell (1, 2) is
                    // frame 9 in viewport rect (0.25, 0.5, 0.25, 0.25).
                    euler.y = (x + y * framesSize) * (360f / _framesCount);
                    transform.eulerAngles = euler;
                    _camera.rect = new Rect(x * 1f / framesSize, y * 1f / framesSize, 1f / framesSize, 1f / framesSize);
                    _camera.Render();
                }
            }

            BlurShadowMap(shadowTexture, blurMaterial);

            var rt = RenderTexture.GetTemporary(width, height, 0, RenderTextureFormat.ARGB32);
            rt.filterMode = FilterMode.Bilinear;

            Graphics.Blit(shadowTexture, rt);

            RenderTexture.active = rt;
            ResolveToTexture(new Rect(0, 0, rt.width, rt.height), shadowMapIndex % 2 * width, shadowMapIndex / 2 * height, shadowMapAtlas);
            RenderTexture.active = savedRT;

            RenderTexture.ReleaseTemporary(rt);
        }
        finally
        {
            transform.rotation = savedRotation;
            transform.position = savedPosition;
            RenderTexture.ReleaseTemporary(shadowTexture);
            DestroyImmediate(blurMaterial);
            // The projection is captured here for UpdateInternal's matrix chain.
            _projMatrix = _camera.projectionMatrix;
        }
    }
}
