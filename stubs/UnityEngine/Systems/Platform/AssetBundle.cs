// Stand-in for Unity's AssetBundle: no bundle can be opened here, so every load answers null.
using System;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        public static AssetBundle LoadFromMemory(byte[] binary) => null;

        public Object Load(string name, Type type) => null;
        public Object[] LoadAll(Type type) => new Object[0];
        public T LoadAsset<T>(string name) where T : Object => null;

        public AssetBundleRequest LoadAsync(string name, Type type)
        {
            return new AssetBundleRequest();
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }
}
