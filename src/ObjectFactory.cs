using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Object factory component
/// </summary>
[AddComponentMenu("DorreFen Toolkit/Factories/Object Factory")]
public class ObjectFactory : MonoBehaviour {
	/// <summary>
	/// MaxCount behaviour flags
	/// <para>How to react to a spawn request when MaxCount has been reached</para>
	/// </summary>
	public enum MaxCountBehaviour
	{
		/// <summary>
		/// IgnoreMaxCount  
		/// <para>(cold spawn if there are no available instances)</para>
		/// </summary>
		IgnoreMaxCount = 0,
		/// <summary>
		/// RecycleOldest  
		/// </summary>
		RecycleOldest = 1,
		/// <summary>
		/// RecycleYoungest 
		/// </summary>
		RecycleYoungest = 2,
		/// <summary>
		/// StopSpawning 
		/// </summary>
		StopSpawning = 3,
	}
	[Serializable]
	/// <summary>
	/// Object Factory prototype data structure
	/// </summary>
	public class ObjectFactoryPrototype  {
		/// <summary>
		/// Creates a new instance of the ObjectFactoryPrototype data structure
		/// </summary>
		/// <param name="newGameObject">Prototype game object reference</param>
		public ObjectFactoryPrototype(GameObject newGameObject) {
			gameObject = newGameObject;
		}
		/// <summary>
		/// Creates a new instance of the ObjectFactoryPrototype data structure
		/// </summary>
		/// <param name="newGameObject">Prototype game object reference</param>
		/// <param name="newCategory">Prototype category</param>
		public ObjectFactoryPrototype(GameObject newGameObject, int newCategory) {
			gameObject = newGameObject;
			category = newCategory;
		}
		/// <summary>The factory instnace</summary>
		public ObjectFactory objectFactory;
		/// <summary>The gameObject prototype</summary>
		public GameObject gameObject;
		/// <summary>The category of the prototype</summary>
		public int category;
		/// <summary>How many objects should be prespanwed at startup</summary>
		public int prespawn;
		/// <summary>Ptoperty to determine if this prespawned object is a stand alone prefab or an interactable object</summary>
		public ObjectFactoryPrespawnType prespawnType;
		/// <summary>Property to cache if this prototype is a prefab asset or not</summary>
		public bool isPrefab;
		/// <summary>Prototype container transform component reference</summary>
		[NonSerialized]public Transform container;
		/// <summary>Factory spawn message</summary>
		public string spawnMessage;
		/// <summary>Factory recycle message</summary>
		public string recycleMessage;
		/// <summary>Maximum number of instances of this prototype allowed in the scene</summary>
		public int maxCount;
		/// <summary>Defines Object Factory behaviour when 'maxCount' has been reached</summary>
		public MaxCountBehaviour maxCountBehaviour;
		/// <summary>Time since this prototype was spawned</summary>
		[NonSerialized]public float lastSpawn;
		/// <summary>prototypeName the name of the prototype</summary>
		public string name {
			get {
				if (gameObject!=null)
					return gameObject.name;
				else
					return string.Empty;
			}
		}
	}
	/// <summary>Object proxy class reference</summary>
	[Serializable]
	public class ObjectProxy {
		/// <summary>Proxy name</summary>
		public string name;
		/// <summary>Proxy variant prototypes</summary>
		public List<ObjectProxyItem> factoryPrototypes;
		private float[] weights; // cache
		/// <summary>Gets an object factory prototype from this proxy via probability</summary>
		/// <param name="variant">
		/// How to pick the prototype
		/// <para>Less than 0 - pick a random prototype via {class.weight} as probability</para>
		/// <para>0, or higher - return prototype by index % count </para>
		/// </param>
		/// <returns>The prototype name</returns>
		public string GetPrototype(int variant) {
			if(variant<0) {
				// The weight cache is rebuilt only when the entry count changes; editing a weight
				// at runtime without changing the count keeps the old values.
				if (weights==null || weights.Length!=factoryPrototypes.Count)
					weights = factoryPrototypes.ConvertAll<float>(p=>p.weight).ToArray();
				return factoryPrototypes[bbMath.WeightedRandomNumber(weights)].prototypeName;
			} else {
				// For variant 5 with 3 entries, entry 2 is picked.
				return factoryPrototypes[variant%factoryPrototypes.Count].prototypeName;
			}
		}
		/// <summary> container for a prototype name </summary>
		[Serializable]public class ObjectProxyItem {
			[ObjectFactoryPrototypeReference]
			public string prototypeName;
			[Range(0,1)]
			public float weight=1;
		}
	}
	/// <summary>All instances of ObjectFactory</summary>
	public static List<ObjectFactory> objectFactories;
	/// <summary>
	/// Merged name-to-prototype map across every registered factory, rebuilt lazily after Dirty()
	/// sets it to null; the first factory in list order wins a duplicate name.
	/// </summary>
	private static Dictionary<string, ObjectFactoryPrototype> _prototypes;
	private static Dictionary<string, List<ObjectFactoryInstance>> _pool;
	private static int timedRecycleLicense;
	private static Dictionary<GameObject, int> timedRecyclers;
	private static List<ObjectProxy> proxies;
	/// <summary>Get all the prototypes in all local ObjectFactories</summary>
	public static Dictionary<string, ObjectFactoryPrototype> Prototypes {
		get {
			if (_prototypes==null) {
				_prototypes = new Dictionary<string, ObjectFactoryPrototype>();
				objectFactories.RemoveAll(o=> o==null);
				for(var i =0;i<objectFactories.Count;i++) {
					// Each prototype is stamped with the factory that declared it, which ColdSpawn
					// copies into the instance's source.
					foreach(var pkvp in objectFactories[i].prototypes) {
						if (_prototypes.ContainsKey(pkvp.Key)) {
							Debug.LogWarning(string.Format("Duplicate prototype found {0}",pkvp.Key));
							continue;
						}
						pkvp.Value.objectFactory = objectFactories[i];
						_prototypes.Add(pkvp.Key, pkvp.Value);
					}
				}
			}
			return _prototypes;
		}
	}
	/// <summary>Get all the instance pools in all local ObjectFactories</summary>
	public static Dictionary<string, List<ObjectFactoryInstance>> Pool {
		get {
			if (_pool==null) {
				_pool = new Dictionary<string, List<ObjectFactoryInstance>>();
				objectFactories.RemoveAll(o=>o==null);
				for (int i = 0; i<objectFactories.Count;i++)
					foreach (var pkvp in objectFactories[i].pool) {
						if (_pool.ContainsKey(pkvp.Key)) {
							Debug.LogWarning(string.Format("Duplicate prototype found {0}",pkvp.Key));
							continue;
						}
						_pool.Add(pkvp.Key, pkvp.Value);
				}
			}
			return _pool;
		}
	}
	
