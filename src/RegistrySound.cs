/*
 * Wraps an AudioSource so its final volume and pitch are a base value times a curve modifier times
 * a global factor: the loader's music or effects volume for volume, and Time.timeScale for pitch
 * when respectTimeScale is on. Each enabled instance sits in a static list, so UpdateVolumes and
 * UpdateTimeScale can refresh them together, and the register setter keeps each sound in one
 * register's sources list. Initialize, run from Start unless managed is set, fills unset base
 * values, starts the curve coroutines and, for a positive loop count, the coroutine that counts
 * passes, fires the callbacks and destroys the object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof (AudioSource))]
public class RegistrySound : MonoBehaviour
{
	public enum AudioType
	{
		SoundFX,
		Music
	}
	
	/// <summary>
	/// When true, Start leaves Initialize to the caller; Loops also calls it.
	/// </summary>
	public 		bool							managed;
	
	public		AudioType						type;

	public 		bool							respectTimeScale = true;
	
	/// <summary>
	/// Curve follows volumeCurveMin over the clip's normalized time; RandomBetweenCurves blends min
	/// and max by randomValue; any other value, or a missing curve, leaves the modifier at 1.
	/// </summary>
	public		SoundRegistry.ControlTypeFull	volumeControl;
	public 		AnimationCurve					volumeCurveMin;
	public 		AnimationCurve					volumeCurveMax;
	
	/// <summary>
	/// Same choices as volumeControl, but they drive pitchMod.
	/// </summary>
	public		SoundRegistry.ControlTypeFull	pitchControl;
	public 		AnimationCurve					pitchCurveMin;
	public 		AnimationCurve					pitchCurveMax;

	/// <summary>
	/// Called once by the pass-counting coroutine, just before it destroys the GameObject.
	/// </summary>
	public 		System.Action<RegistrySound>	onSoundComplete;
	/// <summary>
	/// Called after each finished pass of a looping source, with the zero-based pass index.
	/// </summary>
	public		System.Action<RegistrySound,int>	onSoundLoopComplete;

	/// <summary>
	/// Number of passes the counter waits for; zero or less starts no counter, so the counter never
	/// destroys the object.
	/// </summary>
	public		int								loops			= 1;
	/// <summary>
	/// NegativeInfinity means not set, so Initialize copies the AudioSource's own value; pitch
	/// below works the same way.
	/// </summary>
	public		float							volume			= float.NegativeInfinity;
	/// <summary>
	/// Multiplier from the volume curves, rewritten each frame while a curve coroutine runs.
	/// </summary>
	float										volumeMod		= 1;

	public 		float							pitch			= float.NegativeInfinity;
	float										pitchMod		= 1;

	float										randomValue; //Between 0 and 1

	/// <summary>
	/// All enabled RegistrySounds, shared by every instance and created on the first OnEnable.
	/// </summary>
	static 	List< RegistrySound >				registeredSounds;
	SoundRegistry.SoundRegister					_register;
	/// <summary>
	/// Last Time.timeScale applied to pitches; it stays -1 until UpdateTimeScale first gets past
	/// its guard.
	/// </summary>
	static 	float 								timeScale = -1;

	float										delay;

	/// <summary>
	/// Each DestroyConstant start increments this. An older counter sees the mismatch and quits, so
	/// after a second Initialize only the newest counter runs.
	/// </summary>
	int											destroyLicense;
	
	/// <summary>
	/// Unlike writing the public field, setting Volume reapplies the result to the source at once.
	/// </summary>
	public float Volume{
		get{ return volume; }
		set{
			volume = value;

			UpdateVolume();
		}
	}

	public float Pitch{
		get{ return pitch; }
		set{
			pitch = value;

			UpdatePitch();
		}
	}

	public bool isPlaying
	{
		get{ return audio != null && audio.isPlaying; }
	}

	public float length
	{
		get{ return audio != null && audio.clip != null ? audio.clip.length : 0; }
	}
	
	/// <summary>
	/// With a 2 s clip, setting 5 gives 1 on a looping source through Mathf.Repeat and 2 on a
	/// one-shot through the clamp.
	/// </summary>
	public float time{
		get{ return audio != null ? audio.time : 0; }
		set
		{
			if( audio == null ){
				return;
			}
			
			if( audio.loop ){
				audio.time = Mathf.Repeat( value, length );
			} else {
				audio.time = Mathf.Clamp( value, 0, length );
			}
		}
	}
	
	/// <summary>
	/// Fraction of the clip played; the setter scales it back by length, so 0.5 on a 4 s clip seeks
	/// to 2 s.
	/// </summary>
	public float normalizedTime
	{
		get{ return audio != null ? audio.time / length : 0; }
		set{ time = value * length; }
	}

	/// <summary>
	/// Adds a RegistrySound to every AudioSource in the scene that lacks one and puts it in the
	/// global register; OnEnable then lists it for the bulk updates.
	/// </summary>
	public static void GatherUnregisteredSounds()
	{
		foreach( AudioSource audio in (AudioSource[])FindObjectsOfType( typeof( AudioSource ) ) )
		{
			if( audio.GetComponent<RegistrySound>() == null )
			{
				RegistrySound s = audio.gameObject.AddComponent<RegistrySound>();
				s.register = SoundRegistry.Instance.GlobalRegister;
			}
		}
	}

	/// <summary>
	/// Touches pitches only when Time.timeScale has changed since the last call, and then only on
	/// sounds that respect it.
	/// </summary>
	public static void UpdateTimeScale()
	{
		if( 
			timeScale == Time.timeScale ||
			registeredSounds == null 
		)
		{
			return;
		}

		if( timeScale < 0 )
		{
			timeScale = Time.timeScale;
		}
		
		foreach( RegistrySound s in registeredSounds )
		{
			if( s.respectTimeScale )
			{
				s.UpdatePitch();
			}
		}
		
		timeScale = Time.timeScale;
	}

	/// <summary>
	/// Reapplies volume on every enabled sound, picking up the current loader music and effects
	/// volumes.
	/// </summary>
	public static void UpdateVolumes()
	{
		if( registeredSounds != null )
		{
			foreach( RegistrySound s in registeredSounds )
			{
				s.UpdateVolume();
			}
		}
	}

	public SoundRegistry.SoundRegister register
	{
		get{ return _register; }
		// Assigning the same register does nothing; otherwise the sound leaves the old register's
		// sources before it joins the new one, so it is never in two.
		set
		{
			if( _register == value )
				return;
			
			RegisterRemove();
			_register = value;
			RegisterAdd();
		}
	}

	void Start ()
	{
		if( !managed )
			Initialize();
	}

	public void Initialize()
	{
		// Rolled once per Initialize, so RandomBetweenCurves blends by the same amount on every
		// frame of this play.
		randomValue = Random.value;

		if( pitch == float.NegativeInfinity )
		{
			pitch = audio.pitch;
		}
		
		if( volume == float.NegativeInfinity )
		{
			volume = audio.volume;
		}
		
		// Applies the base pitch right away; UpdatePitch at the end multiplies in pitchMod.
		if( respectTimeScale ){
			audio.pitch = pitch * Time.timeScale;
		}else{
			audio.pitch = pitch;
		}
		
		if( 
			volumeControl == SoundRegistry.ControlTypeFull.Curve && 
			volumeCurveMin != null
			)
		{
			StartCoroutine( ApplyVolumeCurve() );
				
		}else if( 
			volumeControl == SoundRegistry.ControlTypeFull.RandomBetweenCurves && 
			volumeCurveMin != null &&
			volumeCurveMax != null
			){
			StartCoroutine( ApplyVolumeCurves() );
		}else{
			volumeMod = 1;
		}

		if( 
			pitchControl == SoundRegistry.ControlTypeFull.Curve && 
			pitchCurveMin != null
			)
		{
			StartCoroutine( ApplyPitchCurve() );
				
		}else if( 
			pitchControl == SoundRegistry.ControlTypeFull.RandomBetweenCurves && 
			pitchCurveMin != null &&
			pitchCurveMax != null
			){
			StartCoroutine( ApplyPitchCurves() );
		}else{
			pitchMod = 1;
		}
		
		if( loops > 0 )
		{
			StartCoroutine( DestroyConstant() );
		}
		
		// Pushes the base values through the modifiers and global factors now, before any curve
		// coroutine's first frame.
		UpdateVolume();
		UpdatePitch();
	}

	void OnEnable()
	{
		if( registeredSounds == null )
		{
			registeredSounds = new List< RegistrySound >();
		}
		
		registeredSounds.Add( this );
	}

	void OnDisable()
	{
		if( registeredSounds == null )
		{
			return;
		}

		// RemoveAll drops every entry for this object, so an entry added twice cannot stay behind.
		registeredSounds.RemoveAll( delegate( RegistrySound s ) { return s == this; } );
	}
	
	void OnDestroy()
	{
		// Disabling only leaves the static list; destruction also removes the sound from its
		// register.
		RegisterRemove();
	}

	/// <summary>
	/// Lowers Volume from its current value toward 0 over argTime in real time, then destroys the
	/// GameObject if this component still exists.
	/// </summary>
	public Coroutine Fade( float argTime )
	{
		float initVolume = Volume;
		
		return BBJuice.Juice( this, delegate( float t ) {
			Volume = BBMath.Lerp( initVolume, 0, t);
		}, argTime, BBJuice.Options.CallbackEnd( delegate( object o ) {
			if( this != null )
				Destroy( gameObject );
		}).RealTime() );
	}
	
	void RegisterAdd()
	{
		if( register == null )
			return;
		
		if( register.sources == null )
		{
			register.sources = new List< RegistrySound >();
		}
		
		register.sources.Add( this );
	}
	
	void RegisterRemove()
	{
		if( register == null )
			return;
		
		if( register.sources != null )
		{
			register.sources.Remove( this );
		}
	}
	
	IEnumerator ApplyVolumeCurve()
	{
		// Length is read once; audio.time divided by it gives the playback fraction used to
		// evaluate the curve each frame.
		float length = audio.clip.length;
		
		while( true )
		{
			volumeMod = volumeCurveMin.Evaluate( audio.time / length );
			
			UpdateVolume();
			
			yield return null;
		}
	}
	
	IEnumerator ApplyVolumeCurves()
	{
		float length = audio.clip.length;
		
		while( true )
		{
			// If min gives 0.2 and max gives 0.6 at this time and randomValue is 0.25, the
			// modifier is 0.3.
			volumeMod = Mathf.Lerp( volumeCurveMin.Evaluate( audio.time / length ), volumeCurveMax.Evaluate( audio.time / length ), randomValue );
			
			UpdateVolume();
			
			yield return null;
		}
	}
	
	IEnumerator ApplyPitchCurve()
	{
		float length = audio.clip.length;
		
		while( true )
		{
			pitchMod = pitchCurveMin.Evaluate( audio.time / length );
			
			UpdatePitch();
			
			yield return null;
		}
	}
	
	IEnumerator ApplyPitchCurves()
	{
		float length = audio.clip.length;
		
		while( true )
		{
			pitchMod = Mathf.Lerp( pitchCurveMin.Evaluate( audio.time / length ), pitchCurveMax.Evaluate( audio.time / length ), randomValue );
			
			UpdatePitch();
			
			yield return null;
		}
	}

	void OnRecycle()
	{
		// A recycled object is destroyed instead of reused.
		Destroy( gameObject );
	}

	IEnumerator DelayAudio( float time )
	{
		// Pauses, then resumes with Play after the given seconds of scaled game time.
		audio.Pause();
		yield return new WaitForSeconds( time );
		audio.Play();
	}

	IEnumerator DestroyConstant()
	{
		int license = ++destroyLicense;

		AudioSource source = audio;

		// Without a source or a clip, the coroutine goes straight to the completion callback and
		// destruction.
		if( source != null && source.clip != null )
		{
			float length = source.clip.length;

			// Each pass waits for playback to leave time 0, then for time to reach the clip length
			// or move backwards.
			for( int l = 0; l < loops; l++ )
			{
				while( source.time == 0 )
				{
					yield return null;

					if( license != destroyLicense ){
						yield break;
					}
				}

				float time = source.time;
				while( length > source.time )
				{
					yield return null;
					
					if( license != destroyLicense ){
						yield break;
					}

					// Time going back, to a loop's remainder or to 0 when playback stopped, ends
					// this pass.
					if( source.time < time )
						break;
					time = source.time;
				}
				
				// A non-looping source ends after one pass, whatever loops says, and gets no loop
				// callback.
				if( !source.loop )
					break;
				
				if( onSoundLoopComplete != null )
				{
					onSoundLoopComplete( this, l );
				}
			}
		}
		
		if( onSoundComplete != null )
		{
			onSoundComplete( this );
		}
		
		// Runs after the callbacks, so they can still read this sound.
		Destroy( gameObject );
	}
	
	void UpdatePitch()
	{
		if( audio == null )
			return;
		
		if( respectTimeScale ){
			// Pitch 1.2, pitchMod 0.5 and timeScale 0.5 give 0.3; without respectTimeScale the
			// result is 0.6.
			audio.pitch = pitch * pitchMod * Time.timeScale;
		}else{
			audio.pitch = pitch * pitchMod;
		}
	}
	
	void UpdateVolume()
	{
		if( audio == null )
			return;
		
		// Music and SoundFX scale by different loader volumes; volume 0.8, musicVolume 0.5 and
		// modifier 1 give 0.4.
		if( type == AudioType.Music )
		{
			audio.volume = volume * SoundRegistryLoader.musicVolume * volumeMod;
		}else if( type == AudioType.SoundFX ){
			audio.volume = volume * SoundRegistryLoader.soundVolume * volumeMod;
		}
	}

	public RegistrySound OnListener()
	{
		// Parents the sound to the registry's listener at zero local offset, so it moves with the
		// listener.
		transform.parent = SoundRegistry.Listener.transform;
		transform.localPosition = Vector3.zero;
		return this;
	}

	public RegistrySound OnTransform( Transform parent )
	{
		transform.parent = parent;
		transform.localPosition = Vector3.zero;
		return this;
	}
	
	public RegistrySound AtPoint( Vector3 point )
	{
		// Unparents the sound so it stays at this world point.
		transform.parent = null;
		transform.position = point;
		return this;
	}

	public RegistrySound WithVolume( float volume )
	{
		Volume = volume;

		return this;
	}

	public RegistrySound WithVolume( float volumeMin, float volumeMax )
	{
		// Rolls one random volume now; later frames do not roll it again.
		Volume = Random.Range( volumeMin, volumeMax );
		
		return this;
	}

	public RegistrySound AtPitch( float pitch )
	{
		Pitch = pitch;
		
		return this;
	}

	public RegistrySound AtPitch( float pitchMin, float pitchMax )
	{
		Pitch = Random.Range( pitchMin, pitchMax );
		
		return this;
	}

	public RegistrySound Loops( int loops )
	{
		this.loops = loops;
		// Any count other than 1 loops the source; the counter then stops it after that many passes.
		audio.loop = loops != 1;
		// Re-running Initialize starts a counter for the new count, which retires any older one,
		// and rolls randomValue again.
		Initialize();

		return this;
	}

	public RegistrySound Delay( float time )
	{
		// The delay counts from this call, and the source stays paused until it ends.
		this.StartCoroutine( DelayAudio( time ) );

		return this;
	}
}
