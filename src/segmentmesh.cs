using UnityEngine;
using bbExtensionMethods;

/// <summary>
/// How UVs are laid out along segment meshes.
/// </summary>
public enum SegmentUVMapping
{
	FollowMapping,
	AbsolutePlanarMapping,
	RelativePlanarMapping,
}

public enum SegmentNormal
{
	CameraDirection,
	Local,
	World
}
