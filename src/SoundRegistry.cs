using UnityEngine;
using System.Collections.Generic;
using System;

/* 
Sound Registry

The sound registry contains a name and any number of sound clips within it. When you request that a sound is played it will
pick one of the clips at random. It also controls the volumes and distributes these to all sounds that are of that "name". 

You can set up a sound registry variety of ways. The first is that you do it yourself. Create some sounds, name them something, 
insert them into the sound registry, and play them. Or you can sort your sounds into folders, and drop a Sound Regsitry Loader 
into those folders. This will walk through all folders and sub folders and load all sound clips into a sound registry.

The sound registry will operate as a single instance, where only one is ever loaded at a time. This will edit the static property
"instance". To make this work the scene must have a sound regsitry in it somewhere. Sounds can be played both static and on game objects. 

Sounds will need an enabled Audio Listener in the scene to play. The sound registry searches the scene for the first enabled
Audio Listener. Listeners have no protection against duplication. You should need only one Audio Listener in the scene at a time.
*/

//helper class to reduce some gumph on the inspector
[Serializable]
public class SoundRegistryEntry {
    public string entry;
    public SoundRegistryEntry() { }
    /// <summary>
    /// An entry is valid only when its name is neither null nor empty.
    /// </summary>
    public bool IsValid { get { return !string.IsNullOrEmpty(entry); } }
}

/// <summary>
/// This is the root class for the sound registry.
/// </summary>
public class SoundRegistry : ScriptableObject {
    private static AudioListener listener;
    //This is a handle to the instance of the sound registry
    private static SoundRegistry _instance;
    


    public enum ControlTypeFull {
        Constant,
        RandomBetweenConstants,
        Curve,
        RandomBetweenCurves
    }

    /// <summary>
    /// This is the sound registry sorting helper container class
    /// </summary>
    [Serializable]
    public class SoundRegister {
        public string name;
        public List<AudioClip> clips;

        public GameObject prefab;
        public AudioSource prefabSource;

        public ControlTypeFull volumeControlType;
        public float volumeMin;
        public float volumeMax;
        public AnimationCurve volumeCurveMin;
        public AnimationCurve volumeCurveMax;

        public ControlTypeFull pitchControlType;
        public float pitchMin;
        public float pitchMax;
        public AnimationCurve pitchCurveMin;
        public AnimationCurve pitchCurveMax;

        public int maxConcurrent;
        public RegistrySound.AudioType channel;
        /// <summary>
        /// Copied to respectTimeScale on every sound spawned from this register.
        /// </summary>
        public bool useTimeScale = true;
        [NonSerialized]
        public int cycleIncrement;
        public bool useCycle;


        [NonSerialized]
        public bool open;
        [NonSerialized]
        public List<RegistrySound> sources;

        public SoundRegister() {
            name = string.Empty;
            volumeMin = 1;
            volumeMax = 1;
            pitchMin = 1f;
            pitchMax = 1f;
        }

        /// <summary>
        /// cycleIncrement, useCycle, open and sources are not copied. A copy starts with cycling
        /// off, no tracked sources and its counter at 0.
        /// </summary>
        public SoundRegister(SoundRegister copyRegister) {
            name = copyRegister.name;
            // Null clips are dropped from the copy, so the copied register's clip count counts
            // only clips that can actually play. The copied register is given a fresh list, not
            // the source's list.
            clips = copyRegister.clips.FindAll(s => s != null);
            prefab = copyRegister.prefab;
            prefabSource = copyRegister.prefabSource;
            volumeControlType = copyRegister.volumeControlType;
            volumeMin = copyRegister.volumeMin;
            volumeMax = copyRegister.volumeMax;
            volumeCurveMin = copyRegister.volumeCurveMin;
            volumeCurveMax = copyRegister.volumeCurveMax;
            pitchControlType = copyRegister.pitchControlType;
            pitchMin = copyRegister.pitchMin;
            pitchMax = copyRegister.pitchMax;
            pitchCurveMin = copyRegister.pitchCurveMin;
            pitchCurveMax = copyRegister.pitchCurveMax;
            maxConcurrent = copyRegister.maxConcurrent;
            channel = copyRegister.channel;
            useTimeScale = copyRegister.useTimeScale;
        }

