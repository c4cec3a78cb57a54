// Stand-in for Unity's ScriptableObject and TextAsset: data assets made in code or read by Resources.
using System;
using System.Text;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            so.Enable();
            return so;
        }

        // Awake and OnEnable run when the asset comes into being, as in the engine.
        internal void Enable()
        {
            foreach (string message in new[] { "Awake", "OnEnable" })
                Lifecycle.Find(GetType(), message)?.Invoke(this, null);
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;

        public TextAsset() : this("")
        {
        }

        public TextAsset(string text)
        {
            data = Encoding.UTF8.GetBytes(text);
        }

        internal TextAsset(byte[] bytes)
        {
            data = bytes;
        }

        public string text => Encoding.UTF8.GetString(data);
        public byte[] bytes => data;

        public override string ToString() => text;
    }
}
