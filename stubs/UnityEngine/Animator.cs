// Stand-in for the engine's scripting API: the Animator, run on a small state-machine controller given as data, and the legacy Animation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AnimatorConditionMode
	{
		If,
		IfNot,
		Greater,
		Less,
		Equals,
		NotEqual,
		Trigger
	}

	/// <summary>A test on a parameter: If/IfNot on a bool, Greater/Less/Equals/NotEqual against threshold, Trigger set.</summary>
	public class AnimatorCondition
	{
		public string parameter;
		public AnimatorConditionMode mode;
		public float threshold;

		public AnimatorCondition(string parameter, AnimatorConditionMode mode, float threshold = 0f)
		{
			this.parameter = parameter;
			this.mode = mode;
			this.threshold = threshold;
		}
	}

	/// <summary>Taken, at once, when every condition holds (and, with an exit time, the state's normalized time has reached it).</summary>
	public class AnimatorTransition
	{
		public string destination;
		public bool hasExitTime;
		public float exitTime;
		public List<AnimatorCondition> conditions;

		public AnimatorTransition(string destination, params AnimatorCondition[] conditions)
		{
			this.destination = destination;
			this.conditions = new List<AnimatorCondition>(conditions);
		}

		public AnimatorTransition(string destination, float exitTime, params AnimatorCondition[] conditions) : this(destination, conditions)
		{
			hasExitTime = true;
			this.exitTime = exitTime;
		}
	}

	public class AnimatorState
	{
		public string name;
		public float length;
		public bool loop;
		public List<AnimatorTransition> transitions;

		public AnimatorState(string name, float length, bool loop, params AnimatorTransition[] transitions)
		{
			this.name = name;
			this.length = length;
			this.loop = loop;
			this.transitions = new List<AnimatorTransition>(transitions);
		}
	}

	/// <summary>A layer starts in its first state.</summary>
	public class AnimatorLayer
	{
		public string name;
		public List<AnimatorState> states;

		public AnimatorLayer(string name, params AnimatorState[] states)
		{
			this.name = name;
			this.states = new List<AnimatorState>(states);
		}
	}

	public class AnimatorController : Object
	{
		public List<AnimatorLayer> layers;

		public AnimatorController(string name, params AnimatorLayer[] layers)
		{
			this.name = name;
			this.layers = new List<AnimatorLayer>(layers);
		}
	}

	public struct AnimatorStateInfo
	{
		internal AnimatorStateInfo(int nameHash, float normalizedTime, float length, bool loop)
		{
			this.nameHash = nameHash;
			this.normalizedTime = normalizedTime;
			this.length = length;
			this.loop = loop;
		}

		/// <summary>The hash of "Layer.State".</summary>
		public int nameHash { get; private set; }
		/// <summary>Seconds in the state over its length; goes on past 1.</summary>
		public float normalizedTime { get; private set; }
		public float length { get; private set; }
		public bool loop { get; private set; }

		public bool IsName(string name)
		{
			return Animator.StringToHash(name) == nameHash;
		}
	}

	public class Animator : Behaviour
	{
		private class LayerRun
		{
			public AnimatorLayer layer;
			public AnimatorState state;
			public float time;
			public float weight;
		}

		[SerializeField] private AnimatorController _controller;
		[SerializeField] private bool _applyRootMotion;
		private AnimatorController builtFor;
		private LayerRun[] runs;
		private readonly Dictionary<int, float> parameters = new Dictionary<int, float>();

		/// <summary>32-bit FNV-1a of the UTF-16 code units.</summary>
		public static int StringToHash(string name)
		{
			// Hash values made here do not match the engine's own, so a hash number saved from the
			// engine will not find a parameter or state here.
			uint hash = 2166136261;
			foreach(char c in name)
			{
				hash ^= c;
				hash *= 16777619;
			}
			return (int)hash;
		}

		public AnimatorController runtimeAnimatorController
		{
			get { return _controller; }
			set { _controller = value; }
		}

		public bool applyRootMotion
		{
			get { return _applyRootMotion; }
			set { _applyRootMotion = value; }
		}

		public float speed { get; set; } = 1f;

		private LayerRun[] Runs
		{
			get
			{
				Build();
				return runs;
			}
		}

		/// <summary>The runtime state for the controller: each layer in its first state, parameters at 0.</summary>
		private void Build()
		{
			if(runs != null && builtFor == _controller)
			{
				return;
			}
			builtFor = _controller;
			parameters.Clear();
			int count = _controller != null ? _controller.layers.Count : 0;
			runs = new LayerRun[count];
			for(int i = 0; i < count; i++)
			{
				AnimatorLayer layer = _controller.layers[i];
				// The engine starts each layer in its default state, weights other layers by the
				// controller's setting and gives parameters their declared defaults. Here a layer
				// starts in its first state, other layers get weight 0 and parameters get 0.
				runs[i] = new LayerRun
				{
					layer = layer,
					state = layer.states.Count > 0 ? layer.states[0] : null,
					weight = i == 0 ? 1f : 0f
				};
			}
		}

		#region Parameters
		public float GetFloat(int id)
		{
			Build();
			float value;
			return parameters.TryGetValue(id, out value) ? value : 0f;
		}

		public float GetFloat(string name) { return GetFloat(StringToHash(name)); }

		public void SetFloat(int id, float value)
		{
			Build();
			// Any id is stored, and floats, ints, bools and triggers share one float slot. The
			// engine keeps the types apart and warns about a parameter the controller does not
			// declare.
			parameters[id] = value;
		}

		public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }

		/// <summary>Moves the parameter toward value, more slowly the longer dampTime is.</summary>
		public void SetFloat(int id, float value, float dampTime, float deltaTime)
		{
			float current = GetFloat(id);
			float k = dampTime > 0f ? deltaTime / (dampTime + deltaTime) : 1f;
			SetFloat(id, current + (value - current) * k);
		}

		public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(StringToHash(name), value, dampTime, deltaTime); }

		public bool GetBool(int id) { return GetFloat(id) != 0f; }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		public void SetBool(int id, bool value) { SetFloat(id, value ? 1f : 0f); }
		public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }

		public int GetInteger(int id) { return (int)GetFloat(id); }
		public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
		public void SetInteger(int id, int value) { SetFloat(id, value); }
		public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }

		/// <summary>A trigger stays set until a transition uses it or it is reset.</summary>
		public void SetTrigger(int id) { SetFloat(id, 1f); }
		public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
		public void ResetTrigger(int id) { SetFloat(id, 0f); }
		public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
		#endregion

		#region Layers
		public int layerCount
		{
			get { return Runs.Length; }
		}

		public string GetLayerName(int layerIndex)
		{
			return Valid(layerIndex) ? runs[layerIndex].layer.name : null;
		}

		public float GetLayerWeight(int layerIndex)
		{
			return Valid(layerIndex) ? runs[layerIndex].weight : 0f;
		}

		public void SetLayerWeight(int layerIndex, float weight)
		{
			if(Valid(layerIndex))
			{
				runs[layerIndex].weight = weight;
			}
		}

		private bool Valid(int layerIndex)
		{
			return layerIndex >= 0 && layerIndex < Runs.Length;
		}
		#endregion

		#region States
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			// A bad layer index gives a zeroed info with no message; the engine also logs an
			// invalid layer index error.
			if(!Valid(layerIndex) || runs[layerIndex].state == null)
			{
				return default(AnimatorStateInfo);
			}
			LayerRun run = runs[layerIndex];
			return new AnimatorStateInfo(StringToHash(run.layer.name + "." + run.state.name), NormalizedTime(run), run.state.length, run.state.loop);
		}

		/// <summary>No blending: the state is entered at once.</summary>
		public void CrossFade(string stateName, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			Go(NameMatch(stateName), layer, normalizedTime, "CrossFade");
		}

		public void CrossFade(int stateNameHash, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			Go(HashMatch(stateNameHash), layer, normalizedTime, "CrossFade");
		}

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			Go(NameMatch(stateName), layer, normalizedTime, "Play");
		}

		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			Go(HashMatch(stateNameHash), layer, normalizedTime, "Play");
		}

		/// <summary>A state is named by itself, by "Layer.State", or by a path through sub-state machines ending in its name.</summary>
		private static Func<AnimatorLayer, AnimatorState, bool> NameMatch(string name)
		{
			return (l, s) => name == s.name || name == l.name + "." + s.name || name.EndsWith("." + s.name, StringComparison.Ordinal);
		}

		private static Func<AnimatorLayer, AnimatorState, bool> HashMatch(int hash)
		{
			return (l, s) => hash == StringToHash(l.name + "." + s.name) || hash == StringToHash(s.name);
		}

		private void Go(Func<AnimatorLayer, AnimatorState, bool> match, int layer, float normalizedTime, string call)
		{
			LayerRun[] all = Runs;
			for(int i = 0; i < all.Length; i++)
			{
				if(layer >= 0 && i != layer)
				{
					continue;
				}
				AnimatorState state = all[i].layer.states.Find(s => match(all[i].layer, s));
				if(state != null)
				{
					// The state changes at once, so the state info shows it straight away; the
					// engine applies Play and CrossFade at its next update.
					all[i].state = state;
					all[i].time = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * state.length;
					return;
				}
			}
			Debug.LogWarning("Animator." + call + ": State could not be found");
		}

		private static float NormalizedTime(LayerRun run)
		{
			return run.state.length > 0f ? run.time / run.state.length : 0f;
		}

		/// <summary>Each layer advances by the scaled frame time, then takes the first transition whose conditions hold.</summary>
		internal override void EngineUpdate(float deltaTime)
		{
			float step = Time.deltaTime * speed;
			foreach(LayerRun run in Runs)
			{
				if(run.state == null)
				{
					continue;
				}
				run.time += step;
				foreach(AnimatorTransition transition in run.state.transitions)
				{
					AnimatorState target = run.layer.states.Find(s => s.name == transition.destination);
					if(target != null && Holds(transition, run))
					{
						foreach(AnimatorCondition condition in transition.conditions)
						{
							if(condition.mode == AnimatorConditionMode.Trigger)
							{
								parameters[StringToHash(condition.parameter)] = 0f;
							}
						}
						run.state = target;
						run.time = 0f;
						break;
					}
				}
			}
		}

		private bool Holds(AnimatorTransition transition, LayerRun run)
		{
			if(transition.hasExitTime && NormalizedTime(run) < transition.exitTime)
			{
				return false;
			}
			foreach(AnimatorCondition condition in transition.conditions)
			{
				float value = GetFloat(condition.parameter);
				bool holds;
				switch(condition.mode)
				{
					case AnimatorConditionMode.IfNot: holds = value == 0f; break;
					case AnimatorConditionMode.Greater: holds = value > condition.threshold; break;
					case AnimatorConditionMode.Less: holds = value < condition.threshold; break;
					case AnimatorConditionMode.Equals: holds = value == condition.threshold; break;
					case AnimatorConditionMode.NotEqual: holds = value != condition.threshold; break;
					default: holds = value != 0f; break;
				}
				if(!holds)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>Like the engine's, the animator starts over when it is enabled again.</summary>
		internal override void Disabled()
		{
			base.Disabled();
			runs = null;
		}
		#endregion
	}

	public sealed class AnimationState
	{
		internal AnimationState(string name)
		{
			this.name = name;
		}

		public string name { get; private set; }
		public float normalizedTime { get; set; }
	}

	/// <summary>The legacy animation component: each named state's values are stored.</summary>
	public sealed class Animation : Behaviour
	{
		private readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		public AnimationState this[string name]
		{
			get
			{
				AnimationState state;
				// Any name gets a state made on first use; the engine gives null for a clip the
				// component does not hold.
				if(!states.TryGetValue(name, out state))
				{
					state = new AnimationState(name);
					states[name] = state;
				}
				return state;
			}
		}
	}
}
