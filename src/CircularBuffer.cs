using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A queue of fixed capacity: when it is full, Enqueue drops the oldest item. Enumerates from the
/// oldest item to the newest.
/// </summary>
public class CircularBuffer<T> : IEnumerable<T>
{
    private readonly T[] items;
    private int start;
    private int count;

    public CircularBuffer(int capacity)
    {
        items = new T[capacity];
    }

    public int Count
    {
        get { return count; }
    }

    public void Enqueue(T item)
    {
        if (count == items.Length)
        {
            items[start] = item;
            start = (start + 1) % items.Length;
        }
        else
        {
            items[(start + count) % items.Length] = item;
            count++;
        }
    }

    public void Clear()
    {
        start = 0;
        count = 0;
        System.Array.Clear(items, 0, items.Length);
    }

    public IEnumerator<T> GetEnumerator()
    {
        for (int i = 0; i < count; i++)
        {
            yield return items[(start + i) % items.Length];
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
