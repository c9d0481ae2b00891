// Stand-in for the UI kit: the widget base (colour, size, visibility).
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	[SerializeField] private Color mColor = Color.white;
	[SerializeField] private int mWidth = 100;
	[SerializeField] private int mHeight = 100;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public int width
	{
		get { return mWidth; }
		set { mWidth = value; }
	}

	public int height
	{
		get { return mHeight; }
		set { mHeight = value; }
	}

	public bool isVisible
	{
		// Panel clipping is ignored here, unlike NGUI's check.
		get { return gameObject.activeInHierarchy && enabled && alpha > 0f; }
	}
}