	// Instance fields
	/// <summary>All object factory prototypes in this instance</summary>
	public List<ObjectFactoryPrototype> factoryPrototypes;
	/// <summary>All the categories in this instance</summary>
	public List<string> categories;
	/// <summary>All the proxies in this instance</summary>
	public List<ObjectProxy> objectProxies;
	/// <summary>Enable/Disable debug messages</summary>
	public bool debug = false;
	private Dictionary<string, ObjectFactoryPrototype> prototypes;
	private Dictionary<string, List<ObjectFactoryInstance>> pool;
	private List<ObjectFactoryInstance> initializedPrespawns;
	
	/// <summary>Dirty cache and flag us for object refreshing</summary>
	public static void Dirty() {
		_pool = null;
		_prototypes = null;
	}
	
	/// <summary>
	/// Get the ObjectFactory instance
	/// </summary>
	public static bool Validate() {
		// After quit no factory is created, so teardown callbacks cannot spawn new objects.
		if (appClosing)
			return false;
		if (objectFactories!=null && objectFactories.Count>0)
			return true;
		if (objectFactories==null) {
			objectFactories = new List<ObjectFactory>();
		}
		// Tries a factory asset from Resources first and falls back to an empty dynamic one;
		// either is added to the global list when it wakes or enables.
		var factory =(ObjectFactory) Resources.Load("ObjectFactory",typeof(ObjectFactory));
		if (factory!=null && !objectFactories.Contains(factory)) {
			Instantiate(factory);
		}
		if (factory==null) {
			var factoryObject = new GameObject("ObjectFactory (Dynamic)");
			factory = factoryObject.AddComponent<ObjectFactory>();
			if (factory!=null && !objectFactories.Contains(factory)) {
				objectFactories.Add((ObjectFactory) Instantiate(factory));
			}
		}
		if (objectFactories==null || objectFactories.Count==0)
			return false;
		
		return true;
	}
	
