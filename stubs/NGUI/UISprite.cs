// Stand-in for the UI kit: sprites (the fill amount of filled sprites).
using UnityEngine;

public class UISprite : UIWidget
{
	[SerializeField] private float mFillAmount = 1f;

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}
}
