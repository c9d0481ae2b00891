/*
 * Shows or hides a page indicator pip, either with elastic or bouncing scale and random spin
 * tweens, or by snapping straight to the end state.
 */
using UnityEngine;

public class PagePip : MonoBehaviour
{
	public GameObject pip;
	
	public void SetActive(bool active, bool animated = true)
	{
		if(active)
		{
			// start the pip
			pip.SetActive(true);

			if(animated)
			{
				BBJuice.ScaleTo(pip, Vector3.one, 0.5f, BBJuice.Options.TweenElasticOut().Single("scale").RealTime());
				BBJuice.RotateBy(pip, Quaternion.Euler(Vector3.forward * Random.Range(0f, 180f)), 1.5f, BBJuice.Options.TweenElasticOut().Single("rotation").RealTime());
			}
			else
			{
				// Stopping tweens first keeps a running animation from overwriting the snapped
				// scale and angle.
				BBJuice.StopAll(pip);
				pip.transform.localScale = Vector3.one;
				pip.transform.localEulerAngles = Vector3.forward * Random.Range(0f, 180f);
			}
		}
		else
		{
			if(animated)
			{
				// The pip is deactivated only when the shrink finishes.
				BBJuice.ScaleTo(pip, Vector3.zero, 0.5f, BBJuice.Options.TweenBounceOut().CallbackEnd(o => pip.SetActive(false)).Single("scale").RealTime());
				BBJuice.RotateBy(pip, Quaternion.Euler(Vector3.forward * Random.Range(0f, 180f)), 1.5f, BBJuice.Options.TweenCircOut().Single("rotation").RealTime());
			}
			else
			{
				BBJuice.StopAll(pip);
				pip.SetActive(false);
				pip.transform.localScale = Vector3.zero;
			}
		}
	}
}