	/// <summary>Get the names of all the prototypes in a given category</summary>
	/// <param name="categoryName">The category you wish to get prototypes from</param>
	/// <returns>A List of prototype names</returns>
	public static List<string> GetCategoryObjects(string categoryName) {
		var foundPrototypes = new List<string>();
		var categoryIndex = -1;
		foreach (var factory in objectFactories) {
			// FindIndex gives -1 for an unknown category, which also matches prototypes whose
			// category is -1.
			categoryIndex = factory.categories.FindIndex(category=>category==categoryName);
			foreach(var pkvp in factory.prototypes) {
				if (pkvp.Value.category!=categoryIndex)
					continue;
				foundPrototypes.Add(pkvp.Key);
			}
		}
		return foundPrototypes;
	}
	
	/// <summary>Determines if a given gameObject is an instance of object</summary>
	/// <param name="testObject">The gameObject to check</param>
	/// <returns>True if the object is an instance, false if the object is NOT and instance of Object Factory</returns>
	public static bool IsInstance(GameObject testObject) {
		return testObject.GetComponentInChildren<ObjectFactoryInstance>()!=null;
	}
	
	/// <summary>Sorting function for IComparer use </summary>
	public static int SortByAge(ObjectFactoryInstance a, ObjectFactoryInstance b) {
		// Ascending age order: a smaller timeOfBirth (older) sorts first.
		var age = a.timeOfBirth-b.timeOfBirth;
		if (age>0)
			return 1;
		if (age<0)
			return -1;
		return 0;
	}
	
	private static bool appClosing = false;
	
	/// <summary>Returns true if application is closing</summary>
	public static bool AppClosing {
		get {return appClosing;}
	}
	
	/// <summary>Returns true if debug is true on the ObjectFactory</summary>
	public static bool IsDebug {
		// Only the first registered factory's debug flag counts.
		get {return objectFactories!=null&&objectFactories.Count>0 && objectFactories[0].debug;}
	}
	
	/// <summary>Obsolete Field</summary>
	[Obsolete("Object Factory options are obsolete, use ObjectFactory.Spawn (x).{Option}")]
	public static ObjectFactorySpawnOptions Options{
		get {return new ObjectFactorySpawnOptions();}
	}
	
	#region PrefabManager General Methods
	private static ObjectFactoryInstance ColdSpawn(string prototypeName) {
		var allPrototypes = Prototypes;
		var allPools = Pool;
		if (!allPrototypes.ContainsKey(prototypeName))
			return null;
		var factoryPrototype = allPrototypes[prototypeName];
		var instanceGameObject = (GameObject)Instantiate(factoryPrototype.gameObject);
		var instance = instanceGameObject.AddComponent<ObjectFactoryInstance>();
		instanceGameObject.SetActive(false);
		
		instance.prototype = factoryPrototype;
		instanceGameObject.transform.parent=factoryPrototype.container;
		instanceGameObject.transform.position = Vector3.zero;
		// Assumes the pool already has a list for this name; Awake and SpawnBase create it before
		// any call reaches here.
		allPools[prototypeName].Add(instance);
		// count is the 1-based position at creation: the third copy of a prototype gets 3.
		instance.count = allPools[prototypeName].Count;	
		instance.state = ObjectFactoryInstanceState.Pooled;
		instance.source = factoryPrototype.objectFactory;
		// Pool and Prototypes are rebuilt on next access, so allPrototypes and allPools above must
		// not be reused after this call.
		Dirty();
		return instance;
	}
	
