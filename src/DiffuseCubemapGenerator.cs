/*
 * Builds tinted diffuse-lighting cubemaps from static state and shares them. setCubemapSize
 * allocates a base cubemap of colours, and setRenderSettings fills it with ambient plus up to
 * three clamped directional light terms per texel. generateWithCache returns a reference-counted
 * Cubemap keyed by colour, creating it through generate, which multiplies every base texel by that
 * colour; removeFromCache drops one reference. The size must be set first, because
 * setRenderSettings does nothing while the size is zero.
 */
using System;
using UnityEngine;

internal class DiffuseCubemapGenerator {
    public static void setCubemapSize(int cubemapSize) {
        if (cubemapSize != _cubemapSize) {
            // Clearing _renderSettings forces the call below to refill the new, empty base cubemap
            // with the previous lighting.
            LocationRenderSettings prevRenderSettings = _renderSettings;
            _baseCubemap = new CubemapStorage<Color>(cubemapSize);
            _cubemapSize = cubemapSize;
            _renderSettings = null;

            if (prevRenderSettings != null) {
                setRenderSettings(prevRenderSettings);
            }
        }
    }

    public static void setRenderSettings(LocationRenderSettings renderSettings) {
        // Refilling makes every cached cubemap stale, so the cache is cleared afterwards; with
        // size zero, _renderSettings stays unset.
        if ((_renderSettings == null) || _renderSettings != renderSettings) {
            if (_cubemapSize == 0) {
                return;
            }

            CubemapFiller.fillCubemap(_baseCubemap, new DiffuseCubemapFiller(renderSettings));
            _renderSettings = renderSettings;
            clearCache();
        }
    }

    public static void clearCache() {
        _cache.clear();
    }
    
    public static Cubemap generateWithCache(Color color) {
        if (_cubemapSize == 0) {
            return null;
        }
        return _cache.getCubemap(color);
    }

    public static void removeFromCache(Cubemap cubemap) {
        if (cubemap != null) {
            _cache.releaseRef(cubemap);
        }
    }

    public static Cubemap generate(Color color) {
        // This only logs an error, and the cubemap is still built from whatever the base cubemap
        // holds.
        if (_renderSettings == null) {
            Debug.LogError("Render settings should be assigned before using DiffuseCubemapGenerator");
        }

        // The texture is RGB565 with mipmaps; updateColor writes all six faces and then
        // regenerates the mips.
        Cubemap cubemap = new Cubemap(_cubemapSize, TextureFormat.RGB565, true);
        cubemap.filterMode = FilterMode.Bilinear;
        cubemap.wrapMode = TextureWrapMode.Clamp;
        updateColor(cubemap, color);
        return cubemap;
    }

    public static void updateColor(Cubemap cubemap, Color color) {
        NativeOptimizations.resolveDiffuseCubemap(cubemap, _baseCubemap, color);
    }

    private class DiffuseCubemapFiller : CubemapFiller.IFiller<Color> {
        /// <summary>
        /// Rows 0-2 hold the three light directions and row 3 is zero, so multiplying by a
        /// direction gives each light's cosine term in x, y and z, and 0 in w.
        /// </summary>
        private Matrix4x4 _lightMatrix = Matrix4x4.identity;

        private Vector4 _packedColor1;
        private Vector4 _packedColor2;
        private Vector4 _packedColor3;
        private Vector4 _packedColor4;
        private Vector4 _packedAmbient;

        public DiffuseCubemapFiller(LocationRenderSettings renderSettings) {
            _lightMatrix.SetRow(0, getLightDirection(renderSettings.LightSource1));
            _lightMatrix.SetRow(1, getLightDirection(renderSettings.LightSource2));
            _lightMatrix.SetRow(2, getLightDirection(renderSettings.LightSource3));
            _lightMatrix.SetRow(3, Vector4.zero);

            _packedColor1 = getPackedColor(renderSettings.LightSource1);
            _packedColor2 = getPackedColor(renderSettings.LightSource2);
            _packedColor3 = getPackedColor(renderSettings.LightSource3);
            _packedColor4 = Color.black;
            _packedAmbient = renderSettings.Ambient;
        }
        
        Color CubemapFiller.IFiller<Color>.getColor(Vector3 direction) {
            Vector4 d = new Vector4(direction.x, direction.y, direction.z);
            // Negative cosines are clamped to zero, so lights facing away add nothing; a direction
            // equal to light 1's gives intensity.x = 1 and adds its full packed colour.
            Vector4 intensity = Vector4.Max(_lightMatrix * d, Vector4.zero);
            return _packedAmbient + intensity.x * _packedColor1 + intensity.y * _packedColor2 + intensity.z * _packedColor3 + intensity.w * _packedColor4;
        }

        private Vector4 getLightDirection(Light light) {
            if (light != null) {
                // Negating forward gives the direction toward the light.
                Vector3 dir = -light.transform.forward;
                return new Vector4(dir.x, dir.y, dir.z, 0.0f);
            }
            return Vector4.zero;
        }

        private Vector4 getPackedColor(Light light) {
            if (light != null) {
                // Colour is scaled by intensity, so brightness adds linearly; a missing light
                // contributes zero.
                return light.intensity * light.color;
            }
            return Vector4.zero;
        }
    }

    private class DiffuseCubemapCache {
        public void clear() {
            foreach (var node in _cache) {
                UnityEngine.Object.Destroy(node.Value.cubemap);
            }
            _cache.Clear();
        }

        public Cubemap getCubemap(Color color) {
            // Packs the channels, each scaled to 0-255, into one key and ignores alpha; pure red
            // gives 255, and colours closer than one 8-bit step can share a key and a cubemap.
            Int32 colorHash = (Int32)(color.r * 255 + color.g * 256 * 255 + color.b * 65536 * 255);
            Value value = null;
            if (_cache.TryGetValue(colorHash, out value)) {
                value.refCount++;
                return value.cubemap;
            } else {
                value = new Value();
                value.cubemap = DiffuseCubemapGenerator.generate(color);
                value.refCount = 1;
                _cache.Add(colorHash, value);
            }
            return value.cubemap;
        }

        /// <summary>
        /// Scans for the matching cubemap and undoes one getCubemap; at zero it destroys the
        /// texture and removes the entry, and break leaves the loop right after the dictionary
        /// changes.
        /// </summary>
        public void releaseRef(Cubemap cubemap) {
            if (cubemap == null) {
                return;
            }

            foreach (var node in _cache) {
                if (node.Value.cubemap == cubemap) {
                    node.Value.refCount--;
                    if (node.Value.refCount == 0) {
                        UnityEngine.Object.Destroy(node.Value.cubemap);
                        _cache.Remove(node.Key);
                    }
                    break;
                }
            }
        }

        private class Value {
            public Cubemap cubemap;
            public int refCount;
        }

        private System.Collections.Generic.Dictionary<Int32, Value> _cache = new System.Collections.Generic.Dictionary<Int32, Value>();
    }

    private static CubemapStorage<Color> _baseCubemap = null;
    private static LocationRenderSettings _renderSettings = null;
    
    /// <summary>
    /// Zero means no size has been set, so generateWithCache returns null.
    /// </summary>
    private static int _cubemapSize = 0;

    private static DiffuseCubemapCache _cache = new DiffuseCubemapCache();
}
