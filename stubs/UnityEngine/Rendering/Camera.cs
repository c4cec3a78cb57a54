// Stand-in for Unity's Camera: its settings, and real view and projection maths from its transform and the screen size.
using System;
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        float? aspectSet;
        Rect viewport = new Rect(0f, 0f, 1f, 1f);
        Shader replacementShader;
        string replacementTag;

        // The enabled camera tagged MainCamera.
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        // The camera rendering now (set during Render only).
        public static Camera current { get; private set; }

        public static Camera[] allCameras => FindObjectsOfType<Camera>().Where(c => c.enabled).OrderBy(c => c.depth).ToArray();

        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        public RenderTexture targetTexture { get; set; }

        // The part of the target drawn to, in 0..1 of its size.
        public Rect rect
        {
            get { return viewport; }
            set
            {
                float x0 = Mathf.Clamp01(value.xMin), y0 = Mathf.Clamp01(value.yMin);
                float x1 = Mathf.Clamp01(value.xMax), y1 = Mathf.Clamp01(value.yMax);
                viewport = new Rect(x0, y0, Math.Max(x1 - x0, 0f), Math.Max(y1 - y0, 0f));
            }
        }

        /// <summary>
        /// This is private and read-only here, while Unity's Camera.pixelRect is public and can be
        /// set.
        /// </summary>
        Rect pixelRect
        {
            get
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width;
                float h = targetTexture != null ? targetTexture.height : Screen.height;
                return new Rect(viewport.x * w, viewport.y * h, viewport.width * w, viewport.height * h);
            }
        }

        public int pixelWidth => Mathf.RoundToInt(pixelRect.width);
        public int pixelHeight => Mathf.RoundToInt(pixelRect.height);

        // Width over height of the pixel rect, unless set.
        public float aspect
        {
            get
            {
                if (aspectSet.HasValue)
                    return aspectSet.Value;
                Rect r = pixelRect;
                return r.height > 0f ? r.width / r.height : 1f;
            }
            // Once set, the aspect stays fixed. Unity's ResetAspect, which returns to the computed
            // ratio, is absent here.
            set { aspectSet = value; }
        }

        // OpenGL convention: camera space looks down -z, clip space is -1..1 on every axis.
        public Matrix4x4 projectionMatrix
        {
            // This only has a getter and is built from the settings on each call. Unity also lets
            // a script set projectionMatrix.
            get
            {
                Matrix4x4 m = new Matrix4x4();
                float n = nearClipPlane, f = farClipPlane;
                if (orthographic)
                {
                    m.m00 = 1f / (orthographicSize * aspect);
                    m.m11 = 1f / orthographicSize;
                    m.m22 = -2f / (f - n);
                    m.m23 = -(f + n) / (f - n);
                    m.m33 = 1f;
                }
                else
                {
                    float t = 1f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
                    m.m00 = t / aspect;
                    m.m11 = t;
                    m.m22 = -(f + n) / (f - n);
                    m.m23 = -2f * f * n / (f - n);
                    m.m32 = -1f;
                }
                return m;
            }
        }

        // The inverse of the transform without its scale, with z turned to point backwards.
        public Matrix4x4 worldToCameraMatrix
        {
            // This only has a getter, while Unity also lets a script set worldToCameraMatrix.
            get
            {
                Matrix4x4 m = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
                m.m20 = -m.m20;
                m.m21 = -m.m21;
                m.m22 = -m.m22;
                m.m23 = -m.m23;
                return m;
            }
        }

        public Matrix4x4 cameraToWorldMatrix => worldToCameraMatrix.inverse;

        // Viewport x, y in 0..1 and z the distance in front of the camera.
        Vector3 WorldToViewport(Vector3 position)
        {
            Vector3 c = worldToCameraMatrix.MultiplyPoint3x4(position);
            Vector4 clip = projectionMatrix * new Vector4(c.x, c.y, c.z, 1f);
            return new Vector3((clip.x / clip.w + 1f) * 0.5f, (clip.y / clip.w + 1f) * 0.5f, -c.z);
        }

        /// <summary>
        /// Unity exposes WorldToViewportPoint and ViewportToScreenPoint publicly. Here the viewport
        /// steps are private, and only ViewportToWorldPoint and the screen-point methods are
        /// public.
        /// </summary>
        Vector3 ViewportToWorld(Vector3 position)
        {
            Matrix4x4 p = projectionMatrix;
            float nx = position.x * 2f - 1f, ny = position.y * 2f - 1f, d = position.z;
            Vector3 c = orthographic ? new Vector3(nx / p.m00, ny / p.m11, -d) : new Vector3(nx * d / p.m00, ny * d / p.m11, -d);
            return cameraToWorldMatrix.MultiplyPoint3x4(c);
        }

        Vector3 ScreenToViewport(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewport(position);
            Rect r = pixelRect;
            return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorld(ScreenToViewport(position));

        public Vector3 ViewportToWorldPoint(Vector3 position) => ViewportToWorld(position);

        // From the near plane through the pixel.
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 v = ScreenToViewport(position);
            Vector3 origin = ViewportToWorld(new Vector3(v.x, v.y, nearClipPlane));
            return new Ray(origin, orthographic ? transform.forward : origin - transform.position);
        }

        // Takes the other camera's settings, place and layer.
        public void CopyFrom(Camera other)
        {
            fieldOfView = other.fieldOfView;
            orthographic = other.orthographic;
            orthographicSize = other.orthographicSize;
            nearClipPlane = other.nearClipPlane;
            farClipPlane = other.farClipPlane;
            depth = other.depth;
            cullingMask = other.cullingMask;
            clearFlags = other.clearFlags;
            backgroundColor = other.backgroundColor;
            targetTexture = other.targetTexture;
            viewport = other.viewport;
            aspectSet = other.aspectSet;
            replacementShader = other.replacementShader;
            replacementTag = other.replacementTag;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
            gameObject.layer = other.gameObject.layer;
        }

        /// <summary>
        /// The shader and tag are only stored, and Render ignores them. Unity draws objects with
        /// the replacement shader.
        /// </summary>
        public void SetReplacementShader(Shader shader, string replacementTag)
        {
            replacementShader = shader;
            this.replacementTag = replacementTag;
        }

        // Draws nothing: the target is cleared to the background colour, with this camera current meanwhile.
        public void Render()
        {
            Camera previous = current;
            current = this;
            // Skybox clears to the background colour here, just as SolidColor does. Unity draws
            // the skybox when one is set.
            if (clearFlags != CameraClearFlags.Nothing)
            {
                if (targetTexture != null)
                    targetTexture.contents = backgroundColor;
                else
                    GL.screenContents = backgroundColor;
            }
            if (targetTexture != null)
                targetTexture.Use();
            current = previous;
        }
    }
}
