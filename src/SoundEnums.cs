/*
 * Declares volume channels, sound control modes, instance states and play types. Unknown is -1, so
 * Stopped is 0.
 */
using UnityEngine;

public enum VolumeChannel
{
	SoundFX,
	Music
}

public enum SoundFactoryControlType
{
	Constant,
	RandomBetweenConstants,
	Curve,
	RandomBetweenCurves,
	None,
}

public enum SoundFactoryInstanceState
{
    Unknown = -1,
    Stopped,
    Playing,
    Paused,
}

public enum PlaySoundType
{
	OneShot,
	OneShotOnTransform,
	LoopOnTransform,
	Loop,
}
