// Stand-in for the engine's scripting API: the seedable, deterministic random number source.
namespace UnityEngine
{
	public static class Random
	{
		private static int s_Seed;
		private static System.Random s_Source = new System.Random(0);

		/// <summary>
		/// Setting the seed restarts the sequence, so the same seed gives the same values.
		/// </summary>
		public static int seed
		{
			get { return s_Seed; }
			set
			{
				s_Seed = value;
				s_Source = new System.Random(value);
			}
		}

		/// <summary>
		/// 0..1, both ends included.
		/// </summary>
		public static float value
		{
			get { return (float)(s_Source.Next() / (double)(int.MaxValue - 1)); }
		}

		/// <summary>
		/// min..max, both ends included.
		/// </summary>
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		/// <summary>
		/// min..max-1; min when max is not above min.
		/// </summary>
		public static int Range(int min, int max)
		{
			if (max <= min)
				return min;
			return s_Source.Next(min, max);
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (v.sqrMagnitude <= 1f)
						return v;
				}
			}
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 v = insideUnitSphere;
					float sqr = v.sqrMagnitude;
					if (sqr > 1e-4f)
						return v / System.MathF.Sqrt(sqr);
				}
			}
		}
	}
}
