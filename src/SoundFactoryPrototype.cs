/*
 * Serializable settings for one kind of sound: its clip pool, the name of its channel, priority
 * and the controls for volume, pitch, pan and spread. GetClip picks clips at random or in cycle
 * order, optionally reshuffling after each full cycle. Add and Remove maintain the list of live
 * instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class SoundFactoryPrototype
{
	public string name;
	public List<AudioClip> clips = new List<AudioClip>();
	public bool useCycle = false;
	public bool useTimeScale = true;
	public bool randomizeList = false;
	
	/// <summary>
	/// Index of the next clip in cycle mode; it is not serialized, so it starts at 0 after loading.
	/// </summary>
	[NonSerialized]
	public int cycleIncrement = 0;
	
	public string channel;
	public SoundFactoryChannel _channel;
	
	public int maxConcurrent;
	public float minTimeDifference;

	public int priority = 128;
	public SoundFactoryControl volumeControl = new SoundFactoryControl(1.0f, 1.0f, SoundFactoryControlType.Constant);
	public SoundFactoryControl pitchControl = new SoundFactoryControl(1.0f, 1.0f, SoundFactoryControlType.Constant);
	public SoundFactoryControl panControl = new SoundFactoryControl(1.0f, 1.0f, SoundFactoryControlType.None);
	public SoundFactoryControl spreadControl = new SoundFactoryControl(1.0f, 1.0f, SoundFactoryControlType.None);
	public float lastSpawnTime {get;set;}
	
	public List<AudioSource> prefabSources;

	[NonSerialized]
	public SoundFactory factory;

	/// <summary>
	/// Looks up the channel by name in the factory and caches it, searching again when the cached
	/// name no longer matches. It returns null when no channel has that name, and factory must be
	/// set first.
	/// </summary>
	public SoundFactoryChannel Channel
	{
		get
		{
			if(_channel == null || _channel.name != channel)
				_channel = factory.channels.Find(delegate(SoundFactoryChannel c){ return c.name == channel; });
			
			return _channel;
		}
	}

	[NonSerialized]
	public List<SoundFactoryInstance> instances;

	public AudioSource PrefabSource
	{
		get
		{
			if(prefabSources == null)
				prefabSources = new List<AudioSource>();

			if(prefabSources.Count == 0)
				return null;
			return prefabSources[ UnityEngine.Random.Range(0, prefabSources.Count) ];
		}
	}

	public AudioClip GetClip()
	{
		if(clips == null || clips.Count == 0)
			return null;

		if(useCycle)
		{
			AudioClip clip = clips[cycleIncrement];
			// With 3 clips and randomizeList, returning index 2 reshuffles the list and wraps the
			// index to 0, so the next cycle follows the new order.
			if(randomizeList && cycleIncrement+1 >= clips.Count)
				clips = clips.OrderBy(c => UnityEngine.Random.value).ToList();
			cycleIncrement = (cycleIncrement+1)%clips.Count;
			return clip;
		}
		else
		{
			return clips[ UnityEngine.Random.Range(0, clips.Count) ];
		}
	}

	public void Add(SoundFactoryInstance instance)
	{
		if(instances == null)
			instances = new List<SoundFactoryInstance>();

		if(!instances.Contains(instance))
			instances.Add(instance);
	}

	public void Remove(SoundFactoryInstance instance)
	{
		if(instances != null)
			instances.RemoveAll(delegate (SoundFactoryInstance s) { return s == instance; } );
	}
	
	public void ResetCycle()
	{
		cycleIncrement = 0;
		
		if(randomizeList)
			clips = clips.OrderBy(c => UnityEngine.Random.value).ToList();
	}
}

public class SoundPrototypeAttribute : PropertyAttribute { }
