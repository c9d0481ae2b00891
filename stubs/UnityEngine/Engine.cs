// Stand-in for the engine itself: the host calls (frame loop, scenes, assets, injected input, quit) for the example and tests.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Engine
	{
		private static readonly List<GameObject> objects = new List<GameObject>();
		private static readonly List<Behaviour> pendingStart = new List<Behaviour>();
		private static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		private static readonly List<string> sceneOrder = new List<string>();
		private static List<GameObject> building;
		private static string pendingLevel;
		private static AsyncOperation pendingOperation;
		private static float fixedAccumulator;
		internal static int fixedSteps;

		/// <summary>The fixed length of a frame, in seconds.</summary>
		public static float frameStep = 1f / 60f;
		/// <summary>Whether Debug.Log* print to standard output.</summary>
		public static bool printLog = true;
		/// <summary>Exceptions thrown by scripts, logged and kept as the engine does.</summary>
		public static readonly List<Exception> exceptions = new List<Exception>();

		#region Objects
		internal static void Register(GameObject go)
		{
			objects.Add(go);
			if(building != null)
			{
				go.asleep = true;
				building.Add(go);
			}
		}

		internal static void Unregister(GameObject go)
		{
			objects.Remove(go);
		}

		/// <summary>The live scene objects, in creation order.</summary>
		internal static List<GameObject> SceneObjects()
		{
			List<GameObject> live = new List<GameObject>();
			foreach(GameObject go in objects)
			{
				if(go.Live)
				{
					live.Add(go);
				}
			}
			return live;
		}

		internal static void QueueStart(Behaviour behaviour)
		{
			if(behaviour is MonoBehaviour mb && !mb.started && !pendingStart.Contains(behaviour))
			{
				pendingStart.Add(behaviour);
			}
		}

		internal static void Track(Coroutine coroutine)
		{
			if(!coroutines.Contains(coroutine))
			{
				coroutines.Add(coroutine);
			}
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		internal static void ReportException(Exception e)
		{
			exceptions.Add(e);
			Debug.LogException(e);
		}

		/// <summary>
		/// Runs a scene-building action: the objects it creates wake (Awake, OnEnable) only when it
		/// returns, with the field values it gave them, as a loaded scene does.
		/// </summary>
		public static void Build(Action build)
		{
			List<GameObject> outer = building;
			List<GameObject> created = new List<GameObject>();
			building = created;
			try
			{
				build();
			}
			finally
			{
				building = outer;
			}
			foreach(GameObject go in created)
			{
				go.asleep = false;
			}
			foreach(GameObject go in created)
			{
				Transform parent = go.transform.parent;
				if(!go.destroyed && (parent == null || !created.Contains(parent.gameObject)) && go.Live)
				{
					go.Activate();
				}
			}
		}

		/// <summary>
		/// Makes an object an asset (a prefab or a registered resource): no lifecycle, not found by Find*.
		/// </summary>
		public static T MakeAsset<T>(T obj) where T : Object
		{
			GameObject go = obj as GameObject ?? (obj is Component c ? c.gameObject : null);
			if(go != null)
			{
				go.transform.root.gameObject.isAsset = true;
			}
			return obj;
		}

		public static void RegisterResource(string name, Object asset)
		{
			Resources.assets[name] = MakeAsset(asset);
		}

		public static void RegisterScene(string name, Action build)
		{
			if(!scenes.ContainsKey(name))
			{
				sceneOrder.Add(name);
			}
			scenes[name] = build;
		}

		/// <summary>Loads a registered scene now.</summary>
		public static void LoadScene(string name)
		{
			foreach(GameObject go in objects.ToArray())
			{
				// Assets (prefabs, registered resources) outlive the scene that made them.
				if(!go.destroyed && go.transform.parent == null && !go.dontDestroyOnLoad && !go.isAsset)
				{
					go.DestroyNow();
				}
			}
			Action build;
			if(!scenes.TryGetValue(name, out build))
			{
				Debug.LogError("Level '" + name + "' could not be loaded");
				return;
			}
			Application.loadedLevelName = name;
			Application.loadedLevel = sceneOrder.IndexOf(name);
			Build(build);
			foreach(GameObject go in SceneObjects())
			{
				foreach(Component c in go.components.ToArray())
				{
					if(c is MonoBehaviour)
					{
						Messages.Invoke(c, "OnLevelWasLoaded", new object[] { Application.loadedLevel });
					}
				}
			}
		}

		internal static void RequestLevel(string name, AsyncOperation operation)
		{
			pendingLevel = name;
			pendingOperation = operation;
		}
		#endregion

		#region Frames
		/// <summary>Runs one frame.</summary>
		public static void Step()
		{
			Time.frameCount++;
			Time.realtimeSinceStartup += frameStep;
			Time.deltaTime = frameStep * Time.timeScale;
			Time.time += Time.deltaTime;

			foreach(Behaviour b in pendingStart.ToArray())
			{
				pendingStart.Remove(b);
				MonoBehaviour mb = (MonoBehaviour)b;
				if(!mb.started && !mb.destroyed && mb.enabled && mb.gameObject.Live)
				{
					mb.started = true;
					Messages.Invoke(mb, "Start", null, r => { if(r is System.Collections.IEnumerator routine) { mb.StartCoroutine(routine); } });
				}
			}

			fixedAccumulator += Time.deltaTime;
			while(fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
			{
				fixedAccumulator -= Time.fixedDeltaTime;
				fixedSteps++;
				Send("FixedUpdate");
				foreach(Component c in LiveComponents())
				{
					c.EngineFixedUpdate(Time.fixedDeltaTime);
				}
				ResumeCoroutines(CoroutinePhase.Fixed);
			}

			Send("Update");
			ResumeCoroutines(CoroutinePhase.Update);
			foreach(Component c in LiveComponents())
			{
				c.EngineUpdate(frameStep);
			}
			Send("LateUpdate");

			foreach(Camera camera in Object.FindObjectsOfType<Camera>())
			{
				if(camera.enabled)
				{
					foreach(string message in new string[] { "OnPreCull", "OnPreRender", "OnPostRender" })
					{
						foreach(Component c in camera.gameObject.components.ToArray())
						{
							if(c is MonoBehaviour mb && mb.enabled)
							{
								Messages.Invoke(c, message, null);
							}
						}
					}
				}
			}

			ResumeCoroutines(CoroutinePhase.EndOfFrame);
			Input.EndFrame();

			foreach(KeyValuePair<Object, float> pair in destroyQueue.ToArray())
			{
				if(pair.Value <= Time.time)
				{
					destroyQueue.Remove(pair);
					Object.DestroyImmediate(pair.Key);
				}
			}

			if(pendingOperation != null && !pendingOperation.isDone)
			{
				pendingOperation.progress = Mathf.Min(0.9f, pendingOperation.progress + 0.05f);
			}
			if(pendingLevel != null && (pendingOperation == null || (pendingOperation.progress >= 0.9f && pendingOperation.allowSceneActivation)))
			{
				string level = pendingLevel;
				AsyncOperation operation = pendingOperation;
				pendingLevel = null;
				pendingOperation = null;
				LoadScene(level);
				if(operation != null)
				{
					operation.progress = 1f;
					operation.isDone = true;
				}
			}
		}

		/// <summary>Runs frames for the given time.</summary>
		public static void Run(float seconds)
		{
			int frames = Mathf.CeilToInt(seconds / frameStep - 0.001f);
			for(int i = 0; i < frames; i++)
			{
				Step();
			}
		}

		private static void Send(string message)
		{
			foreach(GameObject go in SceneObjects())
			{
				foreach(Component c in go.components.ToArray())
				{
					if(c is MonoBehaviour mb && mb.started && mb.enabled && !mb.destroyed && go.Live)
					{
						Messages.Invoke(mb, message, null);
					}
				}
			}
		}

		private static List<Component> LiveComponents()
		{
			List<Component> live = new List<Component>();
			foreach(GameObject go in SceneObjects())
			{
				foreach(Component c in go.components)
				{
					if(c.IsEnabled && !c.destroyed)
					{
						live.Add(c);
					}
				}
			}
			return live;
		}

		private static void ResumeCoroutines(CoroutinePhase phase)
		{
			foreach(Coroutine c in coroutines.ToArray())
			{
				if(c.done)
				{
					coroutines.Remove(c);
				}
				else if(c.Ready(phase))
				{
					coroutines.Remove(c);
					c.Step();
				}
			}
		}
		#endregion

		#region Input
		public static void SetScreen(int width, int height)
		{
			Screen.width = width;
			Screen.height = height;
		}

		/// <summary>The touches the device reports from the next frame on.</summary>
		public static void SetTouches(params Touch[] touches)
		{
			Input.currentTouches = touches;
		}

		/// <summary>Holds or releases a key; the press or release shows for one frame.</summary>
		public static void SetKey(KeyCode key, bool held)
		{
			if(held ? Input.keys.Add(key) : Input.keys.Remove(key))
			{
				(held ? Input.keysDown : Input.keysUp).Add(key);
			}
		}

		public static void SetButton(string name, bool held)
		{
			if(held ? Input.buttons.Add(name) : Input.buttons.Remove(name))
			{
				(held ? Input.buttonsDown : Input.buttonsUp).Add(name);
			}
		}

		public static void SetAxis(string name, float value)
		{
			Input.axes[name] = value;
		}

		public static void SetMousePosition(Vector3 position)
		{
			Input.mousePosition = position;
		}

		/// <summary>The UI kit's press and click on an object, as its camera sends them.</summary>
		public static void Click(GameObject target)
		{
			target.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			target.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>Raises a physics callback (OnTriggerEnter, OnCollisionEnter...) on an object's scripts.</summary>
		public static void Raise(GameObject target, string message, object argument)
		{
			foreach(Component c in target.components.ToArray())
			{
				if(c is MonoBehaviour mb && mb.enabled)
				{
					Messages.Invoke(c, message, new object[] { argument });
				}
			}
		}
		#endregion

		#region Session
		/// <summary>Quits as the engine does: OnApplicationQuit, then every object destroyed, then preferences saved.</summary>
		public static void Quit()
		{
			foreach(GameObject go in SceneObjects())
			{
				foreach(Component c in go.components.ToArray())
				{
					if(c is MonoBehaviour)
					{
						Messages.Invoke(c, "OnApplicationQuit", null);
					}
				}
			}
			foreach(GameObject go in objects.ToArray())
			{
				if(!go.destroyed && go.transform.parent == null)
				{
					go.DestroyNow();
				}
			}
			PlayerPrefs.Save();
		}

		/// <summary>Starts over as a new process: destroys the live objects, forgets every other object (they read as destroyed), scene, asset, preference and input state, and the clock and random sequence start again; PlayerPrefs kept in the given file, or in memory.</summary>
		public static void Reset(string prefsPath = null)
		{
			// Live objects go as a scene unload takes them (OnDisable, OnDestroy), which may leave new ones.
			for(List<GameObject> live = SceneObjects(); live.Count > 0; live = SceneObjects())
			{
				foreach(GameObject go in live)
				{
					go.transform.root.gameObject.DestroyNow();
				}
			}
			foreach(GameObject go in objects)
			{
				go.destroyed = true;
				foreach(Component c in go.components)
				{
					c.destroyed = true;
				}
			}
			objects.Clear();
			pendingStart.Clear();
			coroutines.Clear();
			destroyQueue.Clear();
			scenes.Clear();
			sceneOrder.Clear();
			exceptions.Clear();
			building = null;
			pendingLevel = null;
			pendingOperation = null;
			fixedAccumulator = 0f;
			Resources.assets.Clear();
			PlayerPrefs.Load(prefsPath);
			Input.currentTouches = new Touch[0];
			Input.keys.Clear();
			Input.buttons.Clear();
			Input.axes.Clear();
			Input.EndFrame();
			Input.mousePosition = Vector3.zero;
			Application.logCallback = null;
			Application.loadedLevelName = "";
			Time.timeScale = 1f;
			Time.fixedDeltaTime = 0.02f;
			Time.time = Time.deltaTime = Time.realtimeSinceStartup = 0f;
			Time.frameCount = 0;
			Random.seed = 0;
			printLog = true;
			Screen.lockCursor = false;
			AudioListener.volume = 1f;
			RenderSettings.Reset();
			Physics.gravity = new Vector3(0f, -9.81f, 0f);
		}
		#endregion
	}
}
