/*
 * Re-applies a stored local position each LateUpdate, overriding any animation.
 */
using UnityEngine;

public class LockAnimatedPosition : MonoBehaviour
{
	public Vector3 localPosition;

	private void Reset()
	{
		localPosition = transform.localPosition;
	}

	private void LateUpdate()
	{
		transform.localPosition = localPosition;
	}
}