        /// <summary>
        /// The volume and pitch modes are cast by their numeric value into SoundFactoryControlType.
        /// ControlTypeFull and that enum must keep their members in the same order.
        /// </summary>
        public static explicit operator SoundFactoryPrototype(SoundRegister register) {
            var result = new SoundFactoryPrototype();
            result.name = register.name;
            // The clip list is shared with the prototype, not copied.
            result.clips = register.clips;
            if (register.prefabSource != null) {
                // A prototype holds a list of prefab sources, and it gets one here only when the
                // register has one.
                result.prefabSources = new List<AudioSource>() { register.prefabSource };
            }
            result.volumeControl = new SoundFactoryControl(register.volumeMin, register.volumeMax, (SoundFactoryControlType)register.volumeControlType);
            result.volumeControl.minCurve = register.volumeCurveMin;
            result.volumeControl.maxCurve = register.volumeCurveMax;
            result.pitchControl = new SoundFactoryControl(register.pitchMin, register.pitchMax, (SoundFactoryControlType)register.pitchControlType);
            result.pitchControl.minCurve = register.pitchCurveMin;
            result.pitchControl.maxCurve = register.pitchCurveMax;
            result.maxConcurrent = register.maxConcurrent;
            result.channel = register.channel.ToString();
            result.useCycle = register.useCycle;
            return result;
        }
    }

    /// <summary>
    /// This is the list of entries in the sound registry
    /// </summary>
    public List<SoundRegister> registers;

    public AudioSource defaultSourcePrefab;

    /// <summary>
    /// This is the virtual sound register which is used for all sounds not played from a register (one shots on a transform).
    /// </summary>
    protected SoundRegister globalRegister;


    /// <summary>
    /// This property returns the instance of the sound registry
    /// </summary>
    public static SoundRegistry Instance {
        get {
            // Reading Instance with no registry logs an error every time and returns null, so
            // callers must check the result.
            if (_instance == null) {
                Debug.LogError("There is no Sound Registry in the scene, is there a Sound Registry Loader?");
            }
            return _instance;
        }
    }

    /// <summary>
    /// This method sets the singleton instance of the sound registry
    /// </summary>
    /// <param name="instance">instance: </param>
    public static void SetInstance(SoundRegistry instance) {
        _instance = instance;
    }

    /// <summary>
    /// This property returns the global register
    /// </summary>
    public SoundRegister GlobalRegister {
        get {
            if (globalRegister == null) {
                // Created lazily on first use and shared by every raw-clip one-shot.
                globalRegister = new SoundRegister();
                globalRegister.name = "GlobalRegister";
            }
            return globalRegister;
        }
    }

    /// <summary>
    /// This property returns the listener. If no enabled listener is set then it
    /// will use the first enabled audio listener in the scene.
    /// </summary>
    public static AudioListener Listener {
        get {
            // A cached listener that has been destroyed or disabled triggers a new scene search.
            // The search runs only in that case, since FindObjectsOfType is slow.
            if (listener == null || !listener.enabled) {
                //have to search all the objects to find it
                var objects = (AudioListener[])GameObject.FindObjectsOfType(typeof(AudioListener));
                foreach (var obj in objects) {
                    //get the first one that is enabled
                    if (obj.enabled) {
                        listener = obj;
                        break;
                    }
                }
            }

            // If no enabled listener exists this can be null, or it can still be the disabled
            // cached one. The play calls check only for null.
            return listener;
        }
    }

    private void OnEnable() {
        // The first registry that gets enabled becomes the instance. Later ones do not replace it
        // unless SetInstance is called.
        if (_instance == null) {
            _instance = this;
        }
    }

