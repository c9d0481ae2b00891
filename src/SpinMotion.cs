/*
 * Spins its object about an axis. Absolute mode sets the rotation from the clock each frame, while
 * Accumulative mode keeps adding speed × frame time. Awake records the starting local rotation,
 * may randomize speed and phase, and marks the spin to play. OnEnable then starts the spin, so
 * disabling pauses it and enabling resumes it until Stop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("DorreFen Toolkit/GameObject/Motion/Spin")]
public class SpinMotion : MonoBehaviour
{
	[Serializable]
	public class RandomSpeed
	{
		public bool enabled = false;
		public float minSpeed = 1;
		public float maxSpeed = 5;

		public float Value
		{
			get { return UnityEngine.Random.Range(minSpeed, maxSpeed); }
		}
	}

	public Vector3 axis = Vector3.up;
	public float speed = 1;
	public bool randomOffset = false;
	public RandomSpeed randomSpeed;
	public bool playOnAwake = true;
	
	public SpinType spinType;
	
	private float offset = 0;
	private Quaternion originalRotation;
	private bool playRunning = false;
	private bool playing = false;
	
	
	private void Awake()
	{
		originalRotation = transform.localRotation;
		
		offset = 0;
	
		if(randomSpeed.enabled)
			speed = randomSpeed.Value;
		
		if(randomOffset)
		{
			switch(spinType)
			{
			case SpinType.Absolute:
				// Adds up to 1000 seconds to the clock, so objects with the same speed spin out of
				// phase.
				offset = UnityEngine.Random.value*1000;
				break;
			case SpinType.Accumulative:
				transform.rotation = Quaternion.AngleAxis(UnityEngine.Random.value*1000*speed, axis);
				break;
			}
		}

		if(playOnAwake)
			playing = true;
	}

	private void OnEnable()
	{
		if(playing)
			Play();
	}

	private void OnDisable()
	{
		StopAllCoroutines();
	}

	public Coroutine Play()
	{
		// A spin still running, or stopped this frame, ends here so only one coroutine rotates.
		StopAllCoroutines();
		playing = true;
	
		switch(spinType)
		{
		case SpinType.Absolute:
			return StartCoroutine(UpdateAbsolute());
		case SpinType.Accumulative:
			return StartCoroutine(UpdateAccumulative());
		}
		
		return null;
	}
	
	public void Stop()
	{
		// Restores the local rotation stored at Awake, and clearing playRunning ends the loop on its
		// next frame.
		transform.localRotation = originalRotation;
		playRunning = false;
		playing = false;
	}

	private IEnumerator UpdateAccumulative()
	{
		playRunning = true;

		while(playRunning)
		{
			// Turns about axis in local space by speed degrees per second.
			transform.Rotate(axis, Time.deltaTime * speed);
			yield return null;
		}

		playRunning = false;
	}
		
	private IEnumerator UpdateAbsolute()
	{
		playRunning = true;
		
		while(playRunning)
		{
			// The angle is (time + offset) × speed degrees, set in world space. With speed 90 at
			// time 2 and no offset, that is 180 degrees.
			transform.rotation = Quaternion.AngleAxis((Time.time+offset)*speed, axis);
			yield return null;
		}
		
		playRunning = false;
	}
	
	private void OnDrawGizmos()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawRay(this.transform.position, this.transform.TransformDirection(axis));
	}
}
