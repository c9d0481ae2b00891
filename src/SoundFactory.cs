/*
 * Keeps a static registry of the enabled SoundFactory components and merges their prototypes and
 * volume channels into static tables that are looked up by name. Each factory builds its own
 * name-to-prototype dictionary in OnEnable. Enabling or disabling a factory sets dirty and clears
 * the channel list, so both tables are rebuilt on their next read. SpawnBase turns a prototype
 * name into a new GameObject with an AudioSource and a SoundFactoryInstance. It refuses to spawn
 * when the prototype is unknown, fired too soon, or its channel is full. PlayLoop and PlayOneShot
 * wrap the result in a SoundFactoryHandle placed at the listener.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("DorreFen Toolkit/Factories/Sound Factory")]
public class SoundFactory : MonoBehaviour {
	static AudioListener listener;
	/// <summary>
	/// The cached listener is searched for again only when it is null or disabled, and the first
	/// enabled one found wins; if none is enabled, the old cached value is returned unchanged.
	/// </summary>
	public static AudioListener Listener {
		get {
			if (listener == null || !listener.enabled) {
				var listeners = (AudioListener[])FindObjectsOfType(typeof(AudioListener));
				foreach (var l in listeners) {
					if (l.enabled) {
						listener = l;
                        break;
					}
				}
			}

			return listener;
		}
	}
	
	/// <summary>
	/// Muting is stored as 1 or 0 in PlayerPrefs, and setting it also drives the global
	/// AudioListener.volume to 0 or 1.
	/// </summary>
	public static bool Mute {
		get {
			return PlayerPrefs.GetInt("soundMuted", 0) == 1;
		}
		set {
			PlayerPrefs.SetInt("soundMuted", value ? 1 : 0);
			AudioListener.volume = value ? 0f : 1f;
		}
	}
	
	/// <summary>
	/// Shared by all factories; destroyed entries are pruned whenever the static tables are
	/// rebuilt.
	/// </summary>
	public static List<SoundFactory> soundFactories;
	
	public List<SoundFactoryPrototype> factoryPrototypes;
	
	public List<SoundFactoryChannel> channels;
	
	static bool dirty = false;
	
	public AudioSource defaultSourcePrefab;
	
	static SoundFactory dynamicFactory;
	
	public static SoundFactory DynamicFactory {
		get {
			if (dynamicFactory == null) {
				var dynamicFactoryObject = 
					new GameObject("SoundFactory (Dynamic)", typeof(SoundFactory));
			
				dynamicFactory = dynamicFactoryObject.GetComponent<SoundFactory>();
			}
		
			return dynamicFactory;
		}
	}
	
	Dictionary<string, SoundFactoryPrototype> prototypes;
	
	static Dictionary<string, SoundFactoryPrototype> _prototypes;
	public static Dictionary<string, SoundFactoryPrototype> Prototypes {
		get {
			// Factories are merged in registration order, so on a duplicate name the first
			// factory's prototype wins and each later one is only logged.
			if (_prototypes == null || dirty == true) {
				if (_prototypes != null) _prototypes.Clear();
				else _prototypes = new Dictionary<string, SoundFactoryPrototype>();
				
				if (soundFactories != null) {
					soundFactories.RemoveAll(o => o == null);
					for (int i = 0; i < soundFactories.Count; i++) {
						foreach(var prototype in soundFactories[i].prototypes){
							if(_prototypes.ContainsKey(prototype.Key)) {
								Debug.LogError(string.Format("Duplicate sound prototype found {0}", prototype.Key));
							}
							else {
								_prototypes.Add(prototype.Key, prototype.Value);
							}
						}
					}
				}
				
				dirty = false;
			}
			
			return _prototypes;
		}
	}
	
	static List<SoundFactoryChannel> _channels;
	public static List<SoundFactoryChannel> Channels {
		get {
			// Rebuilt while empty, and after a factory was enabled or disabled.
			if(_channels == null || _channels.Count == 0) {
				_channels = new List<SoundFactoryChannel>();
				if(soundFactories != null){
					soundFactories.RemoveAll(o => o == null);
					for(int i =0; i < soundFactories.Count; i++){
						foreach(var c in soundFactories[i].channels){
							_channels.Add(c);
						}
					}
				}
				
			}
			return _channels;
		}
	}
	
	public static void SetVolume(string name, float volume) {
		// Every channel with that name is changed, across all factories, and each change is
		// persisted through the channel's volume setter.
		List<SoundFactoryChannel> matchingChannels = Channels.FindAll(delegate(SoundFactoryChannel channel) { return channel.name == name; });
		
		if(matchingChannels != null && matchingChannels.Count > 0) {
			matchingChannels.ForEach(delegate(SoundFactoryChannel channel) { channel.volume = volume;});
		}
		else {
			Debug.LogWarning(string.Format("{0} does not exist [{0}:{1}]", name, volume));
		}
	}
	
	/// <summary>
	/// Returns the first matching channel's volume, or 0 for an unknown name, which cannot be told
	/// apart from a muted channel.
	/// </summary>
	public static float GetVolume (string name) {
		SoundFactoryChannel channel = Channels.Find (delegate(SoundFactoryChannel c) { return c.name == name;});
		if (channel != null)
			return channel.volume;
		
		return 0;
	}
	
	public static SoundFactoryPrototype GetPrototype (string name) {
		Dictionary<string, SoundFactoryPrototype> protos = Prototypes;
		// A name whose value is null is reported as missing, the same as an absent name.
		if (protos.ContainsKey(name) && protos[name] != null)
			return protos[name];
		
		Debug.LogError(string.Format("{0} does not exist in any SoundFactroy in this scene.", name));
		return null;
	}
	
	/// <summary>
	/// Editor reset gives a new factory two channels, each at full volume by default.
	/// </summary>
	void Reset () {
		channels = new List<SoundFactoryChannel>(2);
		channels.Add(new SoundFactoryChannel("SoundFX", "soundfx", 1));
		channels.Add(new SoundFactoryChannel("Music", "music", 1));
	}

	void OnEnable() {
		// Reassigning the stored value reapplies the saved mute state to AudioListener.volume when
		// the factory becomes active.
		Mute = Mute;
		
		if (soundFactories == null) {
			soundFactories = new List<SoundFactory>();
		}
		
		if (!soundFactories.Contains(this)) {
			soundFactories.Add(this);
		}
		
		prototypes = new Dictionary<string, SoundFactoryPrototype>();
		// Within one factory the first prototype with a name is kept; only kept prototypes get
		// their factory set, and SpawnBase needs that factory.
		foreach(var proto in factoryPrototypes) {
            if(prototypes.ContainsKey(proto.name)) {
				Debug.LogError(string.Format("Duplicate Factory Prototype found: {0}", proto.name));
			}
			else {
				proto.factory = this;
				prototypes.Add(proto.name, proto);
			}
		}
		// Flags the static Prototypes table for rebuilding on its next read, and the channel list.
		dirty = true;
		_channels = null;
	}
	
	/// <summary>
	/// Removes this factory from the registry and flags both static tables so its prototypes and
	/// channels disappear on the next read.
	/// </summary>
	void OnDisable () {
		if (soundFactories != null) {
			soundFactories.RemoveAll(s => s == this);
		}
		
		dirty = true;
		_channels = null;
		prototypes = null;
	}

	void Update () {
		// Runs once per enabled factory per frame.
		SoundFactoryInstance.UpdateTimeScale();
	}

    #region Static Launching Methods

    public static SoundFactoryHandle PlayLoop(string name) {
        var instance = SpawnBase(name, true);
        return new SoundFactoryHandle(instance).SetPositionToListener();
    }
    
    public static SoundFactoryHandle PlayOneShot(string name) {
        var instance = SpawnBase(name);
        return new SoundFactoryHandle(instance).SetPositionToListener();
    }
    
    public static SoundFactoryInstance SpawnBase(AudioClip clip) {
        return SpawnBase(clip, false).SetPositionToListener();
	}
	
	/// <summary>
	/// Clip-based spawning has no prototype, so it uses the dynamic factory's default source prefab
	/// (creating that factory on first use) and resets volume, pitch and loop itself.
	/// </summary>
	public static SoundFactoryInstance SpawnBase(AudioClip clip, bool loop) {
		GameObject go;
		AudioSource audio;
		
		if (DynamicFactory.defaultSourcePrefab != null) {
			audio = (AudioSource)Instantiate(DynamicFactory.defaultSourcePrefab);
			go = audio.gameObject;
			
			go.name = string.Format("{0} - {1}", DynamicFactory.defaultSourcePrefab.name, clip.name);
		}
		else {
			go = new GameObject(string.Format("SpawnedAudio - {0}", clip.name));
			audio = go.AddComponent<AudioSource>();
		}
		
		go.transform.position = Listener.transform.position;
		
		audio.clip = clip;
		audio.volume = 1f;			
		audio.pitch = 1f;			
		audio.loop = loop;			

		var instance = go.AddComponent<SoundFactoryInstance>();
        instance.Initialize();
		
		if (audio.pitch == 0 && Time.timeScale > 0f) {
			audio.Stop();
			Destroy(go);
			
			Debug.LogWarning("Sound Factory: Zero Pitch Sound, Destroying (infinite play time)");
			
			return null;
		}
		
		return instance;
	
    }
    
    public static SoundFactoryInstance SpawnBase(string name) {
        return SpawnBase(name, false);
    }
	
	/// <summary>
	/// Checks run in a fixed order (lookup, owning factory, spacing, concurrency), and any failure
	/// returns null before a GameObject is created.
	/// </summary>
	public static SoundFactoryInstance SpawnBase(string name, bool loop) {
		SoundFactoryPrototype proto = GetPrototype(name);
		if (proto == null) {
            Debug.LogError(string.Format("'{0}' was not found in this scene", name));
            
			return null;
		}
		
		SoundFactory factory = proto.factory;
		
		if (factory == null) {
            Debug.LogWarning("Sound Factory: There are no Sound Factories in this scene " + Application.loadedLevelName);
            
			return null;
		}
		
		// Example: with minTimeDifference 0.2, lastSpawnTime 10.0 and Time.time 10.1, the test is
		// 10.0 > 9.9, so the request is dropped.
		if (proto.minTimeDifference > 0 && proto.lastSpawnTime > (Time.time - proto.minTimeDifference)) {
			return null;
		}
		
		// The limit counts every live instance on the prototype's channel, not just this
		// prototype: with maxConcurrent 3 and three sounds on the channel, the request is refused.
		if (proto.maxConcurrent > 0 && proto.Channel.instances != null && proto.maxConcurrent <= proto.Channel.instances.Count) {
			return null;
		}
		
		GameObject go = null;
		AudioSource source = null;
		
		// The time is stamped only after both throttles pass, so refused requests do not push the
		// next allowed spawn later.
		proto.lastSpawnTime = Time.time;
		
		// The source comes from the prototype's own prefab first, then the factory's default
		// prefab, and otherwise a fresh AudioSource.
		if (proto.PrefabSource != null) {
			source = (AudioSource)Instantiate(proto.PrefabSource);
			go = source.gameObject;
			
			go.name = string.Format("{0} - {1}", proto.PrefabSource.name, name);
		}
		else if (factory.defaultSourcePrefab != null) {
			source = (AudioSource)Instantiate(factory.defaultSourcePrefab);
			go = source.gameObject;
			
			go.name = string.Format("{0} - {1}", factory.defaultSourcePrefab.name, name);
		}
		else {
			go = new GameObject(string.Format("SpawnedAudio - {0}", name));
			source = go.AddComponent<AudioSource>();
		}
		
		source.clip = proto.GetClip();
        source.priority = proto.priority;
		
		var instance = go.AddComponent<SoundFactoryInstance>();
		instance.Initialize();
		
		if (instance == null) {
			instance = go.AddComponent<SoundFactoryInstance>();
		}
		
		instance.prototype = proto;
		instance.managed = true;
		instance.Channel = proto.Channel;
		instance.useTimeScale = proto.useTimeScale;
		
		// Each control must be initialized before use: until then it has no update delegate and
		// UpdateValue only returns minValue.
		instance.VolumeControl = proto.volumeControl;
		instance.VolumeControl.Initialize();
		
		instance.PitchControl = proto.pitchControl;
		instance.PitchControl.Initialize();
		
		instance.SpreadControl = proto.spreadControl;
		instance.SpreadControl.Initialize();
		
		instance.PanControl = proto.panControl;
		instance.PanControl.Initialize();
		
		// A loop plays until stopped (loops 0); a one-shot plays once.
		instance.SetLoops(loop ? 0 : 1);
		
		if (source.pitch == 0 && Time.timeScale > 0f) {
			source.Stop();
			Destroy(go);
			
			Debug.Log("SoundRegistry: Zero Pitch Sound, Destroying");
			if (Time.timeScale <= 0f) {
				Debug.LogWarning("SoundRegistry: Time scale is zero (or less) sounds won't spawn");
			}
			return null;
		}
		
		return instance;
	}
    #endregion
}
