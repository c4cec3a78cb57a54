// Stand-in for Unity's Resources: files the game ships under src/Resources/ (copied beside the built game);
// art with no file is a blank placeholder, a prefab or scene with no file is null.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static string Folder => Path.Combine(AppContext.BaseDirectory, "Resources");

        static readonly Type[] art = { typeof(Texture), typeof(Texture2D), typeof(AudioClip), typeof(Material), typeof(Font), typeof(Mesh), typeof(Shader) };

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        // The project's prefabs are engine assets that do not exist here: a test hands one over as the scene's part.
        static readonly Dictionary<string, Object> handed = new Dictionary<string, Object>();

        public static void Hand(string path, Object prefab)
        {
            if (prefab == null)
                handed.Remove(path);
            else
                handed[path] = prefab;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (handed.TryGetValue(path, out Object given) && given)
            {
                if (given is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance))
                    return go.GetComponent(systemTypeInstance);
                if (systemTypeInstance.IsInstanceOfType(given))
                    return given;
            }
            string file = Path.Combine(Folder, path);
            foreach (string ext in new[] { ".txt", ".xml", ".bytes" })
                if (File.Exists(file + ext) && systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
                    return new TextAsset(File.ReadAllBytes(file + ext)) { name = Path.GetFileName(path) };
            if (File.Exists(file + ".json"))
                return LoadAsset(file + ".json", path, systemTypeInstance);
            Type placeholder = art.FirstOrDefault(t => systemTypeInstance.IsAssignableFrom(t) && systemTypeInstance != typeof(Object));
            if (placeholder == typeof(Texture))
                placeholder = typeof(Texture2D);
            if (placeholder == null)
                return null;
            Object blank = placeholder == typeof(Texture2D) ? new Texture2D(1, 1) : (Object)Activator.CreateInstance(placeholder, true);
            blank.name = Path.GetFileName(path);
            return blank;
        }

        // A data asset: its type is the one asked for, or, for a plain Load, the class named like the file,
        // else like its folder (CarVisualSettings/hatch_settings).
        static Object LoadAsset(string file, string path, Type asked)
        {
            string assetName = Path.GetFileName(path);
            string folder = Path.GetFileName(Path.GetDirectoryName(path));
            Type type = asked;
            if (type.IsAbstract || type == typeof(Object) || type == typeof(ScriptableObject))
            {
                Type[] types = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes()).Where(t => asked.IsAssignableFrom(t)).ToArray();
                type = types.FirstOrDefault(t => t.Name == assetName) ?? types.FirstOrDefault(t => t.Name == folder);
            }
            if (type == null)
                return null;
            Object asset = typeof(ScriptableObject).IsAssignableFrom(type)
                ? ScriptableObject.CreateInstance(type)
                : (Object)Activator.CreateInstance(type, true);
            JsonUtility.FromJsonOverwrite(File.ReadAllText(file), asset);
            asset.name = assetName;
            return asset;
        }

        public static ResourceRequest LoadAsync(string path)
        {
            // The request is finished before it is returned, so isDone is already true and asset
            // is already set; in Unity the load finishes on a later frame.
            return new ResourceRequest(Load(path));
        }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            return new ResourceRequest(Load(path, type));
        }

        /// <summary>
        /// Does nothing in this stub, unlike Unity, which frees the asset's memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload)
        {
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Finish();
            return op;
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; }

        internal ResourceRequest(Object asset)
        {
            this.asset = asset;
            Finish();
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }
        public float progress { get; internal set; }
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;

        internal void Finish()
        {
            progress = 1f;
            isDone = true;
        }
    }
}
