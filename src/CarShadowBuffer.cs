/*
 * Growable array wrapper that exposes its backing array and a separate element count. Add writes
 * at the count and, on overflow, Expand copies the first Size elements into a larger array, while
 * AddUnsafe skips growth. Discard only resets the count; Clear also zeroes the used range or, with
 * full, the whole array.
 */
using System;

public class CarShadowBuffer<T>
{
    private int _size;
    private int _expandIncrement;

    private T[] _data;

    /// <summary>
    /// Wraps the given array as is, with count and increment at zero, so Expand grows it one slot
    /// at a time.
    /// </summary>
    public CarShadowBuffer(T[] buffer)
    {
        _data = buffer;
    }

    /// <summary>
    /// With the default size of 0 the first Add triggers Expand.
    /// </summary>
    public CarShadowBuffer(int expandIncrement = 99, int size = 0)
    {
        _data = new T[size];
        _expandIncrement = expandIncrement;
    }

    public T[] Data { get { return _data; } }

    public int Size
    {
        get { return _size; }
        set { _size = value; }
    }

    public int Capacity
    {
        get { return _data == null ? 0 : _data.Length; }
    }

    public void Discard()
    {
        _size = 0;
    }

    public void Clear(bool full = false)
    {
        if (_data != null)
        {
            if (full)
            {
                Array.Clear(_data, 0, _data.Length);
            }
            else
            {
                Array.Clear(_data, 0, Size);
            }
        }
        _size = 0;
    }

    public void SetAllZero()
    {
        Array.Clear(_data, 0, _data.Length);
    }

    /// <summary>
    /// Grows by _expandIncrement (default 99, at least 1) only when the write goes past the end of the array.
    /// </summary>
    public void Add(T item)
    {
        try
        {
            _data[_size] = item;
        }
        catch (IndexOutOfRangeException)
        {
            Expand();
            _data[_size] = item;
        }
        _size++;
    }

    public void Add(ref T item)
    {
        try
        {
            _data[_size] = item;
        }
        catch (IndexOutOfRangeException)
        {
            Expand();
            _data[_size] = item;
        }
        _size++;
    }

    public void AddUnsafe(ref T item)
    {
        _data[_size] = item;
        _size++;
    }

    public void AddRange(T[] items)
    {
        for (int i = 0; i < items.Length; ++i)
        {
            Add(ref items[i]);
        }
    }

    public void Expand()
    {
        T[] tmp = _data;
        // Only the first Size elements are copied into the new array.
        _data = new T[tmp.Length + Math.Max(_expandIncrement, 1)];
        Array.Copy(tmp, _data, _size);
    }
}
