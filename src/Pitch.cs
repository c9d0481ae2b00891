/*
 * Models a playing area as a grid of lanes across its width, bounce axes along its length and
 * contact planes up its height, and turns grid indices into world positions for ball bounces and
 * bat contact. Static timing properties split the reaction window left before contact using tuning
 * values read through GameControlPanel. The first enabled instance registers itself as the shared
 * Instance. In the editor, contactDepths is padded to one entry per lane per contact plane, and
 * the whole layout is drawn as gizmos.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Pitch : MonoBehaviour {



	public static Pitch Instance { get; private set; }

	public static float idealInputTime {
		get {
			return maxReactionTime * GameControlPanel.GetFloat( "idealInputTime" );
		}
	}

	public static float idealShotgunInputTime {
		get {
			return maxReactionTime * GameControlPanel.GetFloat( "idealShotgunTime" );
		}
	}

	/// <summary>
	/// Complement of idealInputTime within the same window: with a 0.3 s window and an
	/// idealInputTime of 0.4, the ideal time is 0.12 s and the late time is 0.18 s.
	/// </summary>
	public static float lateInputTime {
		get {
			return maxReactionTime * (1f - GameControlPanel.GetFloat( "idealInputTime" ) );
		}
	}

	/// <summary>
	/// Uses the current bowl event's timeToTarget when one exists, else the panel's maxTravelTime,
	/// minus ZacController.contactTime in both cases.
	/// </summary>
	public static float maxReactionTime {
		get {
			if ( BowlEvent.current == null ) {
				return GameControlPanel.GetFloat( "maxTravelTime" ) - ZacController.contactTime;
			} else {
				return BowlEvent.current.timeToTarget - ZacController.contactTime;
			}
		}
	}

	public Single pitchLength 	= 20.12f;
	public Single pitchWidth	= 3f;
	public Single pitchHeight 	= 2f;

	[Range(0f,1f)]
	public Single normalizedContactDepth = 0.5f;

	public Single pitchOffset = 0f;

	public List<float> bounceAxes;
	public List<float> contactPlanes;
	public List<float> contactDepths;


	public Int32  laneCount = 3;

	public Gradient probabilityScale;
	public Single ContactDepth { get { return pitchLength * normalizedContactDepth; } }
	public Single LaneWidth	       { get {  return pitchWidth / laneCount; } }

	/// <summary>
	/// Lanes are centered on pitchOffset: with width 3 and 3 lanes, laneWidth is 1 and firstPos is
	/// -1, so lanes 0, 1 and 2 sit at -1, 0 and 1 plus pitchOffset; laneNumber is not range
	/// checked.
	/// </summary>
	public Single LaneCenter( int laneNumber ) {
		Single laneWidth 	= pitchWidth / laneCount;
		Single firstPos	 	= -laneWidth * (laneCount - 1) * 0.5f;

		return firstPos + laneWidth * laneNumber + pitchOffset;
	}

	public Single ContactCenter( int planeNumber ) {
		// Out-of-range planes return NaN instead of throwing; the stored value is interpolated
		// between 0 and pitchHeight.
		if ( planeNumber < 0 || planeNumber >= contactPlanes.Count ) return Single.NaN;

		return BBMath.Lerp( 0f, pitchHeight, contactPlanes[planeNumber] );
	}

	public Single AxisCenter( int axisNumber ) {
		if ( axisNumber < 0 || axisNumber >= bounceAxes.Count ) return Single.NaN;

		return BBMath.Lerp( 0f, pitchLength, bounceAxes[axisNumber] );
	}

	public Vector3 BounceLocation(int lane, int axis) {
		return new Vector3( LaneCenter ( lane ), 0.11f, AxisCenter( axis ) );
	}

	public Vector3 ContactLocation( int lane, int contact ) {
		// contactDepths is plane-major, with laneCount consecutive entries per contact plane, so
		// lane 1 of plane 2 with 3 lanes is index 7.
		Int32 index = lane + contact * laneCount;

		if ( contactDepths.Count <= index || index < 0) {
			Debug.LogWarning("######### [" + lane  + ":" + contact + "] (" + index + ") is out of range, fix it.");
			index = Mathf.Clamp( index, 0, contactDepths.Count - 1 );
		}

		return new Vector3( LaneCenter( lane ), ContactCenter( contact ) , ContactDepth + contactDepths[index] );
	}

	void Awake() {
		// Spawns the wickets as a child at the far end of the pitch, turned 90 degrees about Y and
		// lowered slightly.
		ObjectFactory.Prefetch("Wickets").Parent( transform ).LocalRotation( Quaternion.Euler(0,90,0) ).LocalPosition( Vector3.forward * pitchLength + Vector3.down * 0.035f ).Spawn();
	}

	void OnEnable() {
		// A second enabled Pitch leaves Instance pointing at the first.
		if ( Instance == null ) Instance = this;
	}
	void OnDisable() {
		if ( Instance == this ) Instance = null;
	}

	void OnValidate() {

		// Pads with zeros so ContactLocation has an entry for every lane and plane; the list is
		// never shrunk.
		int depthCount = laneCount * contactPlanes.Count;
		if ( contactDepths.Count < depthCount ) {
			while( contactDepths.Count < depthCount ) {
				contactDepths.Add( 0f );
			}

		}
	}


	void OnDrawGizmos() {
		float laneWidth 	= pitchWidth / laneCount;

		Gizmos.color = new Color( 0.1f, 0.1f, 0.5f, 1f );

		for ( int i = 0; i < laneCount; ++i ) {
			for ( int j = 0; j < bounceAxes.Count; ++j ) {
				Gizmos.DrawWireCube( BounceLocation( i, j ), Vector3.one * 0.1f );
			}
		}

		Gizmos.color = new Color( 0.5f, 0.1f, 0.1f, 1f );

		for ( int i = 0; i < laneCount; ++i ) {
			for ( int j = 0; j < contactPlanes.Count; ++j ) {
				Gizmos.DrawWireCube( ContactLocation( i, j ), Vector3.one * 0.1f );
			}
		}




		Gizmos.color = new Color( 0.1f, 0.5f, 0.1f, 0.25f );

		for ( int i = 0; i < laneCount; ++i ) {
			Gizmos.DrawWireCube( new Vector3( LaneCenter( i ), 0, pitchLength / 2 ), new Vector3 (laneWidth * 0.75f, 0.1f, pitchLength) );

		}

		Gizmos.DrawCube( new Vector3 ( 0, 0, pitchLength / 2 ), new Vector3 (pitchWidth, 0, pitchLength) );
		Gizmos.DrawWireCube( new Vector3 ( 0, pitchHeight / 2, pitchLength / 2 ), new Vector3 (pitchWidth, pitchHeight, pitchLength) );

		Gizmos.color = new Color( 0.5f, 0, 0, 1 );
		// Marks idealInputTime as a distance along the pitch, at height 1.
		Gizmos.DrawSphere( new Vector3 ( 0, 1f, idealInputTime ), 0.22f );


	}
}
