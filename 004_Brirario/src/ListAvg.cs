using System.Collections.Generic;

/// <summary>
/// The average of the last values added, at most the size given (ServerCommunication's latency history).
/// </summary>
public class ListAvg
{
    private readonly int _size;
    private readonly Queue<int> _values = new Queue<int>();

    public ListAvg(int size)
    {
        _size = size;
    }

    public void Add(int value)
    {
        _values.Enqueue(value);
        if (_values.Count > _size)
            _values.Dequeue();
    }

    public void Clear()
    {
        _values.Clear();
    }

    public int Avg
    {
        get
        {
            if (_values.Count == 0)
                return 0;
            int sum = 0;
            foreach (int v in _values)
                sum += v;
            return sum / _values.Count;
        }
    }
}