	private static ObjectFactoryInstance SpawnBase(ObjectFactoryPrototype prototype) {
		Validate();
		if (prototype==null)
			return null;
		var dPool = Pool;
		ObjectFactoryInstance instance = null;
		if (!dPool.ContainsKey(prototype.name))
			dPool.Add(prototype.name, new List<ObjectFactoryInstance>());

		dPool[prototype.name].RemoveAll(s=> s==null);
		
		instance = dPool[prototype.name].Find(s=>s.state==ObjectFactoryInstanceState.Pooled);
		
		if (instance==null) {
			// Reaching maxCount counts every list entry, pooled or not, so a maxCount of 0 treats
			// the limit as always reached.
			var maxCountReached = prototype.maxCount<=dPool[prototype.name].Count;
			// IgnoreMaxCount always cold-spawns once no pooled instance is free, so the pool can
			// grow past maxCount without bound.
			if (!maxCountReached || prototype.maxCountBehaviour==MaxCountBehaviour.IgnoreMaxCount) {
				instance = ColdSpawn(prototype.name);
			} else if (maxCountReached) {
				if (prototype.maxCountBehaviour==MaxCountBehaviour.StopSpawning) {
					return null;
				}
				// Ascending timeOfBirth order makes index 0 the oldest and the last entry the
				// youngest; the pool list itself is reordered in place.
				dPool[prototype.name].Sort(SortByAge);
				if (prototype.maxCountBehaviour==MaxCountBehaviour.RecycleOldest) {
					// A recycled-by-limit instance is taken while still Spawned; it is only
					// deactivated and re-parented below, and its recycle callbacks do not run.
					instance = dPool[prototype.name][0];
				} else if (prototype.maxCountBehaviour==MaxCountBehaviour.RecycleYoungest) {
					instance = dPool[prototype.name].Last();
				}
			}
		}
		if (instance==null)
			return null;
		// Every path returns the instance inactive under its container; the caller sets the
		// Fetched state and Activate() turns it on.
		instance.gameObject.SetActive(false);
		instance.transform.parent=prototype.container;
		instance.category = prototype.category;
		return instance;
	}
	
	private static ObjectFactoryInstance SpawnBase(GameObject prototypeGameObject) {
		if (prototypeGameObject==null)
			return null;
		var allPrototypes = Prototypes;
		ObjectFactoryPrototype newPrototype = null;
		// quick search for existing objectfactory prototype
		if (allPrototypes!=null)
			foreach (var pkvp in allPrototypes) {
				if (pkvp.Value.gameObject==prototypeGameObject)
					return SpawnBase(pkvp.Value);
			}
		// none found, wholesale instance... create ObjectFactoryPrototype wholesale
		newPrototype = new ObjectFactoryPrototype(prototypeGameObject);
		// Validate() guarantees at least one factory, so objectFactories[0] is the target for
		// prototypes that no factory declared.
		if (Validate() && objectFactories[0].factoryPrototypes==null)
			objectFactories[0].factoryPrototypes = new List<ObjectFactoryPrototype>();
		// add it to our first object factory
		objectFactories[0].factoryPrototypes.Add(newPrototype);
		// Registered under the GameObject name, so a second, different object with the same name
		// throws on this Add.
		objectFactories[0].prototypes.Add(prototypeGameObject.name, newPrototype);
		objectFactories[0].pool.Add(prototypeGameObject.name, new List<ObjectFactoryInstance>());
		Dirty();
		// return our spawn request now that we have wholesale created an object factory instance
		return SpawnBase(newPrototype);
	}
	
