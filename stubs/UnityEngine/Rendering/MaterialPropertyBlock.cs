// Stand-in for Unity's MaterialPropertyBlock: per-renderer property values, kept as set.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class MaterialPropertyBlock
    {
        internal readonly Dictionary<int, object> values;

        public MaterialPropertyBlock()
        {
            values = new Dictionary<int, object>();
        }

        internal MaterialPropertyBlock(MaterialPropertyBlock source)
        {
            values = new Dictionary<int, object>(source.values);
        }

        public void AddFloat(string name, float value) => values[Shader.PropertyToID(name)] = value;
        public void AddVector(string name, Vector4 value) => values[Shader.PropertyToID(name)] = value;
        public Vector4 GetVector(string name) => values.TryGetValue(Shader.PropertyToID(name), out object value) ? (Vector4)value : Vector4.zero;

        public void Clear()
        {
            values.Clear();
        }
    }
}
