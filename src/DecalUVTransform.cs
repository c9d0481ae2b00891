using UnityEngine;

/// <summary>
/// A user adjustment of the decal's 0..1 box coordinates before the atlas region is applied. The
/// default is the identity.
/// </summary>
[System.Serializable]
public class DecalUVTransform
{
	/// <summary>
	/// Scales about the middle of the box, so (2,2) shows the middle half of the image.
	/// </summary>
	public Vector2 scale = Vector2.one;
	public Vector2 offset = Vector2.zero;

	public Vector2 TransformUV(Vector2 uv)
	{
		uv.x = (uv.x - 0.5f) / scale.x + 0.5f + offset.x;
		uv.y = (uv.y - 0.5f) / scale.y + 0.5f + offset.y;
		return uv;
	}
}