	private static ObjectFactoryInstance SpawnBase(string prototypeName, int proxyVariant=-1) {
		if(proxies!=null) {
			// A proxy name is checked first and shadows a real prototype of the same name.
			var proxySpawn = proxies.Find(p=>p.name==prototypeName);
			if (proxySpawn!=null)
				return SpawnBase(proxySpawn.GetPrototype(proxyVariant),-1);
		}
		// The pool test alone can pass while Prototypes lacks the key, and the indexer below would
		// then throw.
		if (string.IsNullOrEmpty(prototypeName) || !Validate() || (!Pool.ContainsKey(prototypeName) && !Prototypes.ContainsKey(prototypeName)))
			return null;
		var prototype = Prototypes[prototypeName];
		return SpawnBase(prototype);
	}
	
	/// <summary>Prefetch an instance, used in conjuntion with a templated spawn call, then you can activate() to spawn</summary>
	/// <param name="prototypeName">The name of the prototype you wsh to prefetch</param>
	/// <param name="variant">
	/// How to pick the prototype if prototypeName is a proxy
	/// <para>Less than 0 is a random prototype based on probability</para>
	/// <para>0, or higher will result in factory.prototype[prototypeIndex % count]</para>
	/// </param>
	/// <returns>The spawn handle that you can use to spawn the prototype this instance is for</returns>
	public static ObjectFactorySpawnHandler Prefetch(string prototypeName, int variant=-1) {
		var instance = SpawnBase(prototypeName,variant);
		if (instance==null)
			return new ObjectFactorySpawnHandler(prototypeName,null); // generate fake handle don't spawn prefab instance as template not found (silent error)
		// The copy starts from the prototype's own transform, so the caller only overrides what
		// differs.
		instance.transform.position = instance.prototype.gameObject.transform.position;
		instance.transform.rotation = instance.prototype.gameObject.transform.rotation;
		instance.transform.localScale = instance.prototype.gameObject.transform.localScale;
		instance.Fetched();
		return new ObjectFactorySpawnHandler(prototypeName, instance);
	}
	
	/// <summary>Prefetch an instance, used in conjuntion with a templated spawn call, then you can activate() to spawn</summary>
	/// <param name="prototypeGameObject">The gameObject of the prototype you wish to prefetch</param>
	/// <returns>The spawn handle that you can use to spawn the prototype this instance is for</returns>
	public static ObjectFactorySpawnHandler Prefetch(GameObject prototypeGameObject) {
		if(prototypeGameObject==null)
			return new ObjectFactorySpawnHandler("<< Object Factory Spawn with Null GameObject >>",null); // generate fake handle don't spawn prefab instance as template not found (silent error)
		var instance = SpawnBase(prototypeGameObject);
		if (instance==null)
			return new ObjectFactorySpawnHandler(prototypeGameObject.name, null); // generate fake handle don't spawn prefab instance as template not found (silent error)
		instance.transform.position = instance.prototype.gameObject.transform.position;
		instance.transform.rotation = instance.prototype.gameObject.transform.rotation;
		instance.transform.localScale = instance.prototype.gameObject.transform.localScale;
		instance.Fetched();
		return new ObjectFactorySpawnHandler(prototypeGameObject.name, instance);
	}
	
	/// <summary>Prefetch an instance, used in conjuntion with a templated spawn call, then you can activate() to spawn</summary>
	/// <param name="prototypeComponent">The component of the prototype you wsh to prefetch</param>
	/// <returns>The spawn handle that you can use to spawn the prototype this instance is for</returns>
	/// <code>
	/// public Weapon weaponPrefab;
	/// void DoSomething() {
	/// 	  var s = ObjectFactory.Prefetch(weaponPrefab);
	/// 	  s.transform.position = transform.position;
	/// 	  s.transform.rotation = transform.rotation;
	/// 	  s.GetComponent<Weapon>().owner = playerWeapons;
	/// 	  s.GetComponent<Weapon>().actorController = owner;
	/// 	  s.Activate();
	/// }
	/// </code>
	public static ObjectFactorySpawnHandler Prefetch(Component prototypeComponent) {
		if (prototypeComponent==null)
			return new ObjectFactorySpawnHandler("<< Object Factory Spawn with Null Component >>", null); // generate fake handle don't spawn prefab instance as template not found (silent error)
		return Prefetch(prototypeComponent.gameObject);
	}
	
