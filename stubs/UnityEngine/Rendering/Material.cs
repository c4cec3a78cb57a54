// Stand-in for Unity's Material: a shader and the property values set on it, read back as set.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        static readonly int mainTexId = Shader.PropertyToID("_MainTex");
        static readonly int mainTexStId = Shader.PropertyToID("_MainTex_ST");
        static readonly int colorId = Shader.PropertyToID("_Color");

        Dictionary<int, object> values = new Dictionary<int, object>();
        Dictionary<int, Texture> textures = new Dictionary<int, Texture>();
        int queue = -1;

        // For blank placeholders made by reflection.
        internal Material() : this(Shader.Find("Standard"))
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            CopyFrom(source);
        }

        void CopyFrom(Material source)
        {
            values = new Dictionary<int, object>(source.values);
            textures = new Dictionary<int, Texture>(source.textures);
            queue = source.queue;
        }

        internal override Object CloneObject(Transform parent)
        {
            Material copy = (Material)base.CloneObject(parent);
            copy.CopyFrom(this);
            return copy;
        }

        public Shader shader { get; private set; }

        // Unset, the queue is the shader's: 2000, the opaque geometry queue.
        public int renderQueue
        {
            get { return queue >= 0 ? queue : 2000; }
            set { queue = value; }
        }

        public Color color
        {
            // An unset colour reads as all zeros here, while Unity gives the default the shader
            // declares for the property.
            get { return GetVector(colorId); }
            set { SetColor(colorId, value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture(mainTexId); }
            set { SetTexture(mainTexId, value); }
        }

        public Vector2 mainTextureOffset
        {
            get { Vector4 st = TextureST(mainTexStId); return new Vector2(st.z, st.w); }
            set { Vector4 st = TextureST(mainTexStId); values[mainTexStId] = new Vector4(st.x, st.y, value.x, value.y); }
        }

        public Vector2 mainTextureScale
        {
            get { Vector4 st = TextureST(mainTexStId); return new Vector2(st.x, st.y); }
            set { Vector4 st = TextureST(mainTexStId); values[mainTexStId] = new Vector4(value.x, value.y, st.z, st.w); }
        }

        // Tiling and offset of a texture property, kept as the shader sees them: <name>_ST = (scale, offset).
        Vector4 TextureST(int stId)
        {
            object v;
            return values.TryGetValue(stId, out v) && v is Vector4 st ? st : new Vector4(1f, 1f, 0f, 0f);
        }

        public void SetTextureOffset(string name, Vector2 offset)
        {
            int stId = Shader.PropertyToID(name + "_ST");
            Vector4 st = TextureST(stId);
            values[stId] = new Vector4(st.x, st.y, offset.x, offset.y);
        }

        public bool HasProperty(string name) => HasProperty(Shader.PropertyToID(name));
        /// <summary>
        /// True here only once a value or texture has been set on this material; in Unity it is
        /// true for every property the shader declares, set or not.
        /// </summary>
        public bool HasProperty(int nameID) => values.ContainsKey(nameID) || textures.ContainsKey(nameID);

        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetColor(int nameID, Color value) => values[nameID] = (Vector4)value;
        public Color GetColor(string name) => GetVector(Shader.PropertyToID(name));

        public void SetVector(string name, Vector4 value) => SetVector(Shader.PropertyToID(name), value);
        public void SetVector(int nameID, Vector4 value) => values[nameID] = value;

        Vector4 GetVector(int nameID)
        {
            object v;
            return values.TryGetValue(nameID, out v) && v is Vector4 vector ? vector : Vector4.zero;
        }

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int nameID, float value) => values[nameID] = value;

        public float GetFloat(string name)
        {
            object v;
            // An unset float reads as 0 here; Unity gives the shader's declared default.
            return values.TryGetValue(Shader.PropertyToID(name), out v) && v is float f ? f : 0f;
        }

        public void SetMatrix(string name, Matrix4x4 value) => SetMatrix(Shader.PropertyToID(name), value);
        public void SetMatrix(int nameID, Matrix4x4 value) => values[nameID] = value;

        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
        public void SetTexture(int nameID, Texture value) => textures[nameID] = value;
        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));

        public Texture GetTexture(int nameID)
        {
            Texture t;
            return textures.TryGetValue(nameID, out t) ? t : null;
        }

        // Nothing is drawn; the pass is always there.
        public bool SetPass(int pass)
        {
            return true;
        }
    }
}
