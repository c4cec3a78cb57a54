// Stand-in for NGUI's BetterList: a growable array whose buffer and size the callers read directly.
using System;
using System.Collections.Generic;

public class BetterList<T>
{
    public T[] buffer;
    public int size;

    public BetterList()
    {
    }

    public BetterList(int capacity)
    {
        buffer = new T[capacity];
    }

    public T this[int i]
    {
        get { return buffer[i]; }
        set { buffer[i] = value; }
    }

    public IEnumerator<T> GetEnumerator()
    {
        for (int i = 0; i < size; i++)
            yield return buffer[i];
    }

    void Grow(int needed)
    {
        int length = buffer == null ? 0 : buffer.Length;
        if (needed <= length)
            return;
        Array.Resize(ref buffer, Math.Max(needed, Math.Max(32, length * 2)));
    }

    public void Add(T item)
    {
        Grow(size + 1);
        buffer[size++] = item;
    }

    // Makes room for count more items and counts them in; the caller fills buffer[oldSize..].
    public void ReserveFast(int count)
    {
        Grow(size + count);
        size += count;
    }

    public bool Remove(T item)
    {
        if (buffer == null)
            return false;
        int i = Array.IndexOf(buffer, item, 0, size);
        if (i < 0)
            return false;
        --size;
        Array.Copy(buffer, i + 1, buffer, i, size - i);
        buffer[size] = default(T);
        return true;
    }
}
