using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace AASW08_Lib.Core.Report
{
    /// <summary>
    /// Thread safe queue that keeps at most <see cref="Limit"/> items: the oldest go when new ones come.
    /// </summary>
    public class FixedSizedQueue<T> : IEnumerable<T>
    {
        private readonly ConcurrentQueue<T> queue = new ConcurrentQueue<T>();

        public int Limit { get; set; }

        public FixedSizedQueue(int limit)
        {
            Limit = limit;
        }

        public void Enqueue(T item)
        {
            queue.Enqueue(item);
            while (queue.Count > Limit && queue.TryDequeue(out _)) { }
        }

        public void Clear()
        {
            while (queue.TryDequeue(out _)) { }
        }

        /// <summary>
        /// The newest item, or the default value when the queue is empty.
        /// </summary>
        public T Last() => queue.LastOrDefault();

        public IEnumerator<T> GetEnumerator() => queue.ToList().GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
