// Stand-in for the maker's base library CommonLang (CommonLang.Concurrent); see README.
using System.Threading;

namespace CommonLang.Concurrent
{
    /// <summary>
    /// A shared counter; ++ and -- change it in place, atomically.
    /// </summary>
    public class AtomicInteger
    {
        private int mValue;

        public AtomicInteger(int value)
        {
            mValue = value;
        }

        public int Value
        {
            get { return Volatile.Read(ref mValue); }
        }

        public int AddAndGet(int delta)
        {
            return Interlocked.Add(ref mValue, delta);
        }

        public static AtomicInteger operator ++(AtomicInteger counter)
        {
            counter.AddAndGet(1);
            return counter;
        }

        public static AtomicInteger operator --(AtomicInteger counter)
        {
            counter.AddAndGet(-1);
            return counter;
        }
    }

    public class AtomicLong
    {
        private long mValue;

        public AtomicLong(long value)
        {
            mValue = value;
        }

        public long Value
        {
            get { return Interlocked.Read(ref mValue); }
        }

        public static AtomicLong operator ++(AtomicLong counter)
        {
            Interlocked.Increment(ref counter.mValue);
            return counter;
        }

        public static AtomicLong operator --(AtomicLong counter)
        {
            Interlocked.Decrement(ref counter.mValue);
            return counter;
        }
    }
}