	/// <summary>Recycles all instances of a given prototype by prototypeName</summary>
	/// <param name="prototypeName">The name of the prototype to remove from the scene</param>
	/// <returns>The number of instances recycled (or more accurately the number of iterations searching for them)</returns>
	public static int RecycleAll(string prototypeName) {
		var dPool = Pool;
		if (dPool==null)
			return 0;
		var count = 0;
		if (dPool.ContainsKey(prototypeName)) {
			// Recycle only changes state and never removes list entries, so iterating the live
			// list here is allowed once the destroyed entries are culled.
			dPool[prototypeName].RemoveAll(s=> s==null);
			foreach (var instance in dPool[prototypeName]) {
				Recycle(instance.gameObject);
				count ++;
			}
			// Returns the list length rather than the loop counter; both match after the loop
			// completes.
			return dPool[prototypeName].Count;
		} else {
			Debug.LogWarning(string.Format("'{0}' doesn't exist", prototypeName));
			return 0;
		}
	}
	
	/// <summary>Recycles all instances of a given category</summary>
	/// <param name="categoryName">The name of the category you wish to recycle</param>
	/// <returns>The number of instances/iterations used to determine said instances</returns>
	public static int RecycleAllInCategory(string categoryName) {
		var instances = new List<ObjectFactoryInstance>();
		var foundCategory = false;
		for (int i = 0; i<objectFactories.Count;i++) {
			if (objectFactories[i].pool==null)
				continue;
			var categoryIndex = objectFactories[i].categories.FindIndex(s=>s==categoryName);
			if (categoryIndex<0)
				continue;
			foundCategory = true;
			foreach (var pkvp in objectFactories[i].pool) {
				// The list accumulates across factories and is not cleared, so a later factory
				// with the category recycles earlier factories' instances a second time; the
				// returned count includes them too.
				instances.AddRange(pkvp.Value.FindAll(s=> s.category==categoryIndex));
			}
			instances.RemoveAll(categoryInstance=> categoryInstance==null);
			foreach (var instance in instances) {
				Recycle(instance.gameObject);
			}
		}
		if (!foundCategory) {
			Debug.LogWarning(string.Format("Category '{0}' does not exist", categoryName));
			return 0;
		}
		Dirty();
		return instances.Count;
	}	
	
	/// <summary>Recycles all instances in all pools</summary>
	public static void RecycleAll() {
		var dPool = Pool;
		if (dPool==null)
			return;
		foreach(var pkvp in dPool) {
			pkvp.Value.RemoveAll(f=>f==null);
			foreach (var instance in pkvp.Value) {
				Recycle(instance.gameObject);
			}
		}
	}

	/// <summary>removes an object from timed recycling</summary>
	public static void RemoveFromTimedRecycler(GameObject recycleObject) {
		if (timedRecyclers!=null && timedRecyclers.ContainsKey(recycleObject))
			timedRecyclers.Remove(recycleObject);
	}

	/// <summary>Recycle a given instance from and to the pool</summary>
	/// <param name="recycleObject">The gameObject to recycle into the pool, or destroy if it is not an Object Factory Instance</param>
	/// <code>
	/// // example code for recycling an object
	/// public GameObject recycleObject;
	/// void Kill(GameObject killer){
	/// 	if (ObjectFactory.IsInstance(gameObject)) // recycle if it is an object factory spawned instance of a prototype
	///			ObjectFactory.Recycle(gameObject);
	/// 	else // destroy if it was a game object hand defined in the scene
	/// 		Destroy(this);
	/// } 
	/// </code>
	public static void Recycle(GameObject recycleObject) {
		if (recycleObject==null)
			return;
		// Includes inactive children, so a parent holding several pooled copies recycles each one,
		// but only those in the Spawned state.
		var instances = recycleObject.GetComponentsInChildren<ObjectFactoryInstance>(true);

		if (instances.Length>0) {
			for (var i = 0 ; i < instances.Length ; ++i) {
				if (instances[i].state!=ObjectFactoryInstanceState.Spawned) continue;
				instances[i].Recycle();
			}
		} else {
			// An object with no pool component is destroyed rather than pooled.
			Destroy(recycleObject);
		}
	}
	
