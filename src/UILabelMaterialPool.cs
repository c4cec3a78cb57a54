/*
 * Shares SDF label materials between labels with matching settings, keeping one reference-counted
 * material for each distinct pair of filter width and preset. GetMaterial looks up or takes a
 * material for the key, writes its shader properties only when it is first bound to that key, and
 * then releases the caller's previous material. ReleaseMaterial lowers the count and moves the
 * material to a free list when it reaches zero. Freed materials are reused later rather than
 * destroyed, and all state lives in one lazily created instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class UILabelMaterialPool
{
 
        private static UILabelMaterialPool _instance;

        private Shader shader;

        private Dictionary<Key, Value> referencedMaterials = 
            new Dictionary<Key, Value>(new KeyEqualityComparer());

        private List<Material> freeMaterialsPool = new List<Material>();

        /// <summary>
        /// Preallocates 64 materials on the shader found by name, so early requests take from the
        /// free list instead of creating materials.
        /// </summary>
        private UILabelMaterialPool() 
            {
          
            shader = Shader.Find("Hidden/SdfFont");

            const int initialNumOfFreeMaterials = 64;

            for (var i = 0; i < initialNumOfFreeMaterials; i++)
            {
                var material = new Material(shader);
                freeMaterialsPool.Add(material);
            }
        }

        public static UILabelMaterialPool instance
        {
            get
            {
                // Created on first access, which also triggers the 64-material preallocation.
                if (_instance == null)
                {
                    _instance = new UILabelMaterialPool();
                }
                return _instance;
            }
        }

        /// <summary>
        /// The caller passes its current material by ref and receives the shared one for the key.
        /// Acquiring before releasing matters when the key is unchanged: the count goes up and then
        /// down, so the material never passes through the free list.
        /// </summary>
        public void GetMaterial(ref Material material, float sdfFilterWidth, UILabelSettings preset)
        {
            var isNewMaterial = false;
            var oldMaterial = material;

            Value value;
            var key = new Key(sdfFilterWidth, preset);
            if (referencedMaterials.TryGetValue(key, out value))
            {
                material = value.material;
                // Value is a struct, so the incremented count has to be stored back as a new
                // entry.
                referencedMaterials[key] = new Value
                {
                    refCount = value.refCount + 1,
                    material = material
                };
            }
            else
            {
                if (freeMaterialsPool.Count > 0)
                {
                    // Takes the material at the end of the free list.
                    material = MicroLinq.Last(freeMaterialsPool);
                    freeMaterialsPool.Remove(material);
                }
                else
                {
                    material = new Material(shader);
                }

                referencedMaterials.Add(key, new Value() {refCount = 1, material = material});
                isNewMaterial = true;
            }

            // Properties are written only for a material newly bound to a key, because a shared
            // material already holds them.
            if (isNewMaterial)
            {
                // Example with sdfFilterWidth 0.1 and outlineBegin 0.5: w is 10, so x is 5 and y
                // is -(0.25 - 0.05) * 10 = -2. Then 5d - 2 runs from 0 at d 0.4 to 1 at d 0.6. The
                // z and w components do the same with outlineEnd.
                var w = 1.0f / sdfFilterWidth;
                material.SetVector(ShaderPropertyIds.inst.SdfFilter, new Vector4(0.5f * w,  ( -(0.5f * (1.0f - preset.outlineBegin) - 0.5f*sdfFilterWidth)) * w,
                    0.5f * w,   ( -(0.5f * (1.0f - preset.outlineEnd) - 0.5f*sdfFilterWidth)) * w));
                material.SetVector(ShaderPropertyIds.inst.BlurParams, new Vector4(preset.blurBegin, preset.blurEnd, preset.blurStrength));

                var slopeNum = preset.blurEnd - preset.blurBegin;
                // Equal begin and end would divide by zero, so a near-zero span gives slope 0. The
                // defaults 0 and 1 give slope 1 and offset 0, while begin 0.2 and end 0.6 give 2.5
                // and -1.
                var slope = Mathf.Abs(slopeNum) < 0.0001f ? 0.0f : 1.0f / slopeNum;

                material.SetVector(ShaderPropertyIds.inst.BlurFilter, new Vector4(slope,
                                                                      (preset.blurEnd - 1.0f)*slope, 0.0f, 1.0f));
                material.SetColor(ShaderPropertyIds.inst.OutlineColor, preset.outlineColor);
                // The color is premultiplied by its alpha, and additive blur sends alpha 0
                // instead.
                material.SetColor(ShaderPropertyIds.inst.BlurColor, new Color(preset.blurColor.r * preset.blurColor.a,
                    preset.blurColor.g * preset.blurColor.a,
                    preset.blurColor.b * preset.blurColor.a,
                    preset.blurAdditive ? 0.0f : preset.blurColor.a));

                material.SetTexture(ShaderPropertyIds.inst.MainTex, preset.sdfFont.atlas);
            }


            ReleaseMaterial(oldMaterial);
        }

        public void ReleaseMaterial(Material material)
        {
            // Null occurs when GetMaterial is handed a label that had no material yet.
            if (material == null)
            {
                return;
            }
            // Finds the entry by material reference with a linear scan, and a material missing
            // from the dictionary is ignored.
            foreach (var kvp in referencedMaterials)
            {
                if (kvp.Value.material == material)
                {
                    var count = kvp.Value;
                    // The last reference returns the material to the free list with its old
                    // properties, which are rewritten when it is next bound.
                    if (count.refCount == 1)
                    {
                        freeMaterialsPool.Add(material);
                        referencedMaterials.Remove(kvp.Key);
                    }
                    else
                    {
                        referencedMaterials[kvp.Key] = new Value
                        {
                            refCount = kvp.Value.refCount - 1,
                            material = kvp.Value.material
                        };
                    }
                    // Leaving at once matters, since the dictionary was just modified and
                    // continuing the enumeration would throw.
                    break;
                }
            }
        }

        /// <summary>
        /// Forwards to Key's own equality and hash.
        /// </summary>
        public class KeyEqualityComparer : IEqualityComparer<Key>
        {
            public bool Equals(Key lhs, Key rhs)
            {
                return lhs.Equals(rhs);
            }

            public int GetHashCode(Key key)
            {
                return key.GetHashCode();
            }
        }

        public struct Key : IEquatable<Key>
        {
            private float sdfFilterWidth;
            private UILabelSettings preset;

            public Key(float sdfFilterWidth, UILabelSettings preset)
            {
                this.sdfFilterWidth = sdfFilterWidth;
                this.preset = preset;
            }

            /// <summary>
            /// Two keys match when their filter widths are equal and they hold the same preset
            /// object. Preset field values are not compared.
            /// </summary>
            public bool Equals(Key rhs)
            {
                return CompareTo(rhs);
            }

            /// <summary>
            /// The hash combines the width with the preset's field values by XOR.
            /// </summary>
            public override int GetHashCode()
            {
                return sdfFilterWidth.GetHashCode() ^ preset.outlineBegin.GetHashCode() ^ preset.outlineEnd.GetHashCode()
                       ^ preset.outlineColor.GetHashCode() ^ preset.blurBegin.GetHashCode() ^
                       preset.blurEnd.GetHashCode()
                       ^ preset.blurStrength.GetHashCode() ^ preset.blurColor.GetHashCode() ^
                       preset.blurAdditive.GetHashCode()
                       ^ preset.sdfFont.GetHashCode();
            }

            private bool CompareTo(Key rhs)
            {
                if (sdfFilterWidth != rhs.sdfFilterWidth)
                {
                    return false;
                }
                if (preset != rhs.preset)
                {
                    return false;
                }
                return true;
            }

            private static bool CompareTo(ref Color lhs, ref Color rhs)
            {
                if (lhs.r != rhs.r)
                {
                    return false;
                }
                if (lhs.g != rhs.g)
                {
                    return false;
                }
                if (lhs.b != rhs.b)
                {
                    return false;
                }
                if (lhs.a != rhs.a)
                {
                    return false;
                }
                return true;
            }
        }

        public struct Value
        {
            public int refCount;
            public Material material;
        }
    
}