    /*
     * This section holds the simple to use interface for sound registry. Currently it includes many obsoleted functions that I would recommend you do not use
     * It may be required to build on these tools to create the effects you desire
     * 
     */ 

    #region Live functions
    /// <summary>
    /// Produces a looping sound with a register name, parented to the Listener. 
    /// </summary>
    /// <param name="argString">The name of the sound used in the register.</param>
    /// <returns>A reference to the RegistrySound component on the sound object.</returns>
    public static RegistrySound PlayLoop(string argString) {
        //if the manager isn't initialized then don't bother
        if (!string.IsNullOrEmpty(argString) && Instance!=null && Listener!=null) {
            //go through all the clips in the sound registry and look for the one with the matching string
            return _instance.Loop(argString);
        }
        var invalidSoundObject = new GameObject("InvalidLoop " + argString, typeof(AudioSource), typeof(RegistrySound));
        return invalidSoundObject.GetComponent<RegistrySound>();
    }

    /// <summary>
    /// Produces a one shot sound with a register name, parented to the Listener. 
    /// </summary>
    /// <param name="argString">The name of the sound used in the register.</param>
    /// <returns>A reference to the RegistrySound component on the sound object.</returns>
    public static RegistrySound PlayOneShot(string argString) {
        if (!string.IsNullOrEmpty(argString) && Instance != null && Listener != null) {
            //go through all the clips in the sound registry and look for the one with the matching string
            return _instance.OneShot(argString);
        }

        var invalidSoundObject = new GameObject("InvalidOneShot " + argString, typeof(AudioSource), typeof(RegistrySound));
        return invalidSoundObject.GetComponent<RegistrySound>();
    }

    /// <summary>
    /// Fades all sources of a particular registry to zero and destroy them
    /// </summary>
    /// <param name="argString">Registry name</param>
    /// <param name="argTime">Time to fade</param>
    public static void Fade(string argString, float argTime) {
        if (Instance == null) {
            return;
        }
        SoundRegister register = _instance.FindRegister(argString);
        if (register == null || register.sources == null) {
            return;
        }
        //remove any destroyed objects before fading
        register.sources.RemoveAll((RegistrySound s) => { return s == null; });

        foreach (var source in register.sources) {
            source.Fade(argTime);
        }
    }
    //fade all registers
    /// <summary>
    /// Fades all sources of all registries to zero and destroy them
    /// </summary>
    /// <param name="argTime">Time to fade</param>
    public static void FadeAll(float argTime) {
        if (Instance == null) {
            return;
        }

        var registers = _instance.registers;
        foreach (var register in registers) {
            //null check
            if (register.sources == null) {
                continue;
            }
            foreach (var source in register.sources) {
                source.SendMessage("Fade", argTime);
            }
        }
    }

    /// <summary>
    /// This search the register for sounds of the name register then stops them dead
    /// </summary>
    /// <param name="argString">The register key (sound name)</param>
    public static void Stop(string argString) {
        if (Instance == null) {
            return;
        }
        SoundRegister register = _instance.FindRegister(argString);
        if (register == null || register.sources == null) {
            return;
        }
        //remove any destroyed objects before stopping
        register.sources.RemoveAll((RegistrySound s) => { return s == null; });
        foreach (var source in register.sources) {
            Destroy(source.gameObject);
        }
    }


    /// <summary>
    /// This method will stop all registers.
    /// </summary>
    public static void StopAll() {
        if (Instance == null) {
            return;
        }

        var registers = _instance.registers;
        foreach (var register in registers) {
            //null check
            if (register.sources == null) {
                continue;
            }
            foreach (var source in register.sources) {
                Destroy(source.gameObject);
            }
        }
    }
    #endregion Live functions

