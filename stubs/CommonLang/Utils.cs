// Stand-in for the maker's base library CommonLang (TimeExpire, CUtils, CMath, CommonLang.Vector); see README.
using System;

namespace CommonLang
{
    /// <summary>
    /// Counts elapsed time (the caller's unit, e.g. milliseconds) towards a total; T is only the
    /// tag the callers name it with.
    /// </summary>
    public class TimeExpire<T>
    {
        private readonly int mTotal;
        private int mPassed;

        public TimeExpire(int total)
        {
            mTotal = total;
        }

        public void Reset()
        {
            mPassed = 0;
        }

        /// <summary>
        /// Adds the elapsed interval and tells whether the total has been reached.
        /// </summary>
        public bool Update(int interval)
        {
            mPassed += interval;
            return mPassed >= mTotal;
        }
    }

    public static class CUtils
    {
        /// <summary>
        /// A clone of a cloneable object; any other object is handed back as it is.
        /// </summary>
        public static object TryClone(object obj)
        {
            ICloneable cloneable = obj as ICloneable;
            return cloneable != null ? cloneable.Clone() : obj;
        }
    }

    public static class CMath
    {
        public static float getDistance(float x1, float y1, float x2, float y2)
        {
            float dx = x2 - x1;
            float dy = y2 - y1;
            return (float)Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// Whether the point (px, py) lies within the circle of radius r around (cx, cy).
        /// </summary>
        public static bool includeRoundPoint(float cx, float cy, float r, float px, float py)
        {
            float dx = px - cx;
            float dy = py - cy;
            return dx * dx + dy * dy <= r * r;
        }
    }
}

namespace CommonLang.Vector
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }
}
