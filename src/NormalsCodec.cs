/*
 * Packs each vertex normal into 3 bytes as two 12-bit spherical angles, and unpacks them through
 * sine and cosine tables built on the first decode. Encode writes one triple per normal with no
 * header, so Decode takes the vertex count as the data length divided by 3.
 */
using System.IO;
using UnityEngine;

public static class NormalsCodec
{
    private struct SinCos
    {
        public float sin;
        public float cos;
    }

    private static bool _isDecodeTableInited = false;
    private static SinCos[] _sinCosAlpha = new SinCos[4096];
    private static SinCos[] _sinCosBeta = new SinCos[4096];

    public static byte[] Encode(Mesh mesh)
    {
        byte[] res = null;
        using (var mem = new MemoryStream())
        {
            using (var writer = new BinaryWriter(mem))
            {
                Vector3[] normals = mesh.normals;
                if (normals.Length == 0)
                    return new byte[0];

                // Both angles are mapped onto 0..4095: latitude asin(y) spans -PI/2..PI/2 and
                // longitude atan2(x, z) spans -PI..PI. Adding 0.5 before truncating rounds to the
                // nearest code, so for (0, 0, 1) both codes come out as 2048.
                uint n = 4095;
                for (int i = 0; i < normals.Length; ++i)
                {
                    Vector3 a = normals[i].normalized;
                    float beta = Mathf.Asin(a.y);
                    uint beta_code = (uint)((beta / Mathf.PI + 0.5f) * n + 0.5f);
                    uint alpha_code = 0;
                    // At the poles longitude has no meaning, so alpha_code stays 0.
                    if (beta_code != 0 && beta_code != n )
                    {
                        float alpha = Mathf.Atan2(a.x, a.z);
                        alpha_code = (uint)((alpha * 0.5f / Mathf.PI + 0.5f) * n + 0.5f);
                    }
                    // Alpha takes the top 12 of the 24 bits and beta the bottom 12, written high
                    // byte first.
                    byte byte0 = (byte)(alpha_code >> 4);
                    byte byte1 = (byte)(((alpha_code & 15) << 4) | (beta_code >> 8));
                    byte byte2 = (byte)(beta_code & 255);
                    writer.Write(byte0);
                    writer.Write(byte1);
                    writer.Write(byte2);
                }

                res = mem.ToArray();
            }
        }
        return res;
    }

    static void InitDecodeTable()
    {
        for (int i = 0; i < 4096; ++i)
        {
            // Inverse of Encode's mapping, so table index i matches the code i that Encode
            // produced.
            float alpha1 = (float)i / 4095 * Mathf.PI * 2 - Mathf.PI;
            float beta1 = (float)i / 4095 * Mathf.PI - Mathf.PI / 2;
            _sinCosAlpha[i].sin = Mathf.Sin(alpha1);
            _sinCosAlpha[i].cos = Mathf.Cos(alpha1);
            _sinCosBeta[i].sin = Mathf.Sin(beta1);
            _sinCosBeta[i].cos = Mathf.Cos(beta1);
        }
    }

    static void UnpackNormal(ref Vector3 normal, ref SinCos alfa, ref SinCos beta)
    {
        normal.x = alfa.sin * beta.cos;
        normal.y = beta.sin;
        normal.z = alfa.cos * beta.cos;
    }

    public static void Decode(Mesh mesh, byte[] srcData)
    {
        if (srcData.Length == 0)
            return;

        if (!_isDecodeTableInited)
        {
            InitDecodeTable();
            _isDecodeTableInited = true;
        }

        int vertexCount = srcData.Length / 3;
        int offset = 0;
        Vector3[] normals = new Vector3[vertexCount];
        for (int i = 0; i < vertexCount; ++i)
        {
            // Bytes are reassembled high byte first, the order Encode wrote them.
            int packedVal = (srcData[offset + 2]) | (srcData[offset + 1] << 8) | (srcData[offset + 0] << 16);
            int alphaIdx = packedVal >> 12;
            int betaIdx = packedVal & 4095;
            UnpackNormal(ref normals[i], ref _sinCosAlpha[alphaIdx], ref _sinCosBeta[betaIdx]);
            offset += 3;
        }
        mesh.normals = normals;
    }
}
