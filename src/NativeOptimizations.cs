/*
 * Writes precomputed colour data into cubemaps face by face, with _faces mapping storage index 0-5
 * to PositiveX through NegativeZ. The diffuse path multiplies each stored texel by one colour. The
 * specular path builds two lookup tables of powered ramps and adds one entry from each per texel.
 * Both paths upload with mipmaps at the end.
 */
using UnityEngine;

internal class NativeOptimizations {
    private const string LIBRARY = "native_optimizations";
    private static CubemapFace[] _faces = {
        CubemapFace.PositiveX,
        CubemapFace.NegativeX,
        CubemapFace.PositiveY,
        CubemapFace.NegativeY,
        CubemapFace.PositiveZ,
        CubemapFace.NegativeZ
    };

    public static void resolveDiffuseCubemap(Cubemap cubemap, CubemapStorage<Color> cubemapProto, Color modulator) {
        // The cubemap width must match the storage size, because width*width texels are read from
        // each prototype face.
        int s = cubemap.width;
        int area = s * s;
        Color[] tempBuffer = new Color[area];
        for (int i = 0; i < 6; ++i) {
            Color[] prototype = cubemapProto.getFace(i);
            for (int k = 0; k < area; ++k) {
                tempBuffer[k] = prototype[k] * modulator;
            }
            cubemap.SetPixels(tempBuffer, _faces[i]);
        }
        cubemap.Apply(true, true);
    }

    public static void resolveSpecularCubemap(Cubemap cubemap, SpecularCubemapGenerator.LutSampler[][] lutSampler, int lutSize, float power1, float power2,
                                              Color packedColor11, Color packedColor12, Color packedColor21, Color packedColor22) {
        // This is the step between table entries: lutSize 5 gives 0.25, so the entries sample 0,
        // 0.25, 0.5, 0.75 and 1.
        float lutSizef = 1.0f / (lutSize - 1);
        Color[] lut1 = new Color[lutSize];
        Color[] lut2 = new Color[lutSize];
        int area = cubemap.width * cubemap.width;
        Color[] tempBuffer = new Color[area];

        float value = 0.0f;
        for (int i = 0; i < lutSize; ++i) {
            float value1 = Mathf.Pow(value, power1);
            float value2 = Mathf.Pow(value, power2);
            // Each table mixes both powers with its own colour pair, so one texel blends four
            // colours through its two indices.
            lut1[i] = value1 * packedColor11 + value2 * packedColor21;
            lut2[i] = value1 * packedColor12 + value2 * packedColor22;
            value += lutSizef;
        }

        for (int j = 0; j < 6; ++j) {
            SpecularCubemapGenerator.LutSampler[] sampler = lutSampler[j];
            for (int k = 0; k < area; ++k) {
                SpecularCubemapGenerator.LutSampler s = sampler[k];
                tempBuffer[k] = lut1[s.index1] + lut2[s.index2];
            }
            cubemap.SetPixels(tempBuffer, _faces[j]);
        }
        cubemap.Apply(true, true);
    }
}
