// Stand-in for UnityEngine.AnimationCurve (Unity is not available here): keyed float curve with cubic Hermite evaluation as Unity documents it.
using System;

namespace UnityEngine
{
    [Serializable]
    public class AnimationCurve : IEquatable<AnimationCurve>
    {
        // Always sorted by time.
        private Keyframe[] m_Keys;
        private WrapMode m_PreWrapMode = WrapMode.ClampForever;
        private WrapMode m_PostWrapMode = WrapMode.ClampForever;

        public AnimationCurve(params Keyframe[] keys)
        {
            SetKeys(keys);
        }

        public AnimationCurve()
        {
            m_Keys = new Keyframe[0];
        }

        /// <summary>
        /// A copy of the keys, sorted by time. Assigning replaces all keys (they are copied and sorted).
        /// </summary>
        public Keyframe[] keys
        {
            get { return (Keyframe[])m_Keys.Clone(); }
            set { SetKeys(value); }
        }

        public int length
        {
            get { return m_Keys.Length; }
        }

        public Keyframe this[int index]
        {
            get { return m_Keys[index]; }
        }

        /// <summary>
        /// Behaviour before the first key: ClampForever (default), Clamp/Once, Loop or PingPong.
        /// </summary>
        public WrapMode preWrapMode
        {
            get { return m_PreWrapMode; }
            set { m_PreWrapMode = value; }
        }

        /// <summary>
        /// Behaviour after the last key: ClampForever (default), Clamp/Once, Loop or PingPong.
        /// </summary>
        public WrapMode postWrapMode
        {
            get { return m_PostWrapMode; }
            set { m_PostWrapMode = value; }
        }

        /// <summary>
        /// Value at time. Between two keys the curve is a cubic Hermite spline using the left
        /// key's outTangent and the right key's inTangent (slopes per unit time). With no keys
        /// the result is 0; with one key it is that key's value.
        /// </summary>
        public float Evaluate(float time)
        {
            int count = m_Keys.Length;
            if (count == 0)
            {
                return 0f;
            }
            if (count == 1)
            {
                return m_Keys[0].value;
            }

            float first = m_Keys[0].time;
            float last = m_Keys[count - 1].time;
            if (time < first)
            {
                time = WrapTime(time, first, last, m_PreWrapMode);
            }
            else if (time > last)
            {
                time = WrapTime(time, first, last, m_PostWrapMode);
            }

            if (time <= first)
            {
                return m_Keys[0].value;
            }
            if (time >= last)
            {
                return m_Keys[count - 1].value;
            }

            int index = FindSegment(time);
            return EvaluateSegment(m_Keys[index], m_Keys[index + 1], time);
        }

        /// <summary>
        /// Adds a key with smooth tangents (the slope between its neighbours). Returns the new
        /// key's index, or -1 when a key already exists at that time.
        /// </summary>
        public int AddKey(float time, float value)
        {
            int index = AddKey(new Keyframe(time, value));
            if (index >= 0)
            {
                float slope = SmoothSlope(index);
                Keyframe key = m_Keys[index];
                key.inTangent = slope;
                key.outTangent = slope;
                m_Keys[index] = key;
            }
            return index;
        }

        /// <summary>
        /// Inserts the key in time order. Returns its index, or -1 when a key already exists at
        /// that time.
        /// </summary>
        public int AddKey(Keyframe key)
        {
            int insertAt = m_Keys.Length;
            for (int i = 0; i < m_Keys.Length; i++)
            {
                if (m_Keys[i].time == key.time)
                {
                    return -1;
                }
                if (m_Keys[i].time > key.time)
                {
                    insertAt = i;
                    break;
                }
            }
            Keyframe[] newKeys = new Keyframe[m_Keys.Length + 1];
            Array.Copy(m_Keys, 0, newKeys, 0, insertAt);
            newKeys[insertAt] = key;
            Array.Copy(m_Keys, insertAt, newKeys, insertAt + 1, m_Keys.Length - insertAt);
            m_Keys = newKeys;
            return insertAt;
        }

        /// <summary>
        /// Replaces the key at index and returns its new index after re-sorting; the key is not
        /// moved (and the old index is returned) when another key already has that time.
        /// </summary>
        public int MoveKey(int index, Keyframe key)
        {
            if (index < 0 || index >= m_Keys.Length)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            for (int i = 0; i < m_Keys.Length; i++)
            {
                if (i != index && m_Keys[i].time == key.time)
                {
                    return index;
                }
            }
            RemoveKey(index);
            return AddKey(key);
        }

