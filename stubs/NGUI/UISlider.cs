// Stand-in for the UI kit: sliders (the value is stored).
using UnityEngine;

public class UISlider : MonoBehaviour
{
	[SerializeField] private float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set { mValue = Mathf.Clamp01(value); }
	}
}
