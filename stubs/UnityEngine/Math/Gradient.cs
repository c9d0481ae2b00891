// Stand-in for the engine's scripting API: colour gradients over 0..1.
namespace UnityEngine
{
	[System.Serializable]
	public struct GradientColorKey
	{
		public Color color;
		public float time;

		public GradientColorKey(Color col, float time)
		{
			color = col;
			this.time = time;
		}
	}

	[System.Serializable]
	public struct GradientAlphaKey
	{
		public float alpha;
		public float time;

		public GradientAlphaKey(float alpha, float time)
		{
			this.alpha = alpha;
			this.time = time;
		}
	}

	[System.Serializable]
	public class Gradient
	{
		private GradientColorKey[] m_ColorKeys;
		private GradientAlphaKey[] m_AlphaKeys;

		/// <summary>
		/// Opaque white from end to end.
		/// </summary>
		public Gradient()
		{
			m_ColorKeys = new GradientColorKey[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
			m_AlphaKeys = new GradientAlphaKey[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
		}

		public GradientColorKey[] colorKeys
		{
			get { return (GradientColorKey[])m_ColorKeys.Clone(); }
			set
			{
				GradientColorKey[] copy = value == null ? new GradientColorKey[0] : (GradientColorKey[])value.Clone();
				System.Array.Sort(copy, (a, b) => a.time.CompareTo(b.time));
				m_ColorKeys = copy;
			}
		}

		public GradientAlphaKey[] alphaKeys
		{
			get { return (GradientAlphaKey[])m_AlphaKeys.Clone(); }
			set
			{
				GradientAlphaKey[] copy = value == null ? new GradientAlphaKey[0] : (GradientAlphaKey[])value.Clone();
				System.Array.Sort(copy, (a, b) => a.time.CompareTo(b.time));
				m_AlphaKeys = copy;
			}
		}

		public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
		{
			this.colorKeys = colorKeys;
			this.alphaKeys = alphaKeys;
		}

		/// <summary>
		/// Linear blend between the keys around time (clamped to 0..1); the end keys hold outside them.
		/// </summary>
		public Color Evaluate(float time)
		{
			// This stub always blends linearly between keys, but Unity's Gradient also has a mode
			// whose fixed setting holds each key's colour instead.
			time = Mathf.Clamp01(time);
			Color c = Color.white;
			int n = m_ColorKeys.Length;
			if (n > 0)
			{
				int i = 0;
				while (i < n && m_ColorKeys[i].time < time)
					i++;
				if (i == 0)
					c = m_ColorKeys[0].color;
				else if (i == n)
					c = m_ColorKeys[n - 1].color;
				else
				{
					GradientColorKey k0 = m_ColorKeys[i - 1];
					GradientColorKey k1 = m_ColorKeys[i];
					c = Color.Lerp(k0.color, k1.color, (time - k0.time) / (k1.time - k0.time));
				}
			}
			float alpha = 1f;
			n = m_AlphaKeys.Length;
			if (n > 0)
			{
				int i = 0;
				while (i < n && m_AlphaKeys[i].time < time)
					i++;
				if (i == 0)
					alpha = m_AlphaKeys[0].alpha;
				else if (i == n)
					alpha = m_AlphaKeys[n - 1].alpha;
				else
				{
					GradientAlphaKey k0 = m_AlphaKeys[i - 1];
					GradientAlphaKey k1 = m_AlphaKeys[i];
					alpha = Mathf.Lerp(k0.alpha, k1.alpha, (time - k0.time) / (k1.time - k0.time));
				}
			}
			c.a = alpha;
			return c;
		}
	}
}
