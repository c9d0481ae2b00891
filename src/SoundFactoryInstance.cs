/*
 * Wraps one AudioSource as a playable sound. Its volume, pitch, pan and spread are base values
 * multiplied by modifiers that SoundFactoryControl objects refresh each frame while it plays.
 * Enabled instances sit in a static list, so the static UpdateTimeScale and UpdateVolumes can push
 * global changes. The prototype and channel setters add the instance to its owners' lists, and
 * OnDestroy takes it out again. Play usually starts ApplyLifetime, which waits out the clip and
 * its loops, fires the completion callbacks and destroys the GameObject. SoundFactoryHandle offers
 * the same chainable setters but skips them once its instance is null or destroyed.
 */
#pragma warning disable 0618

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(AudioSource))]
public class SoundFactoryInstance:MonoBehaviour
{
	public delegate void SoundAction(SoundFactoryInstance instance);
	public delegate void SoundLoopAction(SoundFactoryInstance instance, int count);

	/// <summary>
	/// The Time.timeScale last applied to pitches. The value -1 means it has not been read yet, so
	/// the first UpdateTimeScale call with sounds registered always re-pitches.
	/// </summary>
	private static float timeScale = -1;
	
	/// <summary>
	/// When true, pitch is also multiplied by Time.timeScale, and Fade runs in scaled rather than
	/// real time.
	/// </summary>
	public bool useTimeScale = true;
	public bool managed = false;
	
	private SoundFactoryChannel channel;
	/// <summary>
	/// The setter leaves the old channel's list before joining the new one, so through this
	/// property an instance is listed by one channel at most.
	/// </summary>
	public SoundFactoryChannel Channel
	{
		get
		{
			return channel;
		}
		set
		{
			if(channel != null)
				channel.Remove(this);
			channel = value;
			if(channel != null)
				channel.Add(this);
		}
	}
	
	public bool playOnStart = false;
	
	/// <summary>
	/// NegativeInfinity marks a base value that was never set. Initialize replaces only those with
	/// 1, so values set earlier are kept.
	/// </summary>
	private float _volume = float.NegativeInfinity;
	private float pitch = float.NegativeInfinity;
	
	private SoundFactoryControl pitchControl;
	/// <summary>
	/// Assigning a control evaluates it at once, so the modifier is current before the next Update.
	/// </summary>
	public SoundFactoryControl PitchControl
	{
		get { return pitchControl; }
		set 
		{
			pitchControl = value;
			UpdatePitchMod();
		}
	}
	
	[SerializeField]
	private SoundFactoryControl volumeControl;
	public SoundFactoryControl VolumeControl
	{
		get { return volumeControl; }
		set 
		{
			volumeControl = value;
			UpdateVolumeMod();
		}
	}
	
	[SerializeField]
	private SoundFactoryControl spreadControl;
	public SoundFactoryControl SpreadControl
	{
		get { return spreadControl; }
		set 
		{
			spreadControl = value;
			UpdateSpreadMod();
		}
	}
	
	[SerializeField]
	private SoundFactoryControl panControl;
	public SoundFactoryControl PanControl
	{
		get { return panControl; }
		set 
		{
			panControl = value;
			UpdatePanMod();
		}
	}
	
	/// <summary>
	/// Multipliers fed by the controls. Each setter below writes to the AudioSource only when its
	/// value actually changes, so the per-frame polling in Update does not rewrite unchanged
	/// values.
	/// </summary>
	private float volumeMod = 1.0f;
	private float pitchMod = 1.0f;
	private float panMod = 1.0f;
	private float spreadMod = 1.0f;

	public static List<SoundFactoryInstance> ActiveSounds
	{ get { return activeSounds; } }
	
	private float delay = 0;
	private SoundFactoryPrototype _prototype;

	private static List<SoundFactoryInstance> activeSounds;

	/// <summary>
	/// Raised by every ApplyLifetime start. A running lifetime coroutine quits when it sees a newer
	/// number, so after repeated Play calls only the latest one is in charge.
	/// </summary>
	private int lifetimeLicense = 0;

