/// <summary>
/// Declares modifier slots and the finer subtypes of bat, gloves, helmet and pads.
/// </summary>
public enum ModifierType
{
	Bat,
	Hands,
	Head,
	Legs
}

public enum ModifierSubType
{
	Base,
	BatHeavy,
	BatPaddle,
	BatSwift,
	Gloves,
	Helmet,
	Pads,
}
