// Stand-in for the engine's scripting API: audio clips, sources, the listener and the reverb filter.

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		private int samples;
		private int frequency;

		private AudioClip()
		{
		}

		/// <summary>A blank clip: lengthSamples at frequency samples a second give its length.</summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.samples = lengthSamples;
			clip.frequency = frequency;
			return clip;
		}

		public float length
		{
			get { return frequency > 0 ? (float)samples / frequency : 0f; }
		}
	}

	public sealed class AudioSource : Behaviour
	{
		[SerializeField] private AudioClip _clip;
		[SerializeField] private float _volume = 1f;
		[SerializeField] private float _pitch = 1f;
		[SerializeField] private bool _loop;
		[SerializeField] private int _priority = 128;
		[SerializeField] private float _spread;
		[SerializeField] private float _panLevel = 1f;
		[SerializeField] private bool _playOnAwake = true;
		private float _time;
		private bool playing;

		public AudioClip clip
		{
			get { return _clip; }
			set { _clip = value; }
		}

		public float volume
		{
			get { return _volume; }
			set { _volume = value < 0f ? 0f : (value > 1f ? 1f : value); }
		}

		public float pitch
		{
			get { return _pitch; }
			set { _pitch = value; }
		}

		public bool loop
		{
			get { return _loop; }
			set { _loop = value; }
		}

		public int priority
		{
			get { return _priority; }
			set { _priority = value; }
		}

		public float spread
		{
			get { return _spread; }
			set { _spread = value; }
		}

		public float panLevel
		{
			get { return _panLevel; }
			set { _panLevel = value; }
		}

		public bool playOnAwake
		{
			get { return _playOnAwake; }
			set { _playOnAwake = value; }
		}

		/// <summary>The play position in seconds; Pause keeps it, Stop puts it back to 0.</summary>
		public float time
		{
			get { return _time; }
			set { _time = value; }
		}

		public bool isPlaying
		{
			get { return playing; }
		}

		/// <summary>Plays from the current time; a source already playing starts again.</summary>
		public void Play()
		{
			if(!enabled || gameObject == null || !gameObject.activeInHierarchy)
			{
				Debug.LogWarning("Can not play a disabled audio source");
				return;
			}
			if(_clip == null)
			{
				return;
			}
			if(playing)
			{
				_time = 0f;
			}
			// Only the flag and the play position change; unlike the engine's source, no sound is
			// produced.
			playing = true;
		}

		public void Stop()
		{
			playing = false;
			_time = 0f;
		}

		public void Pause()
		{
			playing = false;
		}

		internal override void Enabled()
		{
			base.Enabled();
			if(_playOnAwake && _clip != null)
			{
				Play();
			}
		}

		internal override void Disabled()
		{
			base.Disabled();
			Stop();
		}

		/// <summary>Sounds play in real time: the unscaled step times the pitch.</summary>
		internal override void EngineUpdate(float deltaTime)
		{
			if(!playing)
			{
				return;
			}
			float length = _clip != null ? _clip.length : 0f;
			_time += deltaTime * _pitch;
			if(_time >= length || _time < 0f)
			{
				if(_loop && length > 0f)
				{
					_time = ((_time % length) + length) % length;
				}
				else
				{
					Stop();
				}
			}
		}
	}

	public sealed class AudioListener : Behaviour
	{
		/// <summary>
		/// Only stored; the engine scales all audio output by it, which has no effect here since
		/// nothing is heard.
		/// </summary>
		public static float volume { get; set; } = 1f;
	}

	public sealed class AudioReverbFilter : Behaviour
	{
		[SerializeField] private float _decayTime = 1f;

		public float decayTime
		{
			get { return _decayTime; }
			set { _decayTime = value; }
		}
	}
}
