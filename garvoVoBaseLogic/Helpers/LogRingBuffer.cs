/*
 * Holds the most recent values in a queue: Enqueue drops the oldest once Capacity values are kept,
 * and Contains checks whether a value is among them.
 */
using System.Collections.Generic;

namespace garvoVo.BaseLogic.Helpers
{
    /// <summary>
    /// Keeps the last Capacity values enqueued; the oldest falls out first.
    /// </summary>
    public class LogRingBuffer<T>
    {
        private readonly Queue<T> values = new Queue<T>();

        public LogRingBuffer(int capacity)
        {
            Capacity = capacity;
        }

        public int Capacity { get; }

        public void Enqueue(T value)
        {
            // With Capacity 3 holding a, b, c, enqueuing d first removes a, leaving b, c, d.
            if (values.Count == Capacity)
            {
                values.Dequeue();
            }
            values.Enqueue(value);
        }

        public bool Contains(T value)
        {
            return values.Contains(value);
        }
    }
}