    #region Static functions
    /// <summary>
    /// This method will cause all the volume settings to be recalculated for all currently playing sounds
    /// </summary>
    public static void PushNewVolumesToSources() {
        foreach (var r in Instance.registers) {
            if (r.sources != null) {
                r.sources.RemoveAll((RegistrySound s) => { return s == null; });
                // Each live source's volume is reset to the register's volumeMin before
                // RegistrySound recomputes the final volumes.
                r.sources.ForEach(s => s.volume = r.volumeMin);
            }
        }
        RegistrySound.UpdateVolumes();
    }

    #endregion Static functions

    #region Obsolete functions
    /// <summary>
    /// Tries to find the first register of a name
    /// The registers are stored in a linear list. There are few. 
    /// </summary>
    /// <param name="argString"></param>
    private SoundRegister FindRegister(string argString) {
        // An empty name skips the search and the log entirely and just returns null. A null name
        // still runs the search.
        if (argString != string.Empty) {
            foreach (var s in registers) {
                // The match is exact and case-sensitive, and the first of any duplicate names
                // wins.
                if (s.name == argString) {
                    return s;
                }
            }
            Debug.Log(string.Format("Sound not found: '{0}'", argString));
        }
        return null;
    }

    private AudioClip GetClip(string argString) {
        var register = FindRegister(argString);
        // A register that exists but has no clips gives null here, and SoundAtPoint then logs that
        // the sound was not found.
        if (register == null || register.clips.Count == 0)
            return null;

        // A single clip is returned directly, without random or cycle selection, so a single-clip
        // register never moves its cycle counter.
        if (register.clips.Count == 1)
            return register.clips[0];

        // The int overload of Random.Range excludes the maximum, so every index from 0 to Count -
        // 1 can be picked.
        return register.clips[UnityEngine.Random.Range(0, register.clips.Count)];
    }

    /// <summary>
    /// Gets the sound names in this SoundRegistry
    /// </summary>
    /// <returns>An array of the names</returns>
    public string[] GetClipNames() {
        string[] names = new string[registers.Count];

        for (int i = 0; i < registers.Count; i++) {
            names[i] = registers[i].name;

        }
        return names;
    }

    private AudioClip GetClip(string argString, out SoundRegister argRegister) {
        var register = FindRegister(argString);
        argRegister = register;
        if (register == null || register.clips.Count == 0)
            return null;

        if (register.clips.Count == 1)
            return register.clips[0];

        if (register.useCycle) {
            //if the number of spawned objects is over the clips of the list then go back to zero
            //we don't have to worry about all clips being destroyed at once. Because the cycle pointer will always stay within 1 of the max spawn 
            //count. 
            register.cycleIncrement = (register.cycleIncrement + 1) % register.clips.Count;
            return register.clips[register.cycleIncrement];
        }

        return register.clips[UnityEngine.Random.Range(0, register.clips.Count)];
    }

    private List<AudioClip> GetClips(string argString) {
        var register = FindRegister(argString);
        if (register == null) {
            return null;
        }
        return register.clips;
    }

    private RegistrySound Loop(string name) {
        //find the description of the sound of this name
        RegistrySound sound = SoundAtPoint(name, Vector3.zero, -1, 1, 1);
        if (sound) {
            sound.name = "Loop audio - " + name;
            //so the sound stays with the listener
            //this could fall over at any time
            sound.OnListener();
            return sound;
        } else {
            // A missing sound still gives back a RegistrySound, and its object is removed one
            // second later.
            var newGameObject = new GameObject("Invalid sound - " + name);
            sound = newGameObject.AddComponent<RegistrySound>();
            Debug.Log(string.Format("{0} was not found in {1}", name, this.name));
            Destroy(newGameObject, 1);
        }
        return sound;
    }

    private RegistrySound OneShot(string name) {
        // A loop count of 1 means the sound plays once.
        RegistrySound sound = SoundAtPoint(name, Vector3.zero, 1, 1, 1);
        if (sound) {
            sound.name = "One Shot audio - " + name;
            //so the sound stays with the listener
            //this could fall over at any time
            sound.OnListener();
            return sound;
        } else {
            var newGameObject = new GameObject("Invalid sound - " + name);
            sound = newGameObject.AddComponent<RegistrySound>();
            Destroy(newGameObject, 1);
        }
        return sound;
    }

