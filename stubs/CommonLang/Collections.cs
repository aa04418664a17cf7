// Stand-in for the maker's base library CommonLang (HashMap, ObjectPool, ListObjectPool); see README.
using System;
using System.Collections.Generic;

namespace CommonLang
{
    /// <summary>
    /// A Dictionary that also removes by key under the name RemoveByKey.
    /// </summary>
    public class HashMap<K, V> : Dictionary<K, V>
    {
        public void RemoveByKey(K key)
        {
            Remove(key);
        }
    }

    /// <summary>
    /// A queue of spare objects: Get takes one or makes a new one, Release puts one back.
    /// </summary>
    public class ObjectPool<T> where T : class
    {
        private readonly Queue<T> mFree = new Queue<T>();

        public T Get()
        {
            return mFree.Count > 0 ? mFree.Dequeue() : Activator.CreateInstance<T>();
        }

        public void Release(T item)
        {
            mFree.Enqueue(item);
        }
    }

    /// <summary>
    /// Pooled lists for a using block: the list goes back to the pool, emptied, when it is disposed.
    /// </summary>
    public static class ListObjectPool<T>
    {
        private static readonly Stack<AutoReleaseList> sFree = new Stack<AutoReleaseList>();

        public class AutoReleaseList : List<T>, IDisposable
        {
            public void Dispose()
            {
                Clear();
                lock (sFree)
                {
                    sFree.Push(this);
                }
            }
        }

        public static AutoReleaseList AllocAutoRelease()
        {
            lock (sFree)
            {
                return sFree.Count > 0 ? sFree.Pop() : new AutoReleaseList();
            }
        }
    }
}