	private float volume
	{
		get { return _volume; }
		set
		{
			if(float.IsNaN(value))
				Debug.Log("NAN");

			_volume = value;
		}
	}
	
	public float Volume
	{
		get { return volume; }
		set
		{
			if(float.IsNaN(value))
				Debug.Log("NAN");
			volume = value;
			UpdateVolume();
		}
	}
	
	public float Pitch
	{
		get { return pitch; }
		set
		{
			pitch = value;
			UpdatePitch();
		}
	}
	
	public float VolumeMod
	{
		get { return volumeMod; }
		set
		{
			if(volumeMod != value)
			{
				volumeMod = value;
				UpdateVolume();
			}
		}
	}
	
	public float PitchMod
	{
		get { return pitchMod; }
		set 
		{
			if(pitchMod != value)
			{
				pitchMod = value;
				UpdatePitch();
			}
		}
	}
	
	public float PanMod
	{
		get { return panMod; }
		set 
		{
			if(panMod != value)
			{
				panMod = value;
				UpdatePan();
			}
		}
	}
	
	public float SpreadMod
	{
		get { return spreadMod; }
		set 
		{
			if(spreadMod != value)
			{
				spreadMod = value;
				UpdateSpread();
			}
		}
	}
	
	#region Playback control and info
	public bool isPlaying
	{
		get
		{
			if(audio != null)
				return audio.isPlaying;
			else 
				return false;
		}
	}
	
	/// <summary>
	/// Paused keeps its play position; stopped is back at the start.
	/// </summary>
	public bool isPaused
	{
		get
		{
			if(audio != null)
				return !audio.isPlaying && audio.time > 0;
			else 
				return false;
		}
	}
	
	public bool isStopped
	{
		get
		{
			if(audio != null)
				return !audio.isPlaying && audio.time == 0;
			else 
				return false;
		}
	}
	
	/// <summary>
	/// Checked in the order Playing, Paused, Stopped. Without an AudioSource all three are false
	/// and the result is Unknown.
	/// </summary>
	public SoundFactoryInstanceState state
	{
		get
		{
			if(isPlaying) return SoundFactoryInstanceState.Playing;
			if(isPaused) return SoundFactoryInstanceState.Paused;
			if(isStopped) return SoundFactoryInstanceState.Stopped;
			
			return SoundFactoryInstanceState.Unknown;
		}
	}
	
	public float length
	{
		get
		{
			if(audio != null && audio.clip != null)
			{
				return audio.clip.length;
			}
			return 0.0f;
		}
	}
	
	public float time
	{
		get
		{
			if(audio != null)
			{
				return audio.time;
			}
			return 0.0f;
		}
		// Looping sources wrap the value into the clip and others clamp it. With a 4 s clip, a
		// request of 10 s gives 2 s when looping and 4 s otherwise.
		set 
		{
			if(audio == null) 
				return;
			
			if(audio.loop)
				audio.time = Mathf.Repeat(value, length);
			else
				audio.time = Mathf.Clamp(value, 0.0f, length);
		}
	}
	
	/// <summary>
	/// Fraction of the clip played. The setter scales by length, so 0.5 on a 4 s clip seeks to 2 s
	/// through the time setter.
	/// </summary>
	public float normalizedTime
	{
		get
		{
			if(audio != null)
			{
				return audio.time/length;
			}
			return 0.0f;
		}
		set
		{
			time = value * length;
		}
	}
	#endregion
	
	public static void GatherUnregisteredSounds ()
	{
	}

	/// <summary>
	/// Returns at once while the global time scale is unchanged, and re-pitches only the sounds
	/// that follow time scale.
	/// </summary>
	public static void UpdateTimeScale()
	{
		if( ( timeScale == Time.timeScale ) || ( activeSounds == null ) )
			return;

		if( timeScale < 0.0f )
			timeScale = Time.timeScale;

		foreach( SoundFactoryInstance sound in activeSounds )
			if( sound.useTimeScale )
				sound.UpdatePitch();

		timeScale = Time.timeScale;
	}

