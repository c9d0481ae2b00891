using UnityEngine;

/// <summary>
/// Object factory instance class
/// <para>Was declared public in error, instantiate directly to nothing</para>
/// </summary>
[AddComponentMenu("DorreFen Toolkit/Object Factory/Internal (here be dragons)/Object Factory Instance")]
public class ObjectFactoryInstance : MonoBehaviour {
	/// <summary>The time this instance was created</summary>
	[System.NonSerialized]
	public float timeOfBirth;
	ObjectFactoryInstanceState _state=ObjectFactoryInstanceState.Unset;
	
	/// <summary>Cached prototype reference</summary>
	[System.NonSerialized]
	public ObjectFactory.ObjectFactoryPrototype prototype;
	
	/// <summary>Cahced Source controller</summary>
	[System.NonSerialized]
	public ObjectFactory source;
	/// <summary>The category id of this instance</summary>
	[System.NonSerialized]
	public int category;
	/// <summary>The spawn count of this instance</summary>
	[System.NonSerialized]
	public int count;
	
	/// <summary>The state of this instance</summary>
	public ObjectFactoryInstanceState state {
		get {return _state;}
		set {_state = value;}
	}
	
	/// <summary>Get the age of the instance in seconds</summary>
	public float Age {
		get {return Time.time - timeOfBirth;}
	}
	
	System.Action onSpawn;
	System.Action onRecycle;
	
	/// <summary>Register a method to execute after a spwan event</summary>
	public void RegisterSpawn(System.Action spawnCallback) {
		// Only an identical delegate is rejected; adding a different method twice is not checked.
		if (onSpawn!=spawnCallback)
			onSpawn +=spawnCallback;
	}
	/// <summary>Register a method to execute after a recycle event</summary>
	public void RegisterRecycle(System.Action recycleCallback) {
		if (onRecycle!=recycleCallback)
			onRecycle +=recycleCallback;
	}
	#region Unity Overrides
	/// <summary>Unity Awake event. We subscribe Spawn and Recycle behaviours to this instance</summary>
	protected void Awake() {
		// Includes inactive children, so ISpawnable behaviours on disabled parts still receive
		// callbacks.
		var behaviours = GetComponentsInChildren<MonoBehaviour>(true);
		onSpawn=null;
		onRecycle=null;
		ISpawnable spawnable;
		var spawnableCount =0;
		foreach(var behaviour in behaviours ) {
			spawnable = behaviour as ISpawnable;
			if (spawnable!=null) {
				spawnableCount++;
				RegisterSpawn(spawnable.OnSpawn);
				RegisterRecycle(spawnable.OnRecycle);
			}
		}
	}

	/// <summary>Have OnDestroy recycle the instance</summary>
	protected void OnDestroy() {
		// During shutdown the destroyed copy is left alone, since touching other objects then can
		// fail.
		if (!ObjectFactory.AppClosing)
			Recycle();
	}
	#endregion
	/// <summary>Sets the state to 'Fetched'</summary>
	public void Fetched() {
		state = ObjectFactoryInstanceState.Fetched;
	}
	/// <summary>Spawn (enable) this instance</summary>
	public void Activate() {
		gameObject.SetActive(true);
		state = ObjectFactoryInstanceState.Spawned;
		if (onSpawn!=null)
			onSpawn();
		// Birth time is set after the spawn callbacks run, and this is the order used to pick the
		// oldest or youngest copy when the count limit is reached.
		timeOfBirth = Time.time;
	}
	/// <summary>Recycle (dispawn) this instnace</summary>
	public void Recycle() {
		ObjectFactory.RemoveFromTimedRecycler(gameObject); // cull from recycler watch list incase it was timed
		// An instance never taken from the pool is only hidden; no callbacks run.
		if (state==ObjectFactoryInstanceState.Unset) {
			gameObject.SetActive(false); // just disable if it hasn't been spawned
			return;
		}
		state = ObjectFactoryInstanceState.Pooled; // clarify to state as pooled
		if (onRecycle!=null)
			onRecycle();
		if (prototype!=null) {
			// Back under its container at its local origin, ready for the next Prefetch to
			// reposition it.
			transform.parent = prototype.container;	// return to prototype container
			transform.localPosition = Vector3.zero;
		}
		gameObject.SetActive(false);
	}
}
