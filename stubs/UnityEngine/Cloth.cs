// Stand-in for the engine's scripting API: interactive cloth (stored values, no simulation).
namespace UnityEngine
{
	public class InteractiveCloth : Component
	{
		[field: SerializeField] public bool enabled { get; set; } = true;
		[field: SerializeField] public float tearFactor { get; set; }
	}
}
