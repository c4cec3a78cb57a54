// Stand-in for Unity's LayerMask: layer names to numbers (Unity's built-in layers, then user layers 8..31 as names are first asked for).
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int>
        {
            { "Default", 0 },
            { "TransparentFX", 1 },
            { "Ignore Raycast", 2 },
            { "Water", 4 },
            { "UI", 5 }
        };

        private static int s_NextUserLayer = 8;

        // Without the project's layer settings, each new name takes the next free user layer; -1 once all 32 are taken.
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            lock (s_Layers)
            {
                int layer;
                if (s_Layers.TryGetValue(layerName, out layer))
                {
                    return layer;
                }
                if (s_NextUserLayer > 31)
                {
                    return -1;
                }
                layer = s_NextUserLayer++;
                s_Layers.Add(layerName, layer);
                return layer;
            }
        }
    }
}
