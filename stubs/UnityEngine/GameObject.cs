// Stand-in for the engine's scripting API: game objects, their components and activation.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool dontDestroyOnLoad;
		internal bool isAsset;
		internal bool asleep;
		private Transform _transform;

		public bool activeSelf { get; internal set; } = true;
		/// <summary>
		/// Any int is stored here; Unity accepts only layers 0 to 31 and logs an error for others.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is kept as the tag in this stub; Unity throws when the tag is not defined in
		/// the project.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, true)
		{
		}

		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach(Type type in components)
			{
				AddComponent(type);
			}
		}

		internal GameObject(string name, bool register)
		{
			this.name = name;
			_transform = new Transform();
			_transform.gameObject = this;
			this.components.Add(_transform);
			if(register)
			{
				Engine.Register(this);
			}
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public Transform transform
		{
			get { return _transform; }
		}

		public bool activeInHierarchy
		{
			get
			{
				for(Transform t = _transform; t != null; t = t.parent)
				{
					if(!t.gameObject.activeSelf)
					{
						return false;
					}
				}
				return !destroyed;
			}
		}

		/// <summary>
		/// True when lifecycle messages run: a live scene object, active in the hierarchy.
		/// </summary>
		internal bool Live
		{
			get
			{
				for(Transform t = _transform; t != null; t = t.parent)
				{
					GameObject go = t.gameObject;
					if(!go.activeSelf || go.isAsset || go.asleep || go.destroyed)
					{
						return false;
					}
				}
				return true;
			}
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		public Light light { get { return GetComponent<Light>(); } }

		public void SetActive(bool value)
		{
			if(value == activeSelf)
			{
				return;
			}
			bool wasLive = Live;
			activeSelf = value;
			if(wasLive && !Live)
			{
				Deactivate();
			}
			else if(!wasLive && Live)
			{
				Activate();
			}
		}

		/// <summary>
		/// Awake and OnEnable on this object and its active children, as they become live.
		/// </summary>
		internal void Activate()
		{
			foreach(Component c in components.ToArray())
			{
				c.Wake();
			}
			foreach(Transform child in _transform.children.ToArray())
			{
				if(child.gameObject.activeSelf)
				{
					child.gameObject.Activate();
				}
			}
		}

		internal void Deactivate()
		{
			foreach(Transform child in _transform.children.ToArray())
			{
				if(child.gameObject.activeSelf)
				{
					child.gameObject.Deactivate();
				}
			}
			foreach(Component c in components.ToArray())
			{
				c.Sleep();
			}
		}

		#region Components
		public Component AddComponent(Type type)
		{
			foreach(RequireComponent require in type.GetCustomAttributes<RequireComponent>(true))
			{
				foreach(Type required in new Type[] { require.m_Type0, require.m_Type1, require.m_Type2 })
				{
					if(required != null && !required.IsAbstract && GetComponent(required) == null)
					{
						AddComponent(required);
					}
				}
			}
			if(type == typeof(Transform))
			{
				return _transform;
			}
			Component component = (Component)Clone.New(type);
			component.gameObject = this;
			Clone.FillNulls(component);
			components.Add(component);
			if(Live)
			{
				component.Wake();
			}
			return component;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach(Component c in components)
			{
				if(type.IsInstanceOfType(c) && !c.destroyed)
				{
					return c;
				}
			}
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach(Component c in components)
			{
				if(c.GetType().Name == type && !c.destroyed)
				{
					return c;
				}
			}
			return null;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component[] GetComponents(Type type)
		{
			return Collect(type, false, true).ToArray();
		}

		public T[] GetComponents<T>()
		{
			return (T[])(object)ToArray(Collect(typeof(T), false, true), typeof(T));
		}

		public Component GetComponentInChildren(Type type)
		{
			List<Component> found = Collect(type, true, false);
			return found.Count > 0 ? found[0] : null;
		}

		public T GetComponentInChildren<T>()
		{
			return (T)(object)GetComponentInChildren(typeof(T));
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			return Collect(type, true, includeInactive).ToArray();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return (T[])(object)ToArray(Collect(typeof(T), true, includeInactive), typeof(T));
		}

		public T GetComponentInParent<T>()
		{
			for(Transform t = _transform; t != null; t = t.parent)
			{
				Component c = t.gameObject.GetComponent(typeof(T));
				if(c != null)
				{
					return (T)(object)c;
				}
			}
			return default(T);
		}

		private List<Component> Collect(Type type, bool children, bool includeInactive)
		{
			List<Component> found = new List<Component>();
			Collect(type, children, includeInactive, found);
			return found;
		}

		private void Collect(Type type, bool children, bool includeInactive, List<Component> found)
		{
			if(!includeInactive && !activeInHierarchy)
			{
				return;
			}
			foreach(Component c in components)
			{
				if(type.IsInstanceOfType(c) && !c.destroyed)
				{
					found.Add(c);
				}
			}
			if(children)
			{
				foreach(Transform child in _transform.children)
				{
					child.gameObject.Collect(type, true, includeInactive, found);
				}
			}
		}

		private static object ToArray(List<Component> found, Type type)
		{
			Array array = Array.CreateInstance(type, found.Count);
			for(int i = 0; i < found.Count; i++)
			{
				array.SetValue(found[i], i);
			}
			return array;
		}
		#endregion

		#region Messages
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			Deliver(methodName, value, options, new GameObject[] { this }, value != null);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			List<GameObject> targets = new List<GameObject>();
			foreach(Component t in Collect(typeof(Transform), true, false))
			{
				targets.Add(t.gameObject);
			}
			Deliver(methodName, parameter, options, targets, parameter != null);
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			BroadcastMessage(methodName, null, options);
		}

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			List<GameObject> targets = new List<GameObject>();
			for(Transform t = _transform; t != null; t = t.parent)
			{
				targets.Add(t.gameObject);
			}
			Deliver(methodName, value, options, targets, value != null);
		}

		public void SendMessageUpwards(string methodName, SendMessageOptions options)
		{
			SendMessageUpwards(methodName, null, options);
		}

		private static void Deliver(string methodName, object value, SendMessageOptions options, IList<GameObject> targets, bool hasValue)
		{
			bool received = false;
			foreach(GameObject go in targets)
			{
				foreach(Component c in go.components.ToArray())
				{
					if(Messages.Invoke(c, methodName, hasValue ? new object[] { value } : null))
					{
						received = true;
					}
				}
			}
			if(!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}
		#endregion

		internal override void DestroyNow()
		{
			if(destroyed)
			{
				return;
			}
			bool wasLive = Live;
			foreach(Transform child in _transform.children.ToArray())
			{
				child.gameObject.DestroyNow();
			}
			// Every OnDisable runs while the object is whole, then every OnDestroy.
			Component[] all = components.ToArray();
			if(wasLive)
			{
				foreach(Component c in all)
				{
					c.Sleep();
				}
			}
			foreach(Component c in all)
			{
				c.Release();
			}
			_transform.SetParentRaw(null);
			destroyed = true;
			Engine.Unregister(this);
		}
	}

	/// <summary>
	/// Engine messages by name, found by reflection on private and inherited methods.
	/// </summary>
	internal static class Messages
	{
		private static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

		internal static MethodInfo Find(Type type, string name, int argCount)
		{
			MethodInfo[] methods;
			if(!cache.TryGetValue((type, name), out methods))
			{
				methods = new MethodInfo[2];
				for(Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					foreach(MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						int count = m.GetParameters().Length;
						if(m.Name == name && count < 2 && methods[count] == null && !m.IsGenericMethodDefinition)
						{
							methods[count] = m;
						}
					}
				}
				cache[(type, name)] = methods;
			}
			return argCount == 1 ? methods[1] ?? methods[0] : methods[0];
		}

		/// <summary>
		/// Calls the named method when the component has it; an exception is logged as the engine does.
		/// Returns whether there was a receiver.
		/// </summary>
		internal static bool Invoke(object target, string name, object[] args, Action<object> result = null)
		{
			MethodInfo m = Find(target.GetType(), name, args == null ? 0 : args.Length);
			if(m == null)
			{
				return false;
			}
			object[] pass = m.GetParameters().Length == 0 ? null : (args ?? new object[] { null });
			try
			{
				object returned = m.Invoke(target, pass);
				if(result != null)
				{
					result(returned);
				}
			}
			catch(TargetInvocationException e)
			{
				Engine.ReportException(e.InnerException);
			}
			catch(ArgumentException e)
			{
				Engine.ReportException(e);
			}
			return true;
		}
	}
}
