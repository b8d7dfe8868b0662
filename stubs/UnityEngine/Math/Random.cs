// Stand-in for UnityEngine.Random (Unity is not available here): seedable xorshift128 generator with Unity's documented ranges.
using System;

namespace UnityEngine
{
    public static class Random
    {
        /// <summary>
        /// The full generator state; save it and assign it back to replay a sequence.
        /// </summary>
        [Serializable]
        public struct State
        {
            internal uint s0;
            internal uint s1;
            internal uint s2;
            internal uint s3;
        }

        private static State s_State = SeedState(Environment.TickCount ^ (int)DateTime.UtcNow.Ticks);

        /// <summary>
        /// Reseeds the generator; the same seed always gives the same sequence.
        /// </summary>
        public static void InitState(int seed)
        {
            s_State = SeedState(seed);
        }

        public static State state
        {
            get { return s_State; }
            set { s_State = value; }
        }

        /// <summary>
        /// Random float in 0..1, both ends included.
        /// </summary>
        public static float value
        {
            get { return NextFloat01(); }
        }

        /// <summary>
        /// Random float between min and max, both included.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive)
        {
            float t = NextFloat01();
            float result = minInclusive + (maxInclusive - minInclusive) * t;
            float lo = Math.Min(minInclusive, maxInclusive);
            float hi = Math.Max(minInclusive, maxInclusive);
            if (result < lo)
            {
                result = lo;
            }
            else if (result > hi)
            {
                result = hi;
            }
            return result;
        }

        /// <summary>
        /// Random int from minInclusive up to but not including maxExclusive. Equal bounds give
        /// minInclusive. When minInclusive is greater, the result lies in
        /// (maxExclusive, minInclusive], i.e. the bounds swap roles.
        /// </summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive)
            {
                ulong span = (ulong)((long)maxExclusive - minInclusive);
                return (int)(minInclusive + (long)(NextUInt() % span));
            }
            if (minInclusive > maxExclusive)
            {
                ulong span = (ulong)((long)minInclusive - maxExclusive);
                return (int)(minInclusive - (long)(NextUInt() % span));
            }
            return minInclusive;
        }

        /// <summary>
        /// Uniformly distributed point inside (or on) the sphere of radius 1.
        /// </summary>
        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 direction = onUnitSphere;
                float radius = (float)Math.Pow(NextFloat01(), 1.0 / 3.0);
                return direction * radius;
            }
        }

        /// <summary>
        /// Uniformly distributed point on the surface of the sphere of radius 1.
        /// </summary>
        public static Vector3 onUnitSphere
        {
            get
            {
                double z = 2.0 * NextFloat01() - 1.0;
                double angle = 2.0 * Math.PI * NextFloat01();
                double r = Math.Sqrt(Math.Max(0.0, 1.0 - z * z));
                return new Vector3((float)(r * Math.Cos(angle)), (float)(r * Math.Sin(angle)), (float)z);
            }
        }

        /// <summary>
        /// Uniformly distributed point inside (or on) the circle of radius 1.
        /// </summary>
        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = 2.0 * Math.PI * NextFloat01();
                double r = Math.Sqrt(NextFloat01());
                return new Vector2((float)(r * Math.Cos(angle)), (float)(r * Math.Sin(angle)));
            }
        }

        private static State SeedState(int seed)
        {
            State s = new State();
            s.s0 = (uint)seed;
            s.s1 = s.s0 * 1812433253u + 1u;
            s.s2 = s.s1 * 1812433253u + 1u;
            s.s3 = s.s2 * 1812433253u + 1u;
            return s;
        }

        private static uint NextUInt()
        {
            uint t = s_State.s0 ^ (s_State.s0 << 11);
            s_State.s0 = s_State.s1;
            s_State.s1 = s_State.s2;
            s_State.s2 = s_State.s3;
            s_State.s3 = s_State.s3 ^ (s_State.s3 >> 19) ^ t ^ (t >> 8);
            return s_State.s3;
        }

        private static float NextFloat01()
        {
            return (NextUInt() & 0x7FFFFFu) / 8388607f;
        }
    }
}