    #region OneShots

    private AudioSource LoopAtPoint(string argString, Vector3 argPoint, float argVolume, float argPitch) {
        RegistrySound source = SoundAtPoint(argString, argPoint, -1,argVolume,argPitch);
        if (source != null) {
            source.name = "Loop audio";
            
            return source.audio;
        }
        return null;
    }

    private AudioSource LoopAtPoint(string argString, Vector3 argPoint, float argVolume) {
        return LoopAtPoint(argString, argPoint, argVolume, 1);
    }

    private AudioSource LoopCountAtPoint(string argString, Vector3 argPoint, int argLoops, float argVolume, float argPitch) {
        RegistrySound source = SoundAtPoint(argString, argPoint,argLoops,argVolume,argPitch);
        if (source != null) {
            source.name = string.Format("Loop audio ({0})",argLoops);
            // The loop count is set again on the controller after spawning, over the value given
            // to SoundAtPoint.
            source.loops = argLoops;
            return source.audio;
        }
        return null;
    }

    private AudioSource LoopCountAtPoint(string argString, Vector3 argPoint, int argLoops, float argVolume) {
        return LoopCountAtPoint(argString, argPoint, argLoops, argVolume, 1);
    }

    private AudioSource LoopOnTransform(string argString, Transform argTransform, float argVolume, float argPitch) {
        RegistrySound source = SoundAtPoint(argString, argTransform.position,-1,argVolume,argPitch);
        if (source != null) {
            source.name = "Loop audio";
            // Parenting happens after spawning at the transform's position, so the sound then
            // follows the object.
            source.transform.parent = argTransform;
            return source.audio;
        }
        return null;
    }

    private AudioSource LoopOnTransform(string argString, Transform argTransform, float argVolume) {
        return LoopOnTransform(argString, argTransform, argVolume, 1.0f);
    }

    /// <summary>
    /// Plays a one shot effect. 
    /// </summary>
    /// <param name="argString"></param>
    /// <param name="argPoint"></param>
    /// <param name="argVolume"></param>
    /// <param name="argPitch"></param>
    /// <returns></returns>
    private AudioSource OneShotAtPoint(string argString, Vector3 argPoint, float argVolume, float argPitch) {
        RegistrySound source = SoundAtPoint(argString, argPoint,1,argVolume,argPitch);
        if (source!=null) {
            return source.audio;
        }
        return null;
    }

    private AudioSource OneShotAtPoint(string argString, Vector3 argPoint, float argVolume) {
        return OneShotAtPoint(argString, argPoint, argVolume, 1);
    }

    private AudioSource OneShotOnTransform(AudioClip argClip, Transform argTransform, float argVolume, float argPitch) {
        RegistrySound source = SoundAtPoint(argClip, argTransform.position, argVolume, argPitch);
        if (source != null) {
            source.transform.parent = argTransform;
            return source.audio;
        }
        return null;
    }
    private AudioSource OneShotOnTransform(string argString, Transform argTransform, float argVolume, float argPitch) {
        RegistrySound source = SoundAtPoint(argString, argTransform.position, 1, argVolume, argPitch);
        if (source != null) {
            source.transform.parent = argTransform;
            return source.audio;
        }
        return null;
    }

    private AudioSource OneShotOnTransform(AudioClip argClip, Transform argTransform, float argVolume) {
        return OneShotOnTransform(argClip, argTransform, argVolume, 1);
    }

    private AudioSource OneShotOnTransform(string argString, Transform argTransform, float argVolume) {
        return OneShotOnTransform(argString, argTransform, argVolume, 1);
    }

