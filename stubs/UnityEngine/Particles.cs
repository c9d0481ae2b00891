// Stand-in for the engine's scripting API: particle systems (settings stored, particles kept, moving, until their lifetimes end).
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// While playing, time runs on scaled time and the system emits emissionRate particles a second
	/// (while enableEmission) until duration, then wraps when looping or stops. Each particle only
	/// counts down its lifetime and moves by its velocity. Alive while playing or while any particle
	/// lives.
	/// </summary>
	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position { get; set; }
			public Vector3 velocity { get; set; }
			public float size { get; set; }
			public float lifetime { get; set; }
			public float startLifetime { get; set; }
			public Color32 color { get; set; }
		}

		private readonly List<Particle> alive = new List<Particle>();
		private float emitAccumulator;
		private bool playing;

		[field: SerializeField] public float duration { get; set; } = 5f;
		[field: SerializeField] public bool loop { get; set; } = true;
		[field: SerializeField] public bool playOnAwake { get; set; } = true;
		[field: SerializeField] public bool enableEmission { get; set; } = true;
		[field: SerializeField] public float emissionRate { get; set; } = 10f;
		[field: SerializeField] public float startLifetime { get; set; } = 5f;
		[field: SerializeField] public float startSpeed { get; set; } = 5f;
		[field: SerializeField] public float startSize { get; set; } = 1f;
		[field: SerializeField] public Color startColor { get; set; } = Color.white;
		[field: SerializeField] public uint randomSeed { get; set; }

		public float time { get; set; }

		public bool isPlaying
		{
			get { return playing; }
		}

		public int particleCount
		{
			get { return alive.Count; }
		}

		public void Play(bool withChildren = true)
		{
			foreach(ParticleSystem p in Systems(withChildren))
			{
				if(!p.playing)
				{
					p.playing = true;
					p.time = 0f;
					p.emitAccumulator = 0f;
				}
			}
		}

		public void Stop(bool withChildren = true)
		{
			foreach(ParticleSystem p in Systems(withChildren))
			{
				p.playing = false;
			}
		}

		public void Clear(bool withChildren = true)
		{
			foreach(ParticleSystem p in Systems(withChildren))
			{
				p.alive.Clear();
				p.emitAccumulator = 0f;
			}
		}

		public bool IsAlive(bool withChildren = true)
		{
			foreach(ParticleSystem p in Systems(withChildren))
			{
				if(p.playing || p.alive.Count > 0)
				{
					return true;
				}
			}
			return false;
		}

		public void Emit(Vector3 position, Vector3 velocity, float size, float lifetime, Color32 color)
		{
			if(lifetime > 0f)
			{
				alive.Add(new Particle { position = position, velocity = velocity, size = size, lifetime = lifetime, startLifetime = lifetime, color = color });
			}
		}

		/// <summary>
		/// Copies the live particles into the array, as many as fit; returns how many.
		/// </summary>
		public int GetParticles(Particle[] particles)
		{
			int n = System.Math.Min(particles.Length, alive.Count);
			alive.CopyTo(0, particles, 0, n);
			return n;
		}

		private IEnumerable<ParticleSystem> Systems(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new ParticleSystem[] { this };
		}

		internal override void Wake()
		{
			base.Wake();
			if(playOnAwake && !destroyed && gameObject.Live)
			{
				Play(false);
			}
		}

		internal override void Sleep()
		{
			base.Sleep();
			playing = false;
			alive.Clear();
			emitAccumulator = 0f;
		}

		internal override void EngineUpdate(float deltaTime)
		{
			float dt = deltaTime * Time.timeScale;
			for(int i = alive.Count - 1; i >= 0; i--)
			{
				Particle p = alive[i];
				p.lifetime -= dt;
				p.position += p.velocity * dt;
				alive[i] = p;
				if(p.lifetime <= 0f)
				{
					alive.RemoveAt(i);
				}
			}
			if(!playing)
			{
				return;
			}
			float emitting = loop ? dt : Mathf.Max(0f, Mathf.Min(dt, duration - time));
			time += dt;
			if(enableEmission && emissionRate > 0f && startLifetime > 0f)
			{
				emitAccumulator += emitting * emissionRate;
				while(emitAccumulator >= 1f)
				{
					emitAccumulator -= 1f;
					// Each particle starts still at the system's position, and startSpeed and
					// randomSeed are never read, unlike the engine, which sends each particle out
					// at startSpeed along the directions of its emission shape.
					Emit(transform.position, Vector3.zero, startSize, startLifetime, startColor);
				}
			}
			if(time >= duration)
			{
				if(loop)
				{
					time = duration > 0f ? time % duration : 0f;
				}
				else
				{
					time = duration;
					playing = false;
				}
			}
		}
	}
}