	/// <summary>
	/// Re-applies the combined volume on every instance in the enabled list.
	/// </summary>
	public static void UpdateVolumes()
	{
		if( activeSounds == null )
			return;

		foreach( SoundFactoryInstance sound in activeSounds )
			sound.UpdateVolume();
	}

	/// <summary>
	/// Moves the instance between prototypes' instance lists in the same way the Channel setter
	/// moves it between channels.
	/// </summary>
	public SoundFactoryPrototype prototype
	{
		get { return _prototype; }
		set
		{
			if(_prototype != null)
				_prototype.Remove(this);

			_prototype = value;

			if(_prototype != null)
				_prototype.Add(this);
		}
	}

	private void Start()
	{
		if(playOnStart)
			Play();
	}

	/// <summary>
	/// Draws this instance's random value and sets base pitch and volume to 1 where they were never
	/// set.
	/// </summary>
	public void Initialize()
	{
		randomValue = Random.value;
		if(pitch == float.NegativeInfinity)
			pitch = 1.0f;
		if(volume == float.NegativeInfinity)
			volume = 1.0f;
	}

	#region Instance Playback
	/// <summary>
	/// Lifetime tracking starts for one-shot sources, and for looping ones with a positive loop
	/// count on an active object. A looping source with loops at 0 or below gets no lifetime
	/// coroutine and plays until it is stopped or destroyed.
	/// </summary>
	public SoundFactoryInstance Play()
	{
		if(!audio.loop || (loops > 0 && gameObject.activeSelf))
			StartCoroutine(ApplyLifetime());

		// Volume and pitch are pushed before playback starts. A second Play on a playing source
		// restarts only the lifetime tracking, not the audio.
		UpdateVolume();
		UpdatePitch();

		if(!audio.isPlaying)
			audio.Play();

		return this;
	}

	/// <summary>
	/// AudioSource.Stop rewinds to 0. A running ApplyLifetime reads that as the end of a pass, so a
	/// non-looping sound then completes and destroys its GameObject.
	/// </summary>
	public SoundFactoryInstance Stop()
	{
		audio.Stop();
		return this;
	}
	#endregion

	/// <summary>
	/// Keeps the static registry free of duplicates on enable; OnDisable removes every occurrence.
	/// </summary>
	private void OnEnable()
	{
		if(activeSounds == null)
			activeSounds = new List<SoundFactoryInstance>();

		if(!activeSounds.Contains(this))
			activeSounds.Add(this);
	}

	private void OnDisable()
	{
		if(activeSounds == null)
			return;

		activeSounds.RemoveAll(delegate (SoundFactoryInstance s) {
			return s == this;
		} );
	}

	private void OnDestroy()
	{
		if(prototype != null)
			prototype.Remove(this);
		if(channel != null)
			channel.Remove(this);
	}

	/// <summary>
	/// Ends the sound by destroying the whole GameObject, not just this component.
	/// </summary>
	private void RemoveSound()
	{
		Destroy(gameObject);
	}
	
	[System.ObsoleteAttribute("Use Fade (float target, float time, bool autoDestroyOnSilence)")]
	public Coroutine Fade(float argTime)
	{
		return StartCoroutine(FadeCoroutine(argTime));
	}

	/// <summary>
	/// Fades linearly to silence over argTime seconds of scaled time by writing audio.volume
	/// directly, then removes the sound. Mathf.Lerp clamps, so a phase past 1 on the last frame
	/// still gives 0.
	/// </summary>
	private IEnumerator FadeCoroutine (float argTime)
	{
		var initVolume = audio.volume;
		var phase = 0f;
		while (phase < 1f)
		{
			phase += Time.deltaTime / argTime;
			audio.volume = Mathf.Lerp(initVolume, 0f, phase);
			yield return null;
		}
		RemoveSound();
	}

