using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Fades a colour over a camera's view. Fades run in real time, so they go on while the game is
/// paused, and their callback always comes in a later frame.
/// </summary>
public static class CameraFade
{
	/// <summary>
	/// Added to the camera's object: holds the overlay colour and runs the fades.
	/// </summary>
	public class Overlay : MonoBehaviour
	{
		public Color color;
	}

	public static void BlockCamera(Camera camera, Color color)
	{
		color.a = 1f;
		OverlayOf(camera).color = color;
	}

	public static Coroutine FadeCameraIn(Camera camera, Color color, float delay = 0f, float time = 1f, Action onDone = null)
	{
		Overlay overlay = OverlayOf(camera);
		return overlay.StartCoroutine(Fade(overlay, color, 1f, 0f, delay, time, onDone));
	}

	public static Coroutine FadeCameraOut(Camera camera, Color color, float delay = 0f, float time = 1f, Action onDone = null)
	{
		Overlay overlay = OverlayOf(camera);
		return overlay.StartCoroutine(Fade(overlay, color, 0f, 1f, delay, time, onDone));
	}

	private static Overlay OverlayOf(Camera camera)
	{
		Overlay overlay = camera.GetComponent<Overlay>();
		if (overlay == null)
		{
			overlay = camera.gameObject.AddComponent<Overlay>();
		}
		return overlay;
	}

	private static IEnumerator Fade(Overlay overlay, Color color, float from, float to, float delay, float time, Action onDone)
	{
		float start = Time.realtimeSinceStartup + delay;
		float end = start + time;

		color.a = from;
		overlay.color = color;
		yield return null;

		while (Time.realtimeSinceStartup < end)
		{
			color.a = Mathf.Lerp(from, to, Mathf.InverseLerp(start, end, Time.realtimeSinceStartup));
			overlay.color = color;
			yield return null;
		}

		color.a = to;
		overlay.color = color;
		if (onDone != null)
		{
			onDone();
		}
	}
}
