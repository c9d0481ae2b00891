using System;
using UnityEngine;

/// <summary>
/// Passes the UI kit's click and press messages on to whoever subscribed.
/// </summary>
public class UIButtonCallback : MonoBehaviour
{
	public Action onClick;
	public Action<bool> onPressed;

	private void OnClick()
	{
		if(onClick != null)
		{
			onClick();
		}
	}

	private void OnPress(bool pressed)
	{
		if(onPressed != null)
		{
			onPressed(pressed);
		}
	}
}
