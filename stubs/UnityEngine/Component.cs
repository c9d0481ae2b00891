// Stand-in for the engine's scripting API: components, behaviours, scripts and script assets.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		internal bool awoken;

		public Transform transform
		{
			get { return gameObject.transform; }
		}

		public override string name
		{
			get { return gameObject != null ? gameObject.name : base.name; }
			set
			{
				if(gameObject != null)
				{
					gameObject.name = value;
				}
				base.name = value;
			}
		}

		public string tag
		{
			get { return gameObject.tag; }
			set { gameObject.tag = value; }
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public Light light { get { return GetComponent<Light>(); } }

		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public Component[] GetComponents(Type type) { return gameObject.GetComponents(type); }
		public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
		public Component GetComponentInChildren(Type type) { return gameObject.GetComponentInChildren(type); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return gameObject.GetComponentsInChildren(type, includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { gameObject.SendMessage(methodName, value, options); }
		public void SendMessage(string methodName, SendMessageOptions options) { gameObject.SendMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { gameObject.BroadcastMessage(methodName, parameter, options); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { gameObject.BroadcastMessage(methodName, options); }
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { gameObject.SendMessageUpwards(methodName, value, options); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { gameObject.SendMessageUpwards(methodName, options); }

		/// <summary>
		/// Called by the frame loop once a frame, after the scripts' Update, for every component of a
		/// live object (a behaviour only while enabled): engine components advance their own state here.
		/// </summary>
		internal virtual void EngineUpdate(float deltaTime)
		{
		}

		/// <summary>
		/// Called on each fixed step, after the scripts' FixedUpdate.
		/// </summary>
		internal virtual void EngineFixedUpdate(float fixedDeltaTime)
		{
		}

		internal virtual bool IsEnabled
		{
			get { return true; }
		}

		/// <summary>
		/// The object became live: Awake once, then OnEnable when enabled.
		/// </summary>
		internal virtual void Wake()
		{
			if(!awoken)
			{
				awoken = true;
				Messages.Invoke(this, "Awake", null);
			}
		}

		/// <summary>
		/// The object stops being live.
		/// </summary>
		internal virtual void Sleep()
		{
		}

		/// <summary>
		/// Destruction of the component: OnDestroy when it was awoken.
		/// </summary>
		internal virtual void Release()
		{
			if(destroyed)
			{
				return;
			}
			if(awoken)
			{
				Messages.Invoke(this, "OnDestroy", null);
			}
			destroyed = true;
		}

		internal override void DestroyNow()
		{
			if(destroyed)
			{
				return;
			}
			if(gameObject.Live)
			{
				Sleep();
			}
			Release();
			gameObject.components.Remove(this);
		}
	}

	public class Behaviour : Component
	{
		private bool _enabled = true;
		private bool onEnabled;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if(_enabled == value)
				{
					return;
				}
				_enabled = value;
				if(gameObject == null || !gameObject.Live || !awoken)
				{
					return;
				}
				if(value && !onEnabled)
				{
					Enabled();
				}
				else if(!value && onEnabled)
				{
					Disabled();
				}
			}
		}

		internal override bool IsEnabled
		{
			get { return _enabled; }
		}

		internal override void Wake()
		{
			base.Wake();
			if(gameObject.Live && _enabled && !destroyed && !onEnabled)
			{
				Enabled();
			}
		}

		internal override void Sleep()
		{
			if(onEnabled)
			{
				Disabled();
			}
		}

		internal virtual void Enabled()
		{
			onEnabled = true;
			Messages.Invoke(this, "OnEnable", null);
			Engine.QueueStart(this);
		}

		internal virtual void Disabled()
		{
			onEnabled = false;
			Messages.Invoke(this, "OnDisable", null);
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			// There is no check that the object is active; the engine refuses, with an error, to
			// start a coroutine on an inactive object.
			Coroutine coroutine = new Coroutine(this, routine);
			coroutines.Add(coroutine);
			coroutine.Step();
			return coroutine;
		}

		public void StopAllCoroutines()
		{
			foreach(Coroutine c in coroutines.ToArray())
			{
				c.Stop();
			}
		}

		internal override void Sleep()
		{
			base.Sleep();
			StopAllCoroutines();
		}

		internal override void Release()
		{
			StopAllCoroutines();
			base.Release();
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Clone.New(type);
			Clone.FillNulls(so);
			Messages.Invoke(so, "Awake", null);
			Messages.Invoke(so, "OnEnable", null);
			return so;
		}

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}
	}
}
