/*
 * Each product term is written out field by field rather than going through Matrix4x4 operators,
 * and the point transform leaves out the divide by w that a full projective transform would need.
 */
using UnityEngine;

/// <summary>
/// Allocation-free maths on ref arguments for per-frame code; results go to the ref output.
/// </summary>
public static class MathUtils
{
    /// <summary>
    /// result = a * b. result must not be a or b.
    /// </summary>
    public static void MatrixMultiply4x4(ref Matrix4x4 a, ref Matrix4x4 b, ref Matrix4x4 result)
    {
        // Entry [i,j] is row i of a dotted with column j of b; later entries read a and b after
        // earlier entries of result are written, which is why result must not be a or b.
        result.m00 = a.m00 * b.m00 + a.m01 * b.m10 + a.m02 * b.m20 + a.m03 * b.m30;
        result.m01 = a.m00 * b.m01 + a.m01 * b.m11 + a.m02 * b.m21 + a.m03 * b.m31;
        result.m02 = a.m00 * b.m02 + a.m01 * b.m12 + a.m02 * b.m22 + a.m03 * b.m32;
        result.m03 = a.m00 * b.m03 + a.m01 * b.m13 + a.m02 * b.m23 + a.m03 * b.m33;

        result.m10 = a.m10 * b.m00 + a.m11 * b.m10 + a.m12 * b.m20 + a.m13 * b.m30;
        result.m11 = a.m10 * b.m01 + a.m11 * b.m11 + a.m12 * b.m21 + a.m13 * b.m31;
        result.m12 = a.m10 * b.m02 + a.m11 * b.m12 + a.m12 * b.m22 + a.m13 * b.m32;
        result.m13 = a.m10 * b.m03 + a.m11 * b.m13 + a.m12 * b.m23 + a.m13 * b.m33;

        result.m20 = a.m20 * b.m00 + a.m21 * b.m10 + a.m22 * b.m20 + a.m23 * b.m30;
        result.m21 = a.m20 * b.m01 + a.m21 * b.m11 + a.m22 * b.m21 + a.m23 * b.m31;
        result.m22 = a.m20 * b.m02 + a.m21 * b.m12 + a.m22 * b.m22 + a.m23 * b.m32;
        result.m23 = a.m20 * b.m03 + a.m21 * b.m13 + a.m22 * b.m23 + a.m23 * b.m33;

        result.m30 = a.m30 * b.m00 + a.m31 * b.m10 + a.m32 * b.m20 + a.m33 * b.m30;
        result.m31 = a.m30 * b.m01 + a.m31 * b.m11 + a.m32 * b.m21 + a.m33 * b.m31;
        result.m32 = a.m30 * b.m02 + a.m31 * b.m12 + a.m32 * b.m22 + a.m33 * b.m32;
        result.m33 = a.m30 * b.m03 + a.m31 * b.m13 + a.m32 * b.m23 + a.m33 * b.m33;
    }

    /// <summary>
    /// result = m * point for an affine matrix: the bottom row is taken as (0, 0, 0, 1).
    /// </summary>
    public static void MatrixMultiplyPointFast(ref Vector3 result, ref Matrix4x4 m, ref Vector3 point)
    {
        // The sums go into locals first, so result may be the same variable as point; m03, m13 and
        // m23 add the translation as if point.w were 1.
        float x = m.m00 * point.x + m.m01 * point.y + m.m02 * point.z + m.m03;
        float y = m.m10 * point.x + m.m11 * point.y + m.m12 * point.z + m.m13;
        float z = m.m20 * point.x + m.m21 * point.y + m.m22 * point.z + m.m23;
        result.x = x;
        result.y = y;
        result.z = z;
    }

    public static float Dot(ref Vector3 a, ref Vector3 b)
    {
        return a.x * b.x + a.y * b.y + a.z * b.z;
    }

    public static float Min(float a, float b, float c)
    {
        // Example: a=3, b=1, c=2 fails 3<1, then 1<2 returns 1; any comparison with NaN is false,
        // so what a NaN argument does depends on its position.
        return a < b ? (a < c ? a : c) : (b < c ? b : c);
    }

    public static float Max(float a, float b, float c)
    {
        return a > b ? (a > c ? a : c) : (b > c ? b : c);
    }
}
