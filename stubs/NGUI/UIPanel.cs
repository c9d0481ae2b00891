// Stand-in for the UI kit: panels (alpha and clip area; nothing is drawn).
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	[SerializeField] private float mAlpha = 1f;
	[SerializeField] private Vector4 mClipRange = Vector4.zero;

	public float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public Vector4 clipRange
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}
}
