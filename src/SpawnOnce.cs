/*
 * Creates one copy of a source object at this object's pose, either at once or after a randomized
 * delay, and then disposes of itself through bbGameObjectUtility.Destruct in the chosen mode. The
 * spawned flag blocks repeat calls while a delayed spawn is pending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("DorreFen Toolkit/GameObject/SpawnOnce")]
public class SpawnOnce : MonoBehaviour{
	public GameObject origional;

	public float delay;
	public float delayVarience;

	public bbDestructMode destructMode = bbDestructMode.DestroyGameObject;
	
	private bool spawned = false;

	public void Spawn() {
		if(spawned || origional == null) return;
		
		if(delay == 0 && delayVarience == 0){
			Instantiate(origional, transform.position, transform.rotation);
			bbGameObjectUtility.Destruct(this, destructMode);
		}else{
		
			// The wait is delay plus a uniform offset within ±delayVarience, so 2 with 0.5 waits
			// between 1.5 and 2.5 s. The pose is captured now, not when the wait ends.
			StartCoroutine(WaitAndSpawn(delay+UnityEngine.Random.Range(-delayVarience, delayVarience), transform.position, transform.rotation));
			spawned = true;
		}
	}

	private IEnumerator WaitAndSpawn(float argDelay, Vector3 argPosition, Quaternion argRotation) {
		yield return new WaitForSeconds(argDelay);
		Instantiate(origional, argPosition, argRotation);
		bbGameObjectUtility.Destruct(this, destructMode);
	}

	private void OnDrawGizmos(){
		Gizmos.color = Color.red;
		Gizmos.matrix = transform.localToWorldMatrix;
		Gizmos.DrawWireCube(Vector3.up*0.5f, Vector3.one);
		Gizmos.color = new Color(0.5f,0,0);
		Gizmos.DrawRay(Vector3.up*0.5f, Vector3.forward);
		Gizmos.DrawRay(Vector3.up*0.5f+Vector3.forward, (Vector3.back+Vector3.right*0.5f)*0.25f);
		Gizmos.DrawRay(Vector3.up*0.5f+Vector3.forward, (Vector3.back+Vector3.left*0.5f)*0.25f);
		Gizmos.DrawSphere(Vector3.zero, 0.125f);
	}
	
	private void OnDrawGizmosSelected(){
		Gizmos.color = new Color(1.0f,0.0f,0.0f,0.5f);
		Gizmos.matrix = transform.localToWorldMatrix;
		Gizmos.DrawCube(Vector3.up*0.5f, Vector3.one);
	}
	
}
