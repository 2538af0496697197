/*
 * Keeps the last size values in a queue with a running sum. For example, size 3 after adding 2, 4,
 * 6, 8 holds 4, 6, 8 with sum 18, and Avg is 6 by integer division.
 */
using System.Collections.Generic;

/// <summary>The average of the last few values added (a moving average).</summary>
public class ListAvg
{
    private readonly int size;
    private readonly Queue<int> values = new Queue<int>();
    private long sum;

    public ListAvg(int size)
    {
        this.size = size;
    }

    public void Add(int value)
    {
        values.Enqueue(value);
        sum += value;
        if (values.Count > size)
            sum -= values.Dequeue();
    }

    public void Clear()
    {
        values.Clear();
        sum = 0;
    }

    public int Avg
    {
        get { return values.Count == 0 ? 0 : (int)(sum / values.Count); }
    }
}
