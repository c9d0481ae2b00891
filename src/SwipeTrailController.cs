using UnityEngine;

/// <summary>
/// Draws each swipe: a touch going down spawns a SwipeTrail, which then follows the finger.
/// </summary>
public class SwipeTrailController : MonoBehaviour
{
	public SwipeGesture swipe;

	private SwipeTrail trail;

	private void OnEnable()
	{
		swipe.onGestureUpdate += UpdateTrail;
	}

	private void OnDisable()
	{
		swipe.onGestureUpdate -= UpdateTrail;
	}

	private void UpdateTrail(Vector3 down, Vector3 current)
	{
		if (UserInput.Down())
		{
			trail = ObjectFactory.Prefetch("SwipeTrail").Spawn().GetComponent<SwipeTrail>();
			trail.StartTrail(down, current);
		}
		trail.UpdateTrail(down, current);
	}
}