    //all of the sound points lead here, this is also the only totally configurable section
    private RegistrySound SoundAtPoint(AudioClip clip, Vector3 argPoint, float argVolume, float argPitch) {
        GameObject soundObject;
        AudioSource spawnSource;
        if (defaultSourcePrefab!=null) {
            spawnSource = (AudioSource)Instantiate(defaultSourcePrefab);
            soundObject = spawnSource.gameObject;
        }else {
            soundObject = new GameObject("One shot audio");
            spawnSource = soundObject.AddComponent<AudioSource>();
        }
        soundObject.transform.position = argPoint;

        spawnSource.clip = clip;
        spawnSource.volume = argVolume;
        spawnSource.pitch = argPitch;
        spawnSource.loop = false;
               
        //now we can add sound register and manage it
        RegistrySound soundController = soundObject.AddComponent<RegistrySound>();
        soundController.register = GlobalRegister;
        soundController.managed = true;
        //return null if pitch is zero because sound will never end
        if (spawnSource.pitch <= 0) {
            spawnSource.Stop();
            Destroy(soundObject);
            return null;
        }
        soundController.Initialize();
        spawnSource.Play();

        return soundController;
    }

    private RegistrySound SoundAtPoint(string argString, Vector3 argPoint, int loops, float argVolume, float argPitch) {

        SoundRegister register;
        AudioClip clip = GetClip(argString, out register);
        //return null if register is null
        if (register == null) {
            Debug.LogWarning("SoundRegistry: Current register is null");
            return null;
        }

        //report if the sound is not found
        if (clip == null) {
            // This is reached when the register exists but has no clips.
            Debug.Log(string.Format("'{0}' was not found in {1}", argString, name));
            //return null if clip is not found
            return null;
        }

        //return null if concurrency limit is being used
        if (register.maxConcurrent > 0 && register.sources != null && register.maxConcurrent <= register.sources.Count) {
            return null;
        }

        GameObject soundObject;
        AudioSource spawnSource;
        //must create one in the scene
        if (register.prefabSource!=null) {
            spawnSource =(AudioSource)Instantiate(register.prefabSource) ;
            soundObject = spawnSource.gameObject;
        } else if (defaultSourcePrefab != null) {
            spawnSource = (AudioSource)Instantiate(defaultSourcePrefab);
            soundObject = spawnSource.gameObject;
        } else {
            soundObject = new GameObject("One shot audio");
            spawnSource = soundObject.AddComponent<AudioSource>();
        }
        soundObject.transform.position = argPoint;

        spawnSource.clip = clip;

        //now we can add sound register and manage it
        RegistrySound soundController = soundObject.AddComponent<RegistrySound>();
        soundController.register = register;
        soundController.managed = true;

        //assign the remaining properties of the sound controller
        soundController.type = register.channel;
        soundController.respectTimeScale = register.useTimeScale;
        soundController.volumeControl = register.volumeControlType;
        if (register.volumeControlType == ControlTypeFull.Curve) {
            soundController.volumeCurveMin = register.volumeCurveMin;
        } else if (register.volumeControlType == ControlTypeFull.RandomBetweenCurves) {
            soundController.volumeCurveMin = register.volumeCurveMin;
            soundController.volumeCurveMax = register.volumeCurveMax;
        }
        //volume setup is always done, how is because the curve system takes the final control value. 
        if (register.volumeControlType == ControlTypeFull.Constant) {
            spawnSource.volume = argVolume * register.volumeMin;
        } else if (register.volumeControlType == ControlTypeFull.RandomBetweenConstants) {
            // Random.Range with float bounds includes both ends. So argVolume 1 with a range of
            // 0.6 to 1.0 gives a value anywhere from 0.6 to 1.0 on each spawn.
            spawnSource.volume = argVolume * UnityEngine.Random.Range(register.volumeMin, register.volumeMax);
        }

        soundController.pitchControl = register.pitchControlType;
        if (register.pitchControlType == ControlTypeFull.Curve) {
            soundController.pitchCurveMin = register.pitchCurveMin;
        } else if (register.pitchControlType == ControlTypeFull.RandomBetweenCurves) {
            soundController.pitchCurveMin = register.pitchCurveMin;
            soundController.pitchCurveMax = register.pitchCurveMax;
        }
        //pitch setup is done constantly, [curve] control is essentially read by the sound controller
        //so it's all defined.
        if (register.pitchControlType == ControlTypeFull.Constant) {
            // The caller's pitch is scaled by the register's pitch, so argPitch 1 with pitchMin
            // 1.2 gives 1.2. With both set to 1, the default from the parameterless constructor,
            // the pitch is unchanged.
            spawnSource.pitch = argPitch * register.pitchMin;
        } else if (register.pitchControlType == ControlTypeFull.RandomBetweenConstants) {
            spawnSource.pitch = argPitch * UnityEngine.Random.Range(register.pitchMin, register.pitchMax);
        }

        //loops must be assigned before Initialize is called, otherwise looping sounds end after the first playback
        soundController.loops = loops;
        spawnSource.loop = loops != 1;

        // Initialize runs after the clip, the volume and pitch modes and the curves are all
        // assigned. Any curve-driven volume or pitch is worked out by the controller from those
        // fields, not here.
        soundController.Initialize();
        
        // A source with zero pitch never advances, so a one-shot would never end and its object
        // would never be cleaned up. Such a sound is destroyed before Play and the caller gets
        // null.
        if (spawnSource.pitch == 0 && Time.timeScale > 0) {
            spawnSource.Stop();
            Destroy(soundObject);
            Debug.Log("SoundRegistry: Zero Pitch Sound, Destroying");
            if (Time.timeScale <= 0) {
                Debug.LogWarning("SoundRegistry: Time scale is zero (or less) sounds won't spawn");
            }
            return null;
        }
        spawnSource.Play();
        return soundController;
    }


