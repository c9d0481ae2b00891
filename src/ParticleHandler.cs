/*
 * Restarts the particle systems under this object on spawn and, when autoRecycle is on, hands the
 * object back to ObjectFactory once the main system finishes. OnEnable and Reset both fill
 * mainSystem with the first ParticleSystem found among the children.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("DorreFen Toolkit/Object Factory/Handlers/ParticleHandler")]
public class ParticleHandler : MonoBehaviour, ISpawnable {
	public bool disableLoops = false;
	public bool reseedOnSpawn = true;
	public int seed = 12345;
	
	[Label("Auto-Recycle", "Recycle automatically then the main particle system stops.")]
	public bool autoRecycle = true;
	
	public ParticleSystem mainSystem;
	
	ParticleSystem[] systems;
	
	void OnEnable () {
		if(mainSystem == null) {
			mainSystem = GetComponentInChildren<ParticleSystem>();
		}
	}
	
	void Reset () {
		mainSystem = GetComponentInChildren<ParticleSystem>();
	}
	
	public void OnSpawn () {
		// Passing true includes inactive children, so their seeds and loop flags are set too.
		systems = GetComponentsInChildren<ParticleSystem> (true);
		
		if (systems != null) {
			if (reseedOnSpawn) {
				foreach (ParticleSystem p in systems) {
					// The seed changes with the clock: at 2.0 seconds with seed 12345 the value is
					// 24690, so each spawn plays a different pattern.
					p.randomSeed =  (uint)(Time.realtimeSinceStartup * seed);
				}
			} else {
				foreach (ParticleSystem p in systems) {
					p.randomSeed = (uint)seed;
				}
			}
			
			if (disableLoops) {
				foreach (ParticleSystem p in systems) {
					p.loop = false;
				}
			}
		}
		
		if(mainSystem != null){
			mainSystem.Clear(true);
			mainSystem.enableEmission = true;
			mainSystem.time = 0;
			mainSystem.Play(true);
		}
		
		// StartCoroutine fails on an inactive object, hence the activeInHierarchy check; with no
		// main system there is nothing to wait for.
		if(autoRecycle && mainSystem != null && gameObject.activeInHierarchy){
			StartCoroutine(Recycle());
		}
	}
	
	public void OnRecycle () {
		
	}
	
	IEnumerator Recycle(){
		// Waits one full duration first, then polls every 0.1 seconds until no particle in the
		// main system or its children is alive, so lingering particles are not cut off by the
		// recycle.
		yield return new WaitForSeconds(mainSystem.duration);
		
		while(mainSystem.IsAlive(true)){
			yield return new WaitForSeconds(0.1f);
		}
		
		ObjectFactory.Recycle(gameObject);
	}
}
