// Stand-in for Unity's AssetBundle: the art of a bundle is not here; a bundle opened from memory answers a blank
// asset of the asked type and name, as Resources does, and other loads answer nothing.
using System;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        public static AssetBundle LoadFromMemory(byte[] binary) => new AssetBundle();

        public Object Load(string name, Type type) => null;
        public Object[] LoadAll(Type type) => new Object[0];
        public T LoadAsset<T>(string name) where T : Object
        {
            T asset = typeof(T) == typeof(Texture2D) ? (T)(Object)new Texture2D(1, 1) : (T)Activator.CreateInstance(typeof(T), true);
            asset.name = name;
            return asset;
        }

        public AssetBundleRequest LoadAsync(string name, Type type)
        {
            return new AssetBundleRequest();
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }
}
