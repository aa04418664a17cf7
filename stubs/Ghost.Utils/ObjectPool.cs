// Stand-in for the Ghost.Utils library's ObjectPool (the story actions' pools); see README.
using System.Collections.Generic;

namespace Ghost.Utils
{
    /// <summary>
    /// A queue of spare objects; the caller fills it when Count() is 0.
    /// </summary>
    public class ObjectPool<T>
    {
        private readonly Queue<T> mFree = new Queue<T>();

        public int Count()
        {
            return mFree.Count;
        }

        public void Enqueue(T item)
        {
            mFree.Enqueue(item);
        }

        public T Dequeue()
        {
            return mFree.Dequeue();
        }
    }
}
