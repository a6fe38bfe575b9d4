/*
 * Keeps the newest Limit items in arrival order and guards every access to the inner queue with
 * one lock, so threads can share it. Enumeration copies the items under that lock, so it sees a
 * snapshot while other threads keep enqueuing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace UILib.Utils;

[Serializable]
[DebuggerDisplay("Count = {Count}, Limit = {Limit}")]
public class FixedSizeQueue<T> : IReadOnlyCollection<T>
{
    private readonly Queue<T> _queue;
    private readonly object _lock;
    private readonly int _limit;

    public FixedSizeQueue(int limit)
    {
        _queue = new();
        _lock = new();

        if (limit < 1)
        {
            throw new ArgumentOutOfRangeException(nameof(limit), "Limit needs to be greater than zero.");
        }

        _limit = limit;
    }

    /// <summary>
    /// The limit becomes the collection's size, so the queue starts full and the next Enqueue drops
    /// the first item.
    /// </summary>
    public FixedSizeQueue(IEnumerable<T> collection)
    {
        _queue = new();
        _lock = new();

        if (collection == null || !collection.Any())
        {
            throw new ArgumentException("Collection can not be empty.", nameof(collection));
        }

        _queue = new Queue<T>(collection);
        _limit = _queue.Count;
    }

    public int Count
    {
        get
        {
            lock (_lock)
            {
                return _queue.Count;
            }
        }
    }

    public int Limit => _limit;

    public void Enqueue(T obj)
    {
        lock (_lock)
        {
            _queue.Enqueue(obj);

            // Example with limit 3 holding 1, 2, 3: enqueuing 4 gives 1, 2, 3, 4, and one dequeue
            // leaves 2, 3, 4.
            while (_queue.Count > Limit)
            {
                _queue.Dequeue();
            }
        }
    }

    public void Clear()
    {
        lock (_lock)
        {
            _queue.Clear();
        }
    }

    public IEnumerator<T> GetEnumerator()
    {
        lock (_lock)
        {
            return new List<T>(_queue).GetEnumerator();
        }
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        => GetEnumerator();
}