	/// <summary>
	/// Performs timed recycling of objects in the scene using our owm coroutine function to avoid issue with recycling inactive obejcts
	/// </summary>
	/// <param name="recycleObject">The game object to time recycle</param>
	/// <param name="time">the time to hold the object before recycling it</param>
	/// <code>
	/// // example of timed recycling
	/// public GameObject recycleObject;
	/// void Start(){
	/// 	if (ObjectFactory.IsInstance(gameObject)) // recycle if it is an object factory spawned instance of a prototype
	///			ObjectFactory.Recycle(gameObject,2);
	/// }
	/// </code>
	public static void Recycle(GameObject recycleObject, float time) {
		Validate();
		if(time>0 && recycleObject!=null) {
			// The coroutine runs on the first factory, so disabling or destroying that factory
			// stops pending timed recycles.
			objectFactories[0].TimedRecycle(recycleObject,time);
		} else {
			Recycle(recycleObject);
		}
	}

	/// <summary>
	/// Cancel a timed recycle for a given obejct
	/// </summary>
	/// <param name="recycleObject">the game object to cancel timed recycling</param>
	/// <code>
	/// // example of how to cancel a timed recycle
	/// public GameObject recycleObject;
	/// void Start(){ // mememnto mori
	/// 	if (ObjectFactory.IsInstance(gameObject)) // recycle if it is an object factory spawned instance of a prototype
	///			ObjectFactory.Recycle(gameObject,2);
	/// }
	/// void Ouch(){ // Put the nail back
	///		if (ObjectFactory.IsInstance(gameObject)) // recycle if it is an object factory spawned instance of a prototype
	/// 		ObjectFactory.CancelRecycle(gameObject);
	/// }
	/// </code>
	public static void CancelRecycle(GameObject recycleObject) {
		if (timedRecyclers!=null && timedRecyclers.ContainsKey(recycleObject)) {
			timedRecyclers.Remove(recycleObject);	
		}
	}
	#endregion
	
	#region Unity Class Function Overrides
	/// <summary>
	/// On Application Quit Event
	/// </summary>
	protected void OnApplicationQuit() {
		appClosing = true;
	}
	
	/// <summary>
	/// Remove this factory from the list of active factories.
	/// </summary>
	protected void OnDisable() {
		if (objectFactories!=null)
			objectFactories.RemoveAll(o=> o==this);
		Dirty();
	}
	/// <summary>
	/// Add this factory to the list of active factories.
	/// </summary>
	protected void OnEnable() {
		if (objectFactories==null) {
			objectFactories = new List<ObjectFactory>();
		}
		if (!objectFactories.Contains(this)) {
			objectFactories.Add(this);
		}
		Dirty();
	}
	
	/// <summary>
	/// On destroy event, dirty the cached prototypes and pools
	/// </summary>
	protected void OnDestroy() {
		Dirty();
	}
	
