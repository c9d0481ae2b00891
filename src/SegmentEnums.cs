/*
 * Declares segment UV mapping and normal modes; StretchToFit aliases FollowMapping.
 */
using UnityEngine;
using bbExtensionMethods;

public enum SegmentUVMapping
{
	FollowMapping,
	AbsolutePlanarMapping,
	RelativePlanarMapping,
	StretchToFit = FollowMapping,
}

public enum SegmentNormal
{
	CameraDirection,
	Local,
	World
}
