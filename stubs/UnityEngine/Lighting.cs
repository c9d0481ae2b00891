// Stand-in for the engine's scripting API: lights and the scene's render settings (stored values).
namespace UnityEngine
{
	public enum FogMode
	{
		Linear = 1,
		Exponential = 2,
		ExponentialSquared = 3
	}

	public class Light : Behaviour
	{
		[field: SerializeField] public Color color { get; set; } = Color.white;
		[field: SerializeField] public float intensity { get; set; } = 1f;
	}

	public static class RenderSettings
	{
		public static bool fog { get; set; }
		public static Color fogColor { get; set; }
		public static float fogDensity { get; set; }
		public static FogMode fogMode { get; set; }
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; }
		public static Color ambientLight { get; set; }

		static RenderSettings()
		{
			Reset();
		}

		/// <summary>
		/// Back to the settings of a new scene.
		/// </summary>
		internal static void Reset()
		{
			fog = false;
			fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
			fogDensity = 0.01f;
			fogMode = FogMode.ExponentialSquared;
			fogStartDistance = 0f;
			fogEndDistance = 300f;
			ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
		}
	}
}
