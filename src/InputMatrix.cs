using System;
using System.Collections.Generic;

/// <summary>
/// The stroke table: for each area a ball can arrive in, the stroke each swiped area plays.
/// areas is ordered by Area, Invalid (out of reach) included, and each strokes list by the swiped
/// Area.
/// </summary>
[Serializable]
public class InputMatrix
{
	[Serializable]
	public class StrokeDefinition
	{
		public Area inputDirection;
		public ZacBattingPosture posture;
		public bool isValidShot;
		public float zacAngle;
		public HitZoneDefinition hitZoneModifier = new HitZoneDefinition(1f);
	}

	[Serializable]
	public class AreaDefinition
	{
		public Area area;
		public List<StrokeDefinition> strokes;
	}

	public List<AreaDefinition> areas;
}
