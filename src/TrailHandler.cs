/*
 * Resets a TrailRenderer when its object is spawned and, when autorecycle is on, returns the
 * object to ObjectFactory once it stops moving.
 */
using UnityEngine;
using System.Collections;

public class TrailHandler : MonoBehaviour, ISpawnable {
    public bool autoinitialize = true;
    public TrailRenderer trail;
    public float baseTrailTime;
    public bool autorecycle;

    Vector3 _lastPosition;

    /// <summary>
    /// The trail's own autodestruct setting is moved into autorecycle and then switched off, so the
    /// object is recycled rather than destroyed; without a trail, or with autoinitialize off, the
    /// component disables itself.
    /// </summary>
    void Awake () {
        if (trail == null) {
            trail = GetComponent<TrailRenderer> ();
        }
        
        if (trail != null && autoinitialize) {
            if (baseTrailTime <= 0) {
                baseTrailTime = trail.time;
            }
            autorecycle = trail.autodestruct;
            trail.autodestruct = false;
        }
        else {
            enabled = false;
        }
	}

	public void OnSpawn () {
		_lastPosition = transform.position;
		// A zero trail time drops the trail's existing points, so the trail does not streak from
		// where the object was before; the full time is restored one frame later.
		trail.time = 0;
		
		StartCoroutine(ActivateTrail());
	}

	public void OnRecycle () {
		
	}
	
	IEnumerator ActivateTrail(){
		yield return null;
		
		trail.time = baseTrailTime;
	}
	
	void Update () {
		if(autorecycle){
			// Any frame without movement recycles the object, so a spawned trail must move every
			// frame to stay alive.
			if(transform.position == _lastPosition){
				ObjectFactory.Recycle(gameObject);
			}
		}
		
		_lastPosition = transform.position;
	}
}
