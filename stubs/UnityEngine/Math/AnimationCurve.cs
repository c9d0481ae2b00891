// Stand-in for the engine's scripting API: keyframed curves of a float over time.
namespace UnityEngine
{
	[System.Serializable]
	public struct Keyframe
	{
		private float m_Time;
		private float m_Value;
		private float m_InTangent;
		private float m_OutTangent;

		public Keyframe(float time, float value)
		{
			m_Time = time;
			m_Value = value;
			m_InTangent = 0f;
			m_OutTangent = 0f;
		}

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			m_Time = time;
			m_Value = value;
			m_InTangent = inTangent;
			m_OutTangent = outTangent;
		}

		public float time { get { return m_Time; } set { m_Time = value; } }
		public float value { get { return m_Value; } set { m_Value = value; } }
		public float inTangent { get { return m_InTangent; } set { m_InTangent = value; } }
		public float outTangent { get { return m_OutTangent; } set { m_OutTangent = value; } }
	}

	[System.Serializable]
	public class AnimationCurve
	{
		private Keyframe[] m_Keys;

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		public AnimationCurve()
		{
			m_Keys = new Keyframe[0];
		}

		/// <summary>
		/// A copy of the keys in time order; setting sorts a copy.
		/// </summary>
		public Keyframe[] keys
		{
			get { return (Keyframe[])m_Keys.Clone(); }
			set
			{
				Keyframe[] copy = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
				System.Array.Sort(copy, (a, b) => a.time.CompareTo(b.time));
				m_Keys = copy;
			}
		}

		public int length { get { return m_Keys.Length; } }

		public Keyframe this[int index] { get { return m_Keys[index]; } }

		public int AddKey(float time, float value)
		{
			return AddKey(new Keyframe(time, value));
		}

		/// <summary>
		/// Inserts the key in time order and returns its index, or -1 when a key already has that time.
		/// </summary>
		public int AddKey(Keyframe key)
		{
			int index = 0;
			while (index < m_Keys.Length && m_Keys[index].time < key.time)
				index++;
			if (index < m_Keys.Length && m_Keys[index].time == key.time)
				return -1;
			Keyframe[] next = new Keyframe[m_Keys.Length + 1];
			System.Array.Copy(m_Keys, 0, next, 0, index);
			next[index] = key;
			System.Array.Copy(m_Keys, index, next, index + 1, m_Keys.Length - index);
			m_Keys = next;
			return index;
		}

		/// <summary>
		/// Cubic Hermite between the two keys around time, using the first key's out tangent and the
		/// second key's in tangent; an infinite tangent holds the first value. Outside the keys the
		/// end values hold; an empty curve gives 0.
		/// </summary>
		public float Evaluate(float time)
		{
			int n = m_Keys.Length;
			if (n == 0)
				return 0f;
			if (n == 1 || time <= m_Keys[0].time)
				return m_Keys[0].value;
			if (time >= m_Keys[n - 1].time)
				return m_Keys[n - 1].value;
			int i = 1;
			while (m_Keys[i].time < time)
				i++;
			Keyframe k0 = m_Keys[i - 1];
			Keyframe k1 = m_Keys[i];
			float dt = k1.time - k0.time;
			if (dt <= 0f)
				return k1.value;
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
				return k0.value;
			float s = (time - k0.time) / dt;
			float s2 = s * s;
			float s3 = s2 * s;
			float m0 = k0.outTangent * dt;
			float m1 = k1.inTangent * dt;
			return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * m0 + (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * m1;
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float tangent = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
			return new AnimationCurve(new Keyframe(timeStart, valueStart, tangent, tangent), new Keyframe(timeEnd, valueEnd, tangent, tangent));
		}
	}
}
