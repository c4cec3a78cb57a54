/*
 * Holds six square faces of T as separate flat arrays, each size*size long. The constructor
 * allocates them once, and getFace returns them by reference so callers write into them directly.
 */
using UnityEngine;

public class CubemapStorage<T> {
    public int size {
        get { return _size; }
    }

    public const int faceCount = 6;

    public CubemapStorage(int size) {
        _size = size;
        for (int i = 0; i < faceCount; ++i) {
            _data[i] = new T[size*size];
        }
    }
    
    public T[] getFace(int faceIndex) {
        return _data[faceIndex];
    }

    private int _size;
    private T[][] _data = new T[faceCount][];
}
