/*
 * Exercises two sound systems on clips made of silence. SoundFactory plays named prototypes on
 * named channels through handles: one-shots, loops, counted loops, fades, delayed play, channel
 * volume and mute kept in PlayerPrefs, and per-prototype concurrency and rate limits.
 * SoundRegistry, driven by a SoundRegistryLoader, plays RegistrySound components by name, with
 * fluent options, fades and stops by name, and settings read from PlayerPrefs. The scene helpers
 * PlayRegistrySound, TriggerRegistrySound, AudioManager and bbAudioUtility are tested too. The
 * constructor resets the engine and advances a second. Factory or Registry then builds a scene,
 * and Clear empties it as a scene load would. Timing is asserted by running the engine for set
 * spans around each clip's playing time.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	/// <summary>
	/// L4 named sounds (SoundFactory) and L5 the sound registry and its helpers, played on blank clips
	/// by the stand-in's audio clock (1/60 s frames).
	/// </summary>
	public class SoundTests
	{
		private readonly List<string> log = new List<string>();
		/// <summary>
		/// Kept so tests can check which sounds sit under it and can destroy it.
		/// </summary>
		private AudioListener listener;

		public SoundTests()
		{
			Engine.Reset();
			Engine.printLog = false;
			// Rate limits count from the start of play.
			Engine.Run(1f);
		}

		/// <summary>The scene's objects go, as at a scene load; the sound singletons destroyed read as null again.</summary>
		private static void Clear()
		{
			// Destroys the root of every live object and searches again until the search comes
			// back empty.
			for(GameObject[] live = Object.FindObjectsOfType<GameObject>(); live.Length > 0; live = Object.FindObjectsOfType<GameObject>())
			{
				foreach(GameObject go in live)
				{
					Object.DestroyImmediate(go.transform.root.gameObject);
				}
			}
		}

		private static AudioClip Clip(string name, float seconds)
		{
			// Mono at 44100 Hz with seconds × 44100 samples, so a 0.5 s clip has 22050 samples and
			// plays for 0.5 s at pitch 1.
			return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
		}

		/// <summary>
		/// Limits of 0 are the defaults. Factory gives "crowd" one concurrent sound and "swipe" a
		/// 0.3 s gap.
		/// </summary>
		private static SoundFactoryPrototype Proto(string name, string channel, float seconds, int maxConcurrent = 0, float minTimeDifference = 0f)
		{
			SoundFactoryPrototype proto = new SoundFactoryPrototype { name = name, channel = channel, maxConcurrent = maxConcurrent, minTimeDifference = minTimeDifference };
			proto.clips.Add(Clip(name, seconds));
			return proto;
		}

		/// <summary>A listener, and the "SoundFactory" resource instantiated as the game does.</summary>
		private void Factory()
		{
			Engine.Build(() =>
			{
				listener = new GameObject("Listener").AddComponent<AudioListener>();
				SoundFactory asset = new GameObject("SoundFactory").AddComponent<SoundFactory>();
				// The third argument is the PlayerPrefs key for the channel's volume: after
				// SetVolume("Music"), the value is read back under "music".
				asset.channels.Add(new SoundFactoryChannel("SoundFX", "soundfx", 1f));
				asset.channels.Add(new SoundFactoryChannel("Music", "music", 1f));
				asset.factoryPrototypes.Add(Proto("hit", "SoundFX", 0.5f));
				asset.factoryPrototypes.Add(Proto("music", "Music", 1f));
				asset.factoryPrototypes.Add(Proto("crowd", "SoundFX", 0.5f, maxConcurrent: 1));
				asset.factoryPrototypes.Add(Proto("swipe", "SoundFX", 0.25f, minTimeDifference: 0.3f));
				Engine.RegisterResource("SoundFactory", asset.gameObject);
			});
			// The built object is the registered resource, and this instantiated copy is the
			// factory that plays.
			Object.Instantiate(Resources.Load("SoundFactory"));
		}

		private static SoundRegistry.SoundRegister Register(string name, RegistrySound.AudioType channel)
		{
			return new SoundRegistry.SoundRegister { name = name, channel = channel, clips = new List<AudioClip> { Clip(name, 0.34f) } };
		}

		/// <summary>
		/// A listener and a loader handing over a registry with a "hit" and a "music" register of 0.34 s
		/// clips: not a whole number of frames, so a loop wraps to a remainder.
		/// </summary>
		private void Registry()
		{
			SoundRegistry registry = ScriptableObject.CreateInstance<SoundRegistry>();
			registry.registers.Add(Register("hit", RegistrySound.AudioType.SoundFX));
			registry.registers.Add(Register("music", RegistrySound.AudioType.Music));
			Engine.Build(() =>
			{
				listener = new GameObject("Listener").AddComponent<AudioListener>();
				new GameObject("Sounds").AddComponent<SoundRegistryLoader>().soundRegistry = registry;
			});
		}

		[Fact]
		public void L4_OneShotPlaysAtTheListenerWithItsVolumeAndPitchThenCompletesAndIsGone()
		{
			Factory();
			// The 0.5 s clip at pitch 2 plays for 0.25 s: still playing at 0.2 s and complete by
			// 0.3 s. OnComplete reports the clip length of 0.5, not the play time. The sound is
			// parented to the listener.
			SoundFactoryHandle hit = SoundFactory.PlayOneShot("hit").SetVolume(0.5f).SetPitch(2f).OnComplete(s => log.Add("complete " + s.length)).Play();
			AudioSource source = hit.instance.audio;
			Assert.Same(listener.transform, source.transform.parent);
			Engine.Run(0.2f);
			Assert.True(source.isPlaying);
			Assert.Equal(0.5f, source.volume);
			Assert.Empty(log);
			// 0.5 s of clip at pitch 2.
			Engine.Run(0.1f);
			Assert.Equal(new[] { "complete 0.5" }, log);
			Assert.True(source == null);
		}

		[Fact]
		public void L4_PlayLoopPlaysUntilStoppedACountedLoopItsCountAndAFadeToSilenceRemovesIt()
		{
			Factory();
			SoundFactoryHandle music = SoundFactory.PlayLoop("music").Play();
			// 3 passes of 0.5 s end by 1.5 s, numbered 0 to 2 before completion. The looping music
			// keeps playing through the whole 3.5 s.
			SoundFactoryHandle counted = SoundFactory.PlayOneShot("hit").SetLoops(3).OnLoopComplete((s, n) => log.Add("pass " + n)).OnComplete(s => log.Add("complete")).Play();
			AudioSource source = music.instance.audio;
			Engine.Run(3.5f);
			Assert.True(source.isPlaying);
			Assert.Equal(new[] { "pass 0", "pass 1", "pass 2", "complete" }, log);
			Assert.True(counted.instance == null);
			// Fades to 0 over 0.5 s and, with true, removes the sound: about half volume at 0.25
			// s, gone by 0.55 s.
			music.Fade(0f, 0.5f, true);
			Engine.Run(0.25f);
			Assert.InRange(source.volume, 0.4f, 0.6f);
			Engine.Run(0.3f);
			Assert.True(source == null);
		}

		[Fact]
		public void L4_ADelayedPlayPausesTheSoundWhereItIsAndStopRewindsIt()
		{
			Factory();
			SoundFactoryHandle music = SoundFactory.PlayLoop("music").Play();
			Engine.Run(0.25f);
			// A delay on a playing sound pauses it. Its time stays near 0.25 s during the pause,
			// and it plays again once 0.5 s have passed.
			music.Play(0.5f);
			Assert.Equal(SoundFactoryInstanceState.Paused, music.instance.state);
			Engine.Run(0.25f);
			Assert.InRange(music.instance.time, 0.24f, 0.26f);
			Engine.Run(0.3f);
			Assert.Equal(SoundFactoryInstanceState.Playing, music.instance.state);
			music.Stop();
			Assert.Equal(SoundFactoryInstanceState.Stopped, music.instance.state);
		}

		[Fact]
		public void L4_ChannelVolumeAndMuteAreKeptInPlayerPrefsAndReachLiveAndLaterSounds()
		{
			Factory();
			SoundFactoryHandle music = SoundFactory.PlayLoop("music").SetVolume(0.8f).Play();
			SoundFactoryHandle hit = SoundFactory.PlayOneShot("hit").Play();
			SoundFactory.SetVolume("Music", 0.5f);
			SoundFactory.Mute = true;
			// The handle's 0.8 times the Music channel's 0.5 gives 0.4. The SoundFX one-shot keeps
			// 1.
			Assert.Equal(0.4f, music.instance.audio.volume, 4);
			Assert.Equal(1f, hit.instance.audio.volume);
			// Mute silences the listener and saves 1 under "soundMuted".
			Assert.Equal(0f, AudioListener.volume);
			Assert.Equal(0.5f, PlayerPrefs.GetFloat("music"));
			Assert.Equal(1, PlayerPrefs.GetInt("soundMuted"));

			// The next scene's factory reads them back.
			Clear();
			// The listener is set back to 1 first, so reading 0 afterwards proves the new factory
			// re-read the saved mute.
			AudioListener.volume = 1f;
			Factory();
			Assert.Equal(0f, AudioListener.volume);
			Assert.Equal(0.5f, SoundFactory.GetVolume("Music"));
			SoundFactoryHandle next = SoundFactory.PlayLoop("music").Play();
			Assert.Equal(0.5f, next.instance.audio.volume);
			SoundFactory.SetVolume("Music", 0.25f);
			SoundFactoryHandle later = SoundFactory.PlayLoop("music").Play();
			SoundFactory.SetVolume("Music", 1f);
			// A channel change reaches live sounds started at either channel volume: both read 1
			// after SetVolume 1.
			Assert.Equal(1f, next.instance.audio.volume);
			Assert.Equal(1f, later.instance.audio.volume);
			SoundFactory.Mute = false;
			Assert.Equal(1f, AudioListener.volume);
		}

		[Fact]
		public void L4_MaxConcurrentAndMinTimeDifferenceRefuseASound()
		{
			Factory();
			Assert.True(SoundFactory.PlayOneShot("crowd").Play().Valid());
			// A refused request gives a handle that is not Valid even before Play. crowd is
			// refused while its 0.5 s sound plays and accepted 0.6 s later.
			Assert.False(SoundFactory.PlayOneShot("crowd").Valid());
			Engine.Run(0.6f);
			Assert.True(SoundFactory.PlayOneShot("crowd").Play().Valid());
			Engine.Run(0.6f);
			Assert.True(SoundFactory.PlayOneShot("swipe").Play().Valid());
			// A second swipe at once is inside the 0.3 s gap and refused. After 0.35 s it is
			// accepted.
			Assert.False(SoundFactory.PlayOneShot("swipe").Valid());
			Engine.Run(0.35f);
			Assert.True(SoundFactory.PlayOneShot("swipe").Play().Valid());
		}

		[Fact]
		public void L5_PlayOneShotAndPlayLoopByNameTakeTheirFluentOptions()
		{
			Registry();
			GameObject speaker = new GameObject("Speaker");
			// At a point, the sound has no parent. The 0.34 s clip at pitch 2 lasts 0.17 s, so it
			// is gone by 0.2 s.
			RegistrySound hit = SoundRegistry.PlayOneShot("hit").AtPoint(new Vector3(1f, 2f, 3f)).WithVolume(0.5f).AtPitch(2f);
			RegistrySound music = SoundRegistry.PlayLoop("music").OnTransform(speaker.transform);
			// An unknown name still returns an object, named starting with "Invalid", and it is
			// gone after 1.2 s.
			RegistrySound missing = SoundRegistry.PlayOneShot("nothing");
			Assert.Null(hit.transform.parent);
			Assert.Equal(new Vector3(1f, 2f, 3f), hit.transform.position);
			Assert.Equal(0.5f, hit.audio.volume);
			Assert.Equal(2f, hit.audio.pitch);
			Assert.Same(speaker.transform, music.transform.parent);
			Assert.StartsWith("Invalid", missing.name);
			Engine.Run(0.2f);
			Assert.True(hit == null);
			Assert.True(music.isPlaying);
			Engine.Run(1f);
			Assert.True(music.isPlaying);
			Assert.True(missing == null);
			// Without a listener the volume overload plays nothing.
			Object.DestroyImmediate(listener.gameObject);
			// With the listener destroyed, this overload returns null.
			Assert.Null(SoundRegistry.PlayLoop("music", 1f));
		}

		[Fact]
		public void L5_ACountedLoopPlaysItsCountThenIsGone()
		{
			Registry();
			// 3 loops of 0.34 s last 1.02 s: playing at 0.9 s and gone by 1.1 s.
			// PlayLoopCountAtPoint follows the same timing.
			RegistrySound counted = SoundRegistry.PlayOneShot("hit").Loops(3);
			counted.onSoundLoopComplete = (s, n) => log.Add("loops " + n);
			AudioSource placed = SoundRegistry.PlayLoopCountAtPoint("hit", Vector3.zero, 3, 1f);
			placed.GetComponent<RegistrySound>().onSoundLoopComplete = (s, n) => log.Add("at point " + n);
			Engine.Run(0.9f);
			Assert.True(counted.isPlaying && placed.isPlaying);
			Engine.Run(0.2f);
			// Sorted because only the passes of each sound are asserted, not how the two sounds
			// interleave.
			log.Sort(System.StringComparer.Ordinal);
			Assert.Equal(new[] { "at point 0", "at point 1", "at point 2", "loops 0", "loops 1", "loops 2" }, log);
			Assert.True(counted == null && placed == null);
		}

		[Fact]
		public void L5_FadeAndStopByNameReachEverySoundOfThatName()
		{
			Registry();
			RegistrySound first = SoundRegistry.PlayLoop("music");
			RegistrySound second = SoundRegistry.PlayLoop("music").WithVolume(0.5f);
			RegistrySound hit = SoundRegistry.PlayLoop("hit");
			// Fades every "music" sound over 0.5 s from its own volume: at halfway 1 is near 0.5
			// and 0.5 is near 0.25. hit is untouched, and both music sounds are removed by 0.55 s.
			SoundRegistry.Fade("music", 0.5f);
			Engine.Run(0.25f);
			Assert.InRange(first.audio.volume, 0.4f, 0.6f);
			Assert.InRange(second.audio.volume, 0.2f, 0.3f);
			Assert.Equal(1f, hit.audio.volume);
			Engine.Run(0.3f);
			Assert.True(first == null && second == null);
			SoundRegistry.Stop("hit");
			// Stop by name takes effect by the next step.
			Engine.Step();
			Assert.True(hit == null);
		}

		[Fact]
		public void L5_TheLoaderAppliesSavedSettingsToLiveSoundsAndSavesChanges()
		{
			// Written before the loader starts, so it reads them back: the listener starts muted
			// and music plays at 0.5.
			PlayerPrefs.SetFloat("musicVolume", 0.5f);
			PlayerPrefs.SetString("soundMute", "true");
			Registry();
			Assert.Equal(0f, AudioListener.volume);
			RegistrySound music = SoundRegistry.PlayLoop("music");
			RegistrySound hit = SoundRegistry.PlayLoop("hit");
			Assert.Equal(0.5f, music.audio.volume);
			// The new sound volume reaches the live hit at once and is saved under "soundVolume".
			// Unmuting restores the listener.
			SoundRegistryLoader.soundVolume = 0.25f;
			SoundRegistryLoader.mute = false;
			Assert.Equal(0.25f, hit.audio.volume);
			Assert.Equal(0.25f, PlayerPrefs.GetFloat("soundVolume"));
			Assert.Equal(1f, AudioListener.volume);
			Time.timeScale = 0.5f;
			// After a step, pitch follows the time scale: 0.5 scale gives 0.5 pitch.
			Engine.Step();
			Assert.Equal(0.5f, hit.audio.pitch);
		}

		[Fact]
		public void L5_PlayRegistrySoundPlaysOnStartAndTriggerRegistrySoundOnItsTrigger()
		{
			Registry();
			PlayRegistrySound jukebox = null;
			TriggerRegistrySound gate = null;
			Engine.Build(() =>
			{
				jukebox = new GameObject("Jukebox").AddComponent<PlayRegistrySound>();
				jukebox.soundName.entry = "music";
				jukebox.type = PlaySoundType.LoopOnTransform;
				jukebox.playOnAwake = true;
				gate = new GameObject("Gate").AddComponent<TriggerRegistrySound>();
				gate.triggerEnter = true;
				gate.playRegistrySound.soundName.entry = "hit";
				gate.playRegistrySound.type = PlaySoundType.OneShotOnTransform;
			});
			// One step lets the jukebox play on start, as a child loop.
			Engine.Step();
			Assert.True(jukebox.GetComponentInChildren<RegistrySound>().isPlaying);
			Assert.Null(gate.GetComponentInChildren<RegistrySound>());
			// An exit event plays nothing. Only the enter event starts the gate's one-shot, as a
			// child.
			Engine.Raise(gate.gameObject, "OnTriggerExit", jukebox.GetComponent<Collider>());
			Assert.Null(gate.GetComponentInChildren<RegistrySound>());
			Engine.Raise(gate.gameObject, "OnTriggerEnter", jukebox.GetComponent<Collider>());
			Assert.True(gate.GetComponentInChildren<RegistrySound>().isPlaying);
			// Stay starts no second sound while the one played is still playing.
			gate.triggerStay = true;
			// Three stay events across three steps fall well inside the 0.34 s one-shot, so only
			// one sound exists.
			for(int i = 0; i < 3; i++)
			{
				Engine.Raise(gate.gameObject, "OnTriggerStay", jukebox.GetComponent<Collider>());
				Engine.Step();
			}
			Assert.Single(gate.GetComponentsInChildren<RegistrySound>());
		}

		[Fact]
		public void L5_AudioManagerPlaysAPrefabAndClipPairFromResourcesThenRemovesIt()
		{
			AudioManager manager = null;
			Engine.Build(() =>
			{
				manager = new GameObject("Audio").AddComponent<AudioManager>();
				AudioSource quiet = new GameObject("quiet").AddComponent<AudioSource>();
				quiet.volume = 0.3f;
				Engine.RegisterResource("prefabs/audioSources/quiet", quiet.gameObject);
			});
			Engine.RegisterResource("audio/hit", Clip("hit", 0.5f));
			// "quiet:hit" names the prefab under "prefabs/audioSources/" and the clip under
			// "audio/". The result is named "wav_hit", takes the prefab's 0.3 volume, and is
			// removed once its 0.5 s clip ends.
			AudioSource played = manager.Play("quiet:hit", new Vector3(0f, 0f, 4f));
			Assert.Equal("wav_hit", played.name);
			Assert.Equal(0.3f, played.volume);
			Assert.True(played.isPlaying);
			Engine.Run(0.45f);
			Assert.True(played.isPlaying);
			Engine.Run(0.1f);
			Assert.True(played == null);
		}

		[Fact]
		public void L5_RawClipsPlayOnceKeepTheirVolumeAndAreRemoved()
		{
			Registry();
			AudioClip clip = Clip("blip", 0.25f);
			AudioSource registered = SoundRegistry.PlayOneShot(clip, 0.5f);
			bbAudioUtility.PlayOnceAudioClip(clip, Vector3.one, 0.5f, 1f);
			AudioSource once = null;
			// Keeps the source with no parent, which the test takes as the one bbAudioUtility
			// created.
			foreach(AudioSource source in Object.FindObjectsOfType<AudioSource>())
			{
				once = source.transform.parent == null ? source : once;
			}
			SoundRegistryLoader.soundVolume = 0.8f;
			// The registered clip's 0.5 is scaled by the new sound volume: 0.5 × 0.8 = 0.4.
			Assert.Equal(0.4f, registered.volume, 4);
			Assert.True(once.isPlaying);
			Engine.Run(0.3f);
			Assert.True(registered == null);
			// After 0.3 s the 0.25 s clip has ended. The registered source is gone, while the
			// other has stopped but remains until 0.45 s.
			Assert.False(once.isPlaying);
			Engine.Run(0.15f);
			Assert.True(once == null);
		}
	}
}