	/// <summary>
	/// Each tween step sets Volume, so channel volume and the modifier stay applied during the
	/// fade. The sound is destroyed at the end only when autoDestroyOnSilence is set and target is
	/// 0 or below.
	/// </summary>
	public Coroutine Fade(float target, float time, bool autoDestroyOnSilence)
	{
		float initVolume = Volume;

		BBJuiceOptions options = BBJuice.Options;
		if( !useTimeScale )options.RealTime();

		if( autoDestroyOnSilence && target <= 0.0f )
			options.CallbackEnd( delegate(System.Object obj){ RemoveSound(); } );

		return 
			BBJuice.Juice(
				this,
				delegate(float t) { Volume = BBMath.Lerp(initVolume, target, t); },
				time,
				options.Single("fade"));
	}

	public Coroutine Fade(float target, float time)
	{
		return Fade(target, time, false);
	}

	private void OnRecycle()
	{
		RemoveSound();
	}

	/// <summary>
	/// Pausing first silences an already playing source for the wait. Play then re-applies volume
	/// and pitch, resumes playback and restarts lifetime tracking.
	/// </summary>
	private IEnumerator DelayAudio (float time)
	{
		audio.Pause();
		yield return new WaitForSeconds(time);
		Play();
	}

	/// <summary>
	/// Number of passes ApplyLifetime waits out on a looping source; SetLoops keeps
	/// AudioSource.loop in step with it.
	/// </summary>
	public int loops = 1;
	public SoundAction onSoundComplete = null;
	public SoundLoopAction onSoundLoopComplete = null;
	public float randomValue = 0.0f;

	/// <summary>
	/// With no source or no clip, this skips straight to completion, which then happens within the
	/// Play call.
	/// </summary>
	private IEnumerator ApplyLifetime ()
	{
		int license = ++this.lifetimeLicense;

		AudioSource source = audio;
		if (source != null && source.clip != null)
		{
			float length = source.clip.length;
			AudioReverbFilter reverb = GetComponent<AudioReverbFilter>();
			// With a reverb filter, the wait is stretched by the decay time, never below the clip,
			// and applied again as a tail after playback, so a 2 s clip with decay 1.5 waits an
			// extra 3 s.
			if(reverb != null)length *= Mathf.Max(reverb.decayTime, 1f);
			// Max(loops, 1) guarantees at least one pass even when loops is 0 or below.
			for(int count = 0; count < Mathf.Max(loops, 1); ++count)
			{
				// Waits for playback to leave 0, which covers a source that has not started yet or
				// was paused by DelayAudio.
				while(source.time == 0.0f)  // start
				{
					yield return null;
					if(license != this.lifetimeLicense) yield break;
				}
				float time = source.time;
				// A pass ends when time reaches the length, returns to 0, or jumps backwards as a
				// loop wraps. For a looping 2 s clip, reading 1.9 and then 0.1 counts as one pass.
				while(length > source.time)  // play
				{
					yield return null;
					if(license != this.lifetimeLicense)yield break;
					if(source.time == 0.0f || source.time < time)break;
					time = source.time;
				}
				
				// A non-looping source leaves after its first pass whatever loops holds. The loop
				// callback receives the zero-based pass index.
				if(!source.loop)break;
				if(onSoundLoopComplete != null)onSoundLoopComplete(this, count);
			}
			if(reverb!=null)yield return new WaitForSeconds(length);
		}
		if(onSoundComplete!=null)onSoundComplete(this);
		RemoveSound();
	}

	/// <summary>
	/// For example, base 1.2, modifier 0.5 and timeScale 0.5 give pitch 0.3, and a time scale of 0
	/// sets pitch to 0.
	/// </summary>
	private void UpdatePitch()
	{
		if(audio == null)
			return;

		if(useTimeScale)
			audio.pitch = pitch * pitchMod * Time.timeScale;
		else
			audio.pitch = pitch * pitchMod;
	}
	