    #endregion OneShots

    #endregion Obsolete functions

    #region Obsolete

    [Obsolete("Use PlayOneShot (AudioClip).WithVolume (float)")]
    public static AudioSource PlayOneShot(AudioClip argClip, float argVolume) {
        if (_instance != null && Listener != null) {
            return _instance.OneShotOnTransform(argClip, Listener.transform, argVolume);
        }
        return null;
    }
    [Obsolete("Use PlayOneShot (string).WithVolume (float)")]
    public static AudioSource PlayOneShot(string argString, float argVolume) {
        if (_instance != null && Listener != null) {
            return _instance.OneShotOnTransform(argString, Listener.transform, argVolume);
        }
        return null;
    }

    [Obsolete("Use PlayOneShot (string).WithVolume (float).AtPitch (float)")]
    public static AudioSource PlayOneShot(string argString, float argVolume, float argPitch) {
        if (_instance != null && Listener != null) {
            return _instance.OneShotOnTransform(argString, Listener.transform, argVolume, argPitch);
        }
        return null;
    }

    [Obsolete("Use PlayOneShot (AudioClip).WithVolume (float).AtPitch (float)")]
    public static AudioSource PlayOneShot(AudioClip argClip, float argVolume, float argPitch) {
        if (_instance != null && Listener != null) {
            return _instance.OneShotOnTransform(argClip, Listener.transform, argVolume, argPitch);
        }
        return null;
    }

    [Obsolete("Use PlayOneShot (string).AtPoint (Vector3).WithVolume (float)")]
    public static AudioSource PlayOneShotAtPoint(string argString, Vector3 argPoint, float argVolume) {
        if (_instance != null) {
            return _instance.OneShotAtPoint(argString, argPoint, argVolume);
        }
        return null;
    }

    [Obsolete("Use PlayOneShot (string).AtPoint (Vector3).WithVolume (float).AtPitch (float)")]
    public static AudioSource PlayOneShotAtPoint(string argString, Vector3 argPoint, float argVolume, float argPitch) {
        if (_instance != null) {
            return _instance.OneShotAtPoint(argString, argPoint, argVolume, argPitch);
        }
        return null;
    }

