/*
 * Samples a direction-dependent value for every texel of a six-face cubemap. For each face,
 * fillCubemap lays a grid of points over a 2-unit square centred on that face's axis and spanned
 * by the face's right and up vectors. It normalizes each point into a direction and stores the
 * filler's result at row-major index y * size + x.
 */
using UnityEngine;

public class CubemapFiller {
    public interface IFiller<T> {
        T getColor(Vector3 direction);
    }

    public static void fillCubemap<T>(CubemapStorage<T> cubemap, IFiller<T> filler) {
        int size = cubemap.size;
        
        // Faces are ordered +X, -X, +Y, -Y, +Z, -Z, the same indices getFace uses.
        Vector3[] faceCenter = {
            Vector3.right,      Vector3.left,    Vector3.up,       Vector3.down,     Vector3.forward, Vector3.back
        };
        Vector3[] faceRight = {
            Vector3.back,       Vector3.forward, Vector3.right,    Vector3.right,    Vector3.right,   Vector3.left
        };
        Vector3[] faceUp = {
            Vector3.down,       Vector3.down,    Vector3.forward,  Vector3.back,     Vector3.down,     Vector3.down
        };

        float cubeSize = 2.0f;
        // The spacing puts the first and last samples on the cube edges, e.g. size 3 gives step 1
        // and offsets -1, 0 and 1.
        float sampleStep = cubeSize / (size - 1);
        float initialOffset = -1.0f;

        for (int faceIndex = 0; faceIndex < 6; ++faceIndex) {
            T[] face = cubemap.getFace(faceIndex);

            Vector3 forward = faceCenter[faceIndex];
            Vector3 right = faceRight[faceIndex];
            Vector3 up = faceUp[faceIndex];

            for (int y = 0; y < size; y++) {
                float upOffset = sampleStep * y + initialOffset;
                Vector3 s1 = forward + up * upOffset;
                for (int x = 0; x < size; x++) {
                    float rightOffset = sampleStep * x + initialOffset;
                    Vector3 s2 = s1 + right * rightOffset;
                    face[y * size + x] = filler.getColor(s2.normalized);
                }
            }
        }
    }
}