	/// <summary>
	/// Unity awake event.
	/// </summary>
	protected void Awake() {
		if (objectFactories==null) {
			objectFactories = new List<ObjectFactory>();
		}
		if (!objectFactories.Contains(this)) {
			objectFactories.Add(this);
		}
		/* few things we do at awake.
		 * Hasten the search of our prototypes mapped by their gameObject name
		 * Create containers and prespawn our prototypes
		 */
		if (prototypes==null)
			prototypes=new Dictionary<string, ObjectFactoryPrototype>();
		
		if (factoryPrototypes==null)
			factoryPrototypes = new List<ObjectFactoryPrototype>();
		
		foreach(var ofp in factoryPrototypes) {
			// Entries with no GameObject or a repeated name are skipped, so only the first entry
			// per name gets a container and a pool.
			if (ofp.gameObject==null || prototypes.ContainsKey(ofp.gameObject.name))
				continue;
			prototypes.Add(ofp.gameObject.name,ofp);
			// set up the contiainers for our prototypes
			ofp.container = new GameObject("Container: "+ofp.gameObject.name).transform;
			ofp.container.parent = transform;
		}
		
		// prespawn our instances
		if (pool==null)
			pool = new Dictionary<string, List<ObjectFactoryInstance>>();
		
		foreach(var kvp in prototypes) {
			if (pool.ContainsKey(kvp.Key))
				continue;
			var op = kvp.Value;
			pool.Add(kvp.Key, new List<ObjectFactoryInstance>());
			Dirty();
			for (var i = 0; i<op.prespawn;i++) {
				// The pool list is created and the merged caches dropped just above, as ColdSpawn
				// appends to it through them.
				var instance = ColdSpawn(op.gameObject.name);
				// Non-None prespawns are switched on so their own Awake/Start run; Initialize ones
				// are queued to be recycled in Start.
				if (op.prespawnType!=ObjectFactoryPrespawnType.None) {
					instance.gameObject.SetActive(true);
					if (op.prespawnType == ObjectFactoryPrespawnType.Initialize){
						if (initializedPrespawns==null)
							initializedPrespawns = new List<ObjectFactoryInstance>();
						initializedPrespawns.Add(instance);
					}					
				}
			}

			// A scene-object prototype is hidden so it never shows up as a live copy; a prefab
			// asset keeps its active flag.
			op.gameObject.SetActive(op.isPrefab);
		}
		
		if (proxies==null)
			proxies = new List<ObjectProxy>();
		if (objectProxies==null)
			objectProxies = new List<ObjectProxy>();
		
		// cull the fallacies and add to global
		foreach(var p in objectProxies)
			p.factoryPrototypes.RemoveAll(pCheck=> !prototypes.ContainsKey(pCheck.prototypeName));
		proxies.AddRange(objectProxies);
		// Proxies left with no entries are dropped because GetPrototype would divide by zero or
		// pick from an empty list.
		proxies.RemoveAll(proxy=>proxy.factoryPrototypes.Count==0);
		Dirty();
	}
	
	
	/// <summary>
	/// Unity start event.
	/// </summary>
	protected IEnumerator Start() {
		if (initializedPrespawns!=null && initializedPrespawns.Count>0) {
			// wait one frame for any start events to fire (SINGLE FRAME ONLY!)
			yield return null; 
			for(var i =0;i<initializedPrespawns.Count;i++) {
				initializedPrespawns[i].Recycle();
			}
			initializedPrespawns = null;
		}
	}
	
	#endregion
	
	// Timed recycle coroutine for performing timed recycles
	private void TimedRecycle(GameObject recycleObject, float time) {
		StartCoroutine(TimedRecycleCoroutine(recycleObject,time));
	}
	
	// recycle coroutine
	private IEnumerator TimedRecycleCoroutine(GameObject recycleObject, float time) {
		if (timedRecyclers==null)
			timedRecyclers = new Dictionary<GameObject, int>();
		// Each timed request gets a fresh number; a newer request overwrites the older one, so
		// only the latest timer recycles.
		var recycleLicense = timedRecycleLicense++;

		if (timedRecyclers.ContainsKey(recycleObject))
			timedRecyclers[recycleObject] = recycleLicense;
		else
			timedRecyclers.Add(recycleObject,recycleLicense);

		yield return new WaitForSeconds(time);
		// A cancelled or superseded timer finds its number missing or replaced and does nothing.
		if (timedRecyclers.ContainsKey(recycleObject) && timedRecyclers[recycleObject]==recycleLicense)
			Recycle(recycleObject);
	}
}