    [Obsolete("Use PlayOneShot (string).OnTransform (Transform).WithVolume (float)")]
    public static AudioSource PlayOneShotOnTransform(string argString, Transform argTransform, float argVolume) {
        if (_instance != null) {
            return _instance.OneShotOnTransform(argString, argTransform, argVolume);
        }
        return null;
    }

    [Obsolete("Use PlayOneShot (AudioClip).OnTransform (Transform).WithVolume (float)")]
    public static AudioSource PlayOneShotOnTransform(AudioClip argClip, Transform argTransform, float argVolume) {
        if (_instance != null) {
            return _instance.OneShotOnTransform(argClip, argTransform, argVolume);
        }
        return null;
    }

    [Obsolete("Use PlayOneShot (string).OnTransform (Vector3).WithVolume (float).AtPitch (float)")]
    public static AudioSource PlayOneShotOnTransform(string argString, Transform argTransform, float argVolume, float argPitch) {
        if (_instance != null) {
            return _instance.OneShotOnTransform(argString, argTransform, argVolume, argPitch);
        }
        return null;
    }

    [Obsolete("Use PlayLoop (string).AtPoint (Vector3).WithVolume (float)")]
    public static AudioSource PlayLoopAtPoint(string argString, Vector3 argPoint, float argVolume) {
        if (_instance != null) {
            return _instance.LoopAtPoint(argString, argPoint, argVolume);
        }
        return null;
    }

    [Obsolete("Use PlayLoop (string).AtPoint (Vector3).WithVolume (float).AtPitch (float)")]
    public static AudioSource PlayLoopAtPoint(string argString, Vector3 argPoint, float argVolume, float argPitch) {
        if (_instance != null) {
            return _instance.LoopAtPoint(argString, argPoint, argVolume, argPitch);
        }
        return null;
    }

    [Obsolete("Use PlayLoop (string).AtPoint (Vector3).WithVolume (float).Loops (int)")]
    public static AudioSource PlayLoopCountAtPoint(string argString, Vector3 argPoint, int argLoop, float argVolume) {
        if (_instance != null) {
            return _instance.LoopCountAtPoint(argString, argPoint, argLoop, argVolume);
        }
        return null;
    }

    [Obsolete("Use PlayLoop (string).AtPoint (Vector3).WithVolume (float).Loops (int).AtPitch (float)")]
    public static AudioSource PlayLoopCountAtPoint(string argString, Vector3 argPoint, int argLoop, float argVolume, float argPitch) {
        if (_instance != null) {
            return _instance.LoopCountAtPoint(argString, argPoint, argLoop, argVolume, argPitch);
        }
        return null;
    }

    [Obsolete("Use PlayLoop (string).WithVolume (float)")]
    public static AudioSource PlayLoop(string argString, float argVolume) {
        if (_instance != null && Listener != null) {
            return _instance.LoopOnTransform(argString, Listener.transform, argVolume);
        }
        return null;
    }

    [Obsolete("Use PlayLoop (string).OnTransform (Transform).WithVolume (float)")]
    public static AudioSource PlayLoopOnTransform(string argString, Transform argTransform, float argVolume) {
        if (_instance != null) {
            return _instance.LoopOnTransform(argString, argTransform, argVolume);
        }
        return null;
    }

    [Obsolete("Use PlayLoop (string).OnTransform (Transform).WithVolume (float).AtPitch (float)")]
    public static AudioSource PlayLoopOnTransform(string argString, Transform argTransform, float argVolume, float argPitch) {
        if (_instance != null) {
            return _instance.LoopOnTransform(argString, argTransform, argVolume, argPitch);
        }
        return null;
    }

    /// <summary>
    /// Search the registers for the sound registered under a specific string.
    /// </summary>
    /// <param name="argString"></param>
    /// <returns></returns>
    public static AudioClip GetAudioClip(string argString) {
        if (_instance != null) {
            return _instance.GetClip(argString);
        }
        return null;
    }



    #endregion Obsolete
}