        public void RemoveKey(int index)
        {
            if (index < 0 || index >= m_Keys.Length)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            Keyframe[] newKeys = new Keyframe[m_Keys.Length - 1];
            Array.Copy(m_Keys, 0, newKeys, 0, index);
            Array.Copy(m_Keys, index + 1, newKeys, index, m_Keys.Length - index - 1);
            m_Keys = newKeys;
        }

        /// <summary>
        /// Straight line from (timeStart, valueStart) to (timeEnd, valueEnd). Equal times give a
        /// single key.
        /// </summary>
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
            {
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            }
            float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(
                new Keyframe(timeStart, valueStart, slope, slope),
                new Keyframe(timeEnd, valueEnd, slope, slope));
        }

        /// <summary>
        /// S-shaped curve with flat tangents at both ends. Equal times give a single key.
        /// </summary>
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
            {
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            }
            return new AnimationCurve(
                new Keyframe(timeStart, valueStart, 0f, 0f),
                new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }

        /// <summary>
        /// Flat curve holding value between timeStart and timeEnd.
        /// </summary>
        public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
        {
            return Linear(timeStart, value, timeEnd, value);
        }

        public override bool Equals(object o)
        {
            return Equals(o as AnimationCurve);
        }

        public bool Equals(AnimationCurve other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            if (m_PreWrapMode != other.m_PreWrapMode || m_PostWrapMode != other.m_PostWrapMode)
            {
                return false;
            }
            if (m_Keys.Length != other.m_Keys.Length)
            {
                return false;
            }
            for (int i = 0; i < m_Keys.Length; i++)
            {
                if (!m_Keys[i].Equals(other.m_Keys[i]))
                {
                    return false;
                }
            }
            return true;
        }

        public override int GetHashCode()
        {
            int hash = m_Keys.Length;
            for (int i = 0; i < m_Keys.Length; i++)
            {
                hash = HashCode.Combine(hash, m_Keys[i].time, m_Keys[i].value);
            }
            return hash;
        }

        private void SetKeys(Keyframe[] keys)
        {
            if (keys == null)
            {
                m_Keys = new Keyframe[0];
                return;
            }
            Keyframe[] copy = (Keyframe[])keys.Clone();
            // Stable sort by time, so keys given in order stay in order.
            int[] order = new int[copy.Length];
            float[] times = new float[copy.Length];
            for (int i = 0; i < copy.Length; i++)
            {
                order[i] = i;
                times[i] = copy[i].time;
            }
            Array.Sort(order, (a, b) =>
            {
                int byTime = times[a].CompareTo(times[b]);
                return byTime != 0 ? byTime : a.CompareTo(b);
            });
            m_Keys = new Keyframe[copy.Length];
            for (int i = 0; i < copy.Length; i++)
            {
                m_Keys[i] = copy[order[i]];
            }
        }

        // Index of the last key whose time is <= time (keys[0].time < time < keys[last].time).
        private int FindSegment(float time)
        {
            int lo = 0;
            int hi = m_Keys.Length - 2;
            while (lo < hi)
            {
                int mid = (lo + hi + 1) / 2;
                if (m_Keys[mid].time <= time)
                {
                    lo = mid;
                }
                else
                {
                    hi = mid - 1;
                }
            }
            return lo;
        }

        private static float EvaluateSegment(Keyframe left, Keyframe right, float time)
        {
            float dt = right.time - left.time;
            if (dt <= 0f)
            {
                return right.value;
            }
            if (float.IsInfinity(left.outTangent) || float.IsInfinity(right.inTangent))
            {
                return left.value;
            }
            float s = (time - left.time) / dt;
            float s2 = s * s;
            float s3 = s2 * s;
            float h00 = 2f * s3 - 3f * s2 + 1f;
            float h10 = s3 - 2f * s2 + s;
            float h01 = -2f * s3 + 3f * s2;
            float h11 = s3 - s2;
            return h00 * left.value
                + h10 * dt * left.outTangent
                + h01 * right.value
                + h11 * dt * right.inTangent;
        }

        private static float WrapTime(float time, float first, float last, WrapMode mode)
        {
            float duration = last - first;
            if (duration <= 0f)
            {
                return first;
            }
            switch (mode)
            {
                case WrapMode.Loop:
                    return first + Mathf.Repeat(time - first, duration);
                case WrapMode.PingPong:
                    return first + Mathf.PingPong(time - first, duration);
                default:
                    return Mathf.Clamp(time, first, last);
            }
        }

        private float SmoothSlope(int index)
        {
            int count = m_Keys.Length;
            if (count < 2)
            {
                return 0f;
            }
            Keyframe prev = m_Keys[index > 0 ? index - 1 : index];
            Keyframe next = m_Keys[index < count - 1 ? index + 1 : index];
            float dt = next.time - prev.time;
            return dt > 0f ? (next.value - prev.value) / dt : 0f;
        }
    }
}
