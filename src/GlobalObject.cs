using UnityEngine;

public class GlobalObject<T>: MonoBehaviour where T : MonoBehaviour {

	private static T _instance;
	public static T Instance {
		get {
			Initialize();
			return _instance;
		}
	}
	
	public static void Initialize() {
		
		// Skipped outside play mode, so editor code always sees null here.
		if (_instance == null && Application.isPlaying) {
			
			// To reuse an instance of singleton that already exists in a scene.
			_instance = (T)FindObjectOfType(typeof(T));
			
			
			// To automatically load a prefab with the name of a singleton class
			if (_instance == null && !string.IsNullOrEmpty(ResourceName)) {
				GameObject resource = Resources.Load(ResourceName) as GameObject;
				if (resource != null) {
					GameObject go = Instantiate(resource) as GameObject;
					_instance = go.GetComponent<T>();
				} else {
					Debug.LogWarning(string.Format("Resource '{0}' cannot be found in a resource folder", ResourceName, typeof(T).Name));
				}
			}
		}
		
	}
	
	public static string ResourceName {
		get {
			// Resources.Load needs a prefab named exactly as the class.
			return typeof(T).Name;
		}
	}
	
	public static bool AutoCreate {
		get {
			return true;
		}
	}
	
	public static bool AutoDestroy {
		get {
			return true;
		}
	}
	
	private void ValidateInstance() {
		if (_instance == null) {
			// The cast goes through object because the compiler cannot convert GlobalObject<T>
			// directly to T.
			_instance = (T)(object)this;
		} else if (_instance != this) {
			Debug.LogError(string.Format("Multiple instances of class {0} exists in the scene. Make sure there is only one.", typeof(T).Name));
			if (AutoDestroy) {
				Destroy(this);
			}
		}
	}
	
	protected virtual void Awake() {
		// Only the object that is or becomes the instance is kept across loads; a duplicate's
		// GameObject goes with its scene, and Destroy(this) removes only the component.
		if (_instance == null || _instance == this) {
			DontDestroyOnLoad(this.gameObject);
		}
		ValidateInstance();
	}
	
	protected virtual void OnLevelWasLoaded(int level) {
		// Revalidates after each level load, so a copy placed in the new scene is reported and
		// removed.
		ValidateInstance();
	}
}
