/*
 * Declares decal options for update timing, UV, colour and alpha sources, and target mesh search.
 * UseAtlas aliases Generated, and Locked is -1 so Off stays 0.
 */
using bbExtensionMethods;
using UnityEngine;

public enum DecalUpdateInterval
{
	OnStart,
	OnUpdate
}
public enum DecalUVOperation
{
	Generated,
	UseReceiverUV1,
	UseReceiverUV2,
	Constant,
	UseAtlas = Generated,
}

public enum DecalColourOperation
{
	UserColour,
	ReceiverColour,
	UserColourXReceiverColour
}
public enum DecalAlphaOperation
{
	None,
	UseDepth,
	UseNormal,
	UseDepthAndNormal,
}

public enum DecalFindTargetMeshes
{
	Locked = -1,
	Off,
	FindOnStartAdditive,
	FindOnStartReplace
}
