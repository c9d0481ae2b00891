using UnityEngine;

/// <summary>
/// An inspector label and tooltip for a field.
/// </summary>
public class LabelAttribute : PropertyAttribute
{
	public readonly string label;
	public readonly string tooltip;
	
	public LabelAttribute(string label, string tooltip)
	{
		this.label = label;
		this.tooltip = tooltip;
	}
}