	/// <summary>
	/// Base volume × channel volume × modifier, so 0.8, 0.5 and 1 give 0.4. Channel must be
	/// assigned before any volume update.
	/// </summary>
	public void UpdateVolume()
	{
		if(audio == null)
			return;
		
		audio.volume = volume * Channel.volume * volumeMod;
	}

	private void UpdatePan()
	{
		if(audio == null)
			return;

		audio.panLevel = panMod;
	}

	/// <summary>
	/// A modifier of 0.25 gives a spread of 90 degrees.
	/// </summary>
	private void UpdateSpread()
	{
		if(audio == null)
			return;
		
		audio.spread = spreadMod * 360;
	}

	/// <summary>
	/// The control reports through its bool whether it produced a value; only then is the modifier
	/// written.
	/// </summary>
	public void UpdatePitchMod()
	{
		float val;
		if(pitchControl.UpdateValue(this, out val))
			PitchMod = val;
	}

	public void UpdateVolumeMod()
	{
		float val;
		if(volumeControl.UpdateValue(this, out val))
			VolumeMod = val;
	}
	
	public void UpdateSpreadMod()
	{
		float val;
		if(spreadControl.UpdateValue(this, out val))
			SpreadMod = val;
	}
	
	public void UpdatePanMod()
	{
		float val;
		if(panControl.UpdateValue(this, out val))
			PanMod = val;
	}
	
	/// <summary>
	/// Controls are polled only while playing, so paused or stopped sounds keep their last
	/// modifiers.
	/// </summary>
	private void Update()
	{
		if(isPlaying)
		{
			UpdatePitchMod();
			UpdateVolumeMod();
			UpdatePanMod();
			UpdateSpreadMod();
		}
	}

	#region Instance Process
	/// <summary>
	/// Parents the sound to the registry's listener so it follows the listener; without an offset
	/// it sits at the listener's own position.
	/// </summary>
	public SoundFactoryInstance SetPositionToListener (Vector3? localPosition = null)
	{
		transform.parent = SoundRegistry.Listener.transform;
		if(localPosition.HasValue)
			transform.localPosition = localPosition.Value;
		else
			transform.localPosition = Vector3.zero;
		return this;
	}
	
	public SoundFactoryInstance SetTransform (Transform parent, Vector3? localPosition = null)
	{
		transform.parent = parent;
		if(localPosition.HasValue)
			transform.localPosition = localPosition.Value;
		else
			transform.localPosition = Vector3.zero;
		return this;
	}
	
	public SoundFactoryInstance SetPosition (Vector3 point, bool keepParent = false)
	{
		if(!keepParent)
			transform.parent = null;
		
		transform.position = point;
		return this;
	}
	
	public SoundFactoryInstance SetVolume (float volume)
	{
		Volume = volume;
		
		return this;
	}
	
	public SoundFactoryInstance SetVolume (float volumeMin, float volumeMax)
	{
		Volume = Random.Range(volumeMin, volumeMax);
		return this;
	}
	
	public SoundFactoryInstance SetPitch (float pitch)
	{
		Pitch = pitch;
		
		return this;
	}
	
	public SoundFactoryInstance SetPitch (float pitchMin, float pitchMax)
	{
		Pitch = Random.Range(pitchMin, pitchMax);
		
		return this;
	}
	
	/// <summary>
	/// Any count other than 1 turns looping on. A count of 0 or below therefore plays endlessly,
	/// because Play then starts no lifetime, while 3 plays three passes before completing.
	/// </summary>
	public SoundFactoryInstance SetLoops (int loops)
	{
		this.loops = loops;
		audio.loop = (loops != 1);
		
		return this;
	}

	public SoundFactoryInstance PlayDelayed(float time)
	{
		StartCoroutine(DelayAudio(time));
		return this;
	}
	#endregion
}



/// <summary>
/// Each method forwards only while the instance exists and returns the handle for chaining.
/// </summary>
public class SoundFactoryHandle
{
	public delegate void SoundAction(SoundFactoryHandle instance);

