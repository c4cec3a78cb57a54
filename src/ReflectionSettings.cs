/*
 * Serializable reflection parameters. fresnelConstants packs them into one shader vector, and emap
 * picks the cubemap for reflectionType from the shared LocationRenderSettings, or returns null.
 */
using UnityEngine;

[System.Serializable]
public class ReflectionSettings
{
    public Vector4 fresnelConstants {
        get {
            // With the defaults 1, 1 and 0.75, the vector is (0.75, 0.25, 1, 0.25).
            float k0 = reflectionAmplifier * reflectionFactor*fresnelFactor;
            float k1 = reflectionAmplifier * reflectionFactor * (1 - fresnelFactor);
            float k2 = 1;
            float k3 = 1 - fresnelFactor;
            return new Vector4(k0, k1, k2, k3);
        }
    }

    public Cubemap emap {
        get {
            if (LocationRenderSettings.instance != null) {
                Cubemap cubemap = LocationRenderSettings.instance.ReflectionMapCube[(int)reflectionType];
                if (cubemap != null) {
                    return cubemap;
                }
            }
            return null;
        }
    }

    public ReflectionType reflectionType;
    public float fresnelFactor = 0.75f;
    public float reflectionFactor = 1.0f;
    public float reflectionAmplifier = 1.0f;
}
