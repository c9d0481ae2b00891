/*
 * Describes a named volume group whose level is stored in PlayerPrefs under playerPreference and
 * falls back to defaultValue when nothing is stored. It also tracks the live instances on the
 * channel so that a volume change reaches them at once.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class SoundFactoryChannel {
	public string name;
	public string playerPreference;
	
	[Range(0,1)]
    public float defaultValue = 1f;
	
	/// <summary>
	/// Not serialized, so it starts null at runtime and is filled through Add or rebuilt by the
	/// volume setter.
	/// </summary>
	[System.NonSerialized]
	public List<SoundFactoryInstance> instances;

	public SoundFactoryChannel (string name, string playerPreference, float defaultValue) {
		this.name = name;
		this.playerPreference = playerPreference;

		this.defaultValue = defaultValue;
	}

	public float volume {
		get {
			return PlayerPrefs.GetFloat(playerPreference, defaultValue);
		}
		
		// When no instances are tracked, the list is rebuilt from the active sounds whose channel
		// name matches, so a channel restored by name still updates its playing sounds.
		set {
			PlayerPrefs.SetFloat(playerPreference, value);
			
			if (instances == null || instances.Count == 0) {
				instances = SoundFactoryInstance.ActiveSounds.FindAll(delegate(SoundFactoryInstance s) { return s.Channel.name == name; });
			}
			
			if (instances != null) {
			    foreach (var instance in instances) {
			     	instance.UpdateVolume();   
			 	}
			}
		}
	}
	
	public void Add(SoundFactoryInstance instance) {
		if (instances == null) {
			instances = new List<SoundFactoryInstance>();
		}	
		
		// Destroyed instances are pruned before the duplicate check, so the list stays free of
		// stale and repeated entries.
		instances.RemoveAll(i => i == null);
		
		if (!instances.Contains(instance)) {
			instances.Add(instance);
		}
	}
	
	public void Remove (SoundFactoryInstance instance) {
		if (instances != null) {
			instances.RemoveAll(s => s == instance);
		}
	}
}