	public SoundFactoryInstance instance;

	public SoundFactoryHandle(SoundFactoryInstance instance)
	{
		this.instance = instance;
	}

	public SoundFactoryInstance.SoundAction onSoundComplete
	{
		get { return Valid() ? instance.onSoundComplete : null; }
	}

	public SoundFactoryInstance.SoundLoopAction onSoundLoopComplete
	{
		get { return Valid() ? instance.onSoundLoopComplete : null; }
	}

	public bool Valid()
	{
		return instance != null;
	}
	
	public SoundFactoryHandle SetPositionToListener (Vector3? localPosition = null)
	{
		if(Valid())
			instance.SetPositionToListener(localPosition);
		return this;
	}
	
	public SoundFactoryHandle SetTransform (Transform parent, Vector3? localPosition = null)
	{
		if(Valid())
			instance.SetTransform(parent, localPosition);
		return this;
	}
	
	public SoundFactoryHandle SetPosition (Vector3 point, bool keepParent = false)
	{
		if(Valid())
			instance.SetPosition(point, keepParent);
		return this;
	}
	
	public SoundFactoryHandle SetVolume (float volume)
	{
		if(Valid())
			instance.Volume = volume;
		return this;
	}
	
	public SoundFactoryHandle SetVolume (float volumeMin, float volumeMax)
	{
		if(Valid())
			instance.SetVolume(volumeMin, volumeMax);
		return this;
	}
	
	public SoundFactoryHandle SetPitch (float pitch)
	{
		if(Valid())
			instance.Pitch = pitch;
		return this;
	}
	
	/// <summary>
	/// Picks the pitch that makes the clip last the given seconds: a 4 s clip with length 2 plays
	/// at pitch 2, before modifiers and time scale.
	/// </summary>
	public SoundFactoryHandle SetPitchByLength (float length)
	{
		if(Valid())
			instance.Pitch = instance.length/length;
		return this;
	}
	
	public SoundFactoryHandle SetPitch (float pitchMin, float pitchMax)
	{
		if(Valid())
			instance.SetPitch(pitchMin, pitchMax);
		return this;
	}
	
	public SoundFactoryHandle SetLoops (int loops)
	{
		if(Valid())
			instance.SetLoops(loops);
		return this;
	}
	
	public SoundFactoryHandle Play (float delay)
	{
		if(Valid())
			instance.PlayDelayed(delay);
		return this;
	}

	/// <summary>
	/// Runs on BBJuice.Instance, so the wait survives the sound's destruction. The action still
	/// gets this handle, which may no longer be Valid.
	/// </summary>
	public SoundFactoryHandle DelayedAction(float delay, SoundAction action)
	{
		if(action != null)
			BBJuice.Instance.StartCoroutine(StartDelayedAction(delay, action));

		return this;
	}
	
	private IEnumerator StartDelayedAction (float delay, SoundAction action)
	{
		yield return new WaitForSeconds(delay);
		
		action(this);
	}

	public SoundFactoryHandle Play ()
	{
		if(Valid())
			instance.Play();
		return this;
	}
	
	public SoundFactoryHandle Stop ()
	{
		if(Valid())
			instance.Stop();
		return this;
	}
	
	public SoundFactoryHandle Fade (float target, float time, bool autoDestroyOnSilence = false)
	{
		if(Valid())
			instance.Fade(target, time, autoDestroyOnSilence);

		return this;
	}

	public SoundFactoryHandle RandomPosition ()
	{
		if(Valid())
			instance.normalizedTime = Random.value;

		return this;
	}

	public SoundFactoryHandle OnComplete (SoundFactoryInstance.SoundAction callback)
	{
		if(Valid())
			instance.onSoundComplete = callback;

		return this;
	}

	public SoundFactoryHandle OnLoopComplete (SoundFactoryInstance.SoundLoopAction callback)
	{
		if(Valid())
			instance.onSoundLoopComplete = callback;

		return this;
	}
}
