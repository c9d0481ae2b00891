using UnityEngine;

/// <summary>
/// The inspector range of a curve field: its time and value bounds.
/// </summary>
public class CurveAttribute : PropertyAttribute
{
	public readonly Rect range;
	
	public CurveAttribute(float x, float y, float width, float height)
	{
		range = new Rect(x, y, width, height);
	}
}
