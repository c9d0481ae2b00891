// Stand-in for the UI kit: text labels.
using UnityEngine;

public class UILabel : UIWidget
{
	[SerializeField] private string mText = string.Empty;
	[SerializeField] private Color mEffectColor = Color.black;

	public string text
	{
		get { return mText; }
		// Only stored; NGUI also marks the label to be redrawn.
		set { mText = value ?? string.Empty; }
	}

	public Color effectColor
	{
		get { return mEffectColor; }
		set { mEffectColor = value; }
	}
}
