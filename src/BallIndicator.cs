/*
 * Marker that scales in, asks its tutorial to show, then spins and pulses each frame, and scales
 * out into the pool when hidden. A static list of live indicators is filled on spawn and pruned on
 * recycle, so HideIndicators can dismiss them together.
 */
using System.Collections.Generic;
using UnityEngine;

public class BallIndicator : MonoBehaviour, ISpawnable
{
	public static List<BallIndicator> indicators;

	public float scaleRate;
	public float scale;
	public float scaleVariance;
	public float rotationRate;
	public Transform graphic;
	public int bounce;
	public TutorialInfo tutorial;
	
	public static void HideIndicators()
	{
		if(indicators != null)
		{
			indicators.ForEach(i => i.Hide());
		}
	}
	
	public void OnSpawn()
	{
		transform.localScale = Vector3.zero;
		
		BBJuice.ScaleTo(gameObject, Vector3.one, 0.25f, BBJuice.Options.CallbackEnd(o => tutorial.Show()));
		
		if(indicators == null)
		{
			indicators = new List<BallIndicator>();
		}
		
		// Drops destroyed entries and any earlier copy of this one, so a reused indicator is
		// listed once.
		indicators.RemoveAll(i => i == null || i == this);
		indicators.Add(this);
	}
	
	public void Hide()
	{
		if(gameObject != null)
		{
			BBJuice.ScaleTo(gameObject, Vector3.zero, 0.25f, BBJuice.Options.CallbackEnd(o => { ObjectFactory.Recycle(gameObject); }));
		}
	}
	
	public void OnRecycle()
	{
		if(indicators != null)
		{
			indicators.RemoveAll(i => i == this);
		}
	}
	
	private void Update()
	{
		// spin
		graphic.Rotate(Vector3.up, Time.deltaTime * rotationRate * -bounce);
		// Pulses around scale: a scale of 1 with a variance of 0.1 swings between 0.9 and 1.1.
		graphic.localScale = Vector3.one * (scale + scaleVariance * Mathf.Sin(Time.time * scaleRate));
	}
}
