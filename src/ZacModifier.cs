using UnityEngine;

/// <summary>
/// One piece of the batter's equipment; while its object is active its hit-zone modifier applies.
/// </summary>
public class ZacModifier : MonoBehaviour, IHitModifiable
{
	public ModifierType type;
	public ModifierSubType subType;
	public HitZoneDefinition hitZoneModifier = new HitZoneDefinition(1f);

	public HitZoneDefinition HitZoneModifier
	{
		get { return hitZoneModifier; }
	}
}
