// Stand-in for the engine's scripting API: terrains (flat: no height data).
namespace UnityEngine
{
	public class Terrain : Behaviour
	{
		/// <summary>
		/// The first live, enabled terrain; null when the scene has none.
		/// </summary>
		public static Terrain activeTerrain
		{
			get
			{
				foreach(Terrain t in FindObjectsOfType<Terrain>())
				{
					if(t.enabled)
					{
						return t;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// The height under the point, relative to the terrain's position: always 0.
		/// </summary>
		public float SampleHeight(Vector3 worldPosition)
		{
			return 0f;
		}
	}
}
