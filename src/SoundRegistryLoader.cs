/*
 * Keeps game-wide music volume, sound volume and mute as static state saved in PlayerPrefs, and
 * sets up the sound registry. Awake makes the first instance the static one. It then loads the
 * saved values, falling back to the inspector defaults, through the property setters, which save
 * them again and push volumes to RegistrySound. Awake finally hands soundRegistry to
 * SoundRegistry, and Update forwards each frame to RegistrySound.UpdateTimeScale.
 */
using UnityEngine;

/// <summary>
/// An example component which keeps track of various audio settings. Also, initializes Play Registry Sound and stores time elapsed between frames. 
///</summary>
public class SoundRegistryLoader : MonoBehaviour
{
    /// <summary>
    /// PlayerPrefs keys under which the three settings are stored.
    /// </summary>
    public static string musicVolumePref = "musicVolume";
    public static string soundVolumePref = "soundVolume";
    public static string soundMutePref = "soundMute";
		
	public static float _musicVolume = 1f;
	public static float _soundVolume = 1f;
	        
    private static SoundRegistryLoader instance;    
    private static bool _mute;
    	    
    public bool defaultMute;
    public float defaultMusicVolume = 1;
    public float defaultSoundVolume = 1;
    
    public SoundRegistry soundRegistry;

    public static SoundRegistryLoader Instance
    {
        get { return instance; }
    }

    public static float musicVolume
    {
        get { return _musicVolume; }
        set
        {
            _musicVolume = value;            
            RegistrySound.UpdateVolumes();
            PlayerPrefs.SetFloat(musicVolumePref, _musicVolume);
			PlayerPrefs.Save();
        }
    }

    public static float soundVolume
    {
        get { return _soundVolume; }
        set
        {
            _soundVolume = value;
            RegistrySound.UpdateVolumes();
            PlayerPrefs.SetFloat(soundVolumePref, _soundVolume);
			PlayerPrefs.Save();
        }
    }

	public static float muteVolume
    {
        // Applied to AudioListener.volume, so muting silences all audio output.
        get { return mute ? 0 : 1; }        
    }

	    
    public static bool mute
    {
        // Reads the stored string on every call, defaulting to the instance's defaultMute when
        // nothing is saved; only the exact string "true" counts as muted.
        get { return PlayerPrefs.GetString(soundMutePref,(instance == null ? false : instance.defaultMute) ? "true" : "false") == "true"; }
        
        set
        {
            _mute = value;
            PlayerPrefs.SetString(soundMutePref, _mute ? "true" : "false");
			PlayerPrefs.Save();
            AudioListener.volume = muteVolume;  
        }
    }    
    
  
    void Awake()
    {
        // Later instances do not replace the first, but they still reload the settings and set the
        // registry.
        if (instance == null)
        {
            instance = this;            
        }
                                      
        mute             = PlayerPrefs.GetString(soundMutePref, defaultMute ?  "true" : "false") == "true";
        musicVolume      = PlayerPrefs.GetFloat(musicVolumePref, defaultMusicVolume);
        soundVolume      = PlayerPrefs.GetFloat(soundVolumePref, defaultSoundVolume);     
    									      
		SoundRegistry.SetInstance(soundRegistry);
												
		RegistrySound.UpdateVolumes();
    }                        
        
    void Update()
    {
        RegistrySound.UpdateTimeScale();
    }
}
