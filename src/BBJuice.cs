using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A class for manipulating an object's transform animations between given start and end values over a given time on the 
/// Unity render thread, asynchronously. 
/// </summary>
public class BBJuice : MonoBehaviour
{
    /// <summary>
    /// A delegate for JuiceHalt functions.
    /// </summary>
	public delegate bool JuiceHalt();

    /// <summary>
    /// A delegate for adding new time values to a juice function.
    /// </summary>
    public delegate void JuiceTime(ref float timeValue, float invDuration);

    /// <summary>
    /// A delegate for tweening values between 0 and 1.
    /// </summary>
    /// <param name="alphaValue">The current alpha value</param>
    public delegate float JuiceTween(ref float alphaValue);

    /// <summary>
    /// A delegate for calculating the delay for juice functions.
    /// </summary>
    public delegate YieldInstruction JuiceWait();

    /// <summary>
    /// A delegate for functions that share the same footprint as juice functions.
    /// </summary>
    public delegate void JuiceFunction(float alphaValue);

    /// <summary>
    /// A delegate for juice function callbacks.
    /// </summary>
    public delegate void JuiceCallback(object juiceObject);
	
	/// <summary>
	/// A single instance of BBJuice, so that coroutines can be run without the caller worrying about managing where they live.
	/// </summary>
	private static BBJuice instance;

    /// <summary>
    /// If juices are dispatched before the BBJuice instance has Started, then they are stored until the BBJuice instance has
    /// started up. 
    /// </summary>
    public static List<JuiceLog> loggedJuices;

    /// <summary>
    /// As the name implies, all current juices.
    /// </summary>
    public List<BBJuiceInstance> juices;

    /// <summary>
    /// Pre-defined curves that can be set-up in the editor and applied at runtime.
    /// </summary>
    public List<BBCurve> curves;

    /// <summary>
    /// A simple class for storing juices when they are invoked, if the BBJuice instance is not yet able to process juices
    /// </summary>
    public class JuiceLog
    {
        /// <summary>
        /// Holds the arguments of a juice requested before the instance started; Start replays them
        /// unchanged.
        /// </summary>
        public object juiceObject;
        public JuiceFunction juice;
        public float duration;
        public BBJuiceOptions options;

        public JuiceLog(object juiceObject, JuiceFunction juice, float duration, BBJuiceOptions options)
        {
            this.juiceObject = juiceObject;
            this.juice = juice;
            this.duration = duration;
            this.options = options;
        }
    }

    /// <summary>
    /// Instruction for BBJuice that a juice should be Running, Paused, Stopped or Skipped.
    /// </summary>
    public class BBJuiceInstance
    {
        public enum State
        {
            Running,
            Paused,
            Stopped,
            Skipped
        }

        /// <summary>
        /// One entry per registered juice. The static Stop and Skip calls change juiceState, and
        /// the owning coroutine acts on it at its next resume.
        /// </summary>
        public object juiceObject;
        /// <summary>
        /// The raw progress from 0 to 1, before tweening, updated on each running tick.
        /// </summary>
        public float juiceValue;
        public BBJuice.JuiceFunction juice;
        public State juiceState;
        public string identifier;

        public BBJuiceInstance(object juiceObject, JuiceFunction juice)
        {
            this.juiceObject = juiceObject;
            this.juice = juice;
            this.juiceState = State.Running;
            this.juiceValue = 0f;
        }
    }

    /// <summary>
    /// Obtains a predefined tween curve by name that has been created using the 
    /// BBJuice Window in the editor and stored with the BBJuice instance.
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public static AnimationCurve GetCurve(string name)
    {
        // This reads the field, not Instance, so asking for a curve never creates the BBJuice
        // object. A missing instance, a missing list or an unknown name all fall back to a linear
        // 0 to 1 curve. With duplicate names, the first one wins.
        if (instance != null && instance.curves != null)
        {
            BBCurve curve = instance.curves.Find((c) => 
            {
                return c.name == name;
            });
            
            if (curve != null)
            {
                return curve.curve;
            }
        }
        
        return AnimationCurve.Linear(0f, 0f, 1f, 1f);
    }

    /// <summary>
    /// Set to default to a timeFunction that uses the equivalent of time since level load
    /// </summary>
    public static BBJuice.JuiceTime DefaultTimeDelta = TimeDelta;

	/// <summary>
	/// A means to access the BBJuice instance. BBJuice will keep itself alive while there are active juices. 
	/// </summary>
	public static BBJuice Instance
	{
		get
		{
            // Outside play mode, and once the application is quitting, no instance is found or
            // created. Every wrapper that checks Instance then returns null.
            if ((Application.isEditor && !Application.isPlaying) || !Application.isPlaying || appClosing)
            {
                return null;
            }

		    if (instance == null)
			{
                // A BBJuice already placed in the scene is reused before a new one is made.
                instance = FindObjectOfType(typeof(BBJuice)) as BBJuice;

                if (instance == null)
                {
                    // Creating the GameObject with the component type runs BBJuice's Awake
                    // immediately, which also assigns instance.
                    GameObject newInstance = new GameObject("BBJuice", typeof(BBJuice));
                    instance = newInstance.GetComponent<BBJuice>();
                }
			}

			// These warnings only report the problem. An inactive instance is still returned, and
			// coroutines cannot be started on an inactive GameObject.
			if (instance == null)
			{
				Debug.LogWarning ("Cannot find or create a BBJuice instance");
			}
			else if (instance.gameObject.activeSelf == false)
			{
				Debug.LogWarning ("BBJuice Instance has been deactivated, BBJuice functions won't run");
			}
			else if (instance.gameObject.activeInHierarchy == false)
			{
				Debug.LogWarning ("BBJuice Instance is attached to a parent gameObject that has been deactivated, BBJuice functions won't run");
			}
			
			return instance;
		}
	}
	
	/// <summary>
	/// Validate BBJuice in case there are issues creating a new instance or running on a deactivated game object.
	/// </summary>
	public static void Validate()
	{
		// Reading Instance can itself create the BBJuice object, so calling this early makes it
		// exist before any juice is requested.
		if (Instance == null)
		{
			Debug.Log("Error validating BBJuice");
		}
		else if (Instance.gameObject.activeInHierarchy == false)
		{
			Debug.Log("Error validating BBJuice");
		}
	}

    /// <summary>
    /// Called when the application is closing, so that the BBJuice singleton can shut itself down.
    /// </summary> 
    private static bool appClosing = false;
    private void OnApplicationQuit()
    {
        // This is static, so it outlives the instance during shutdown. Instance checks it so that
        // no new object is created then.
        appClosing = true;
    }

    /// <summary>
    /// Obtains the tween function that matches the given tween type.
    /// </summary>
    public static JuiceTween GetTween(BBTweenType tweenType)
    {
        // Quad, Cubic and Quart map to their In curves. Any value not listed falls back to linear.
        switch (tweenType)
        {
            case BBTweenType.Linear:
                return BBJuice.TweenLinear;
            case BBTweenType.SmoothStep:
                return BBJuice.TweenSmoothStep;
            case BBTweenType.Quad:
                return BBJuice.TweenQuadIn;
            case BBTweenType.Cubic:
                return BBJuice.TweenCubicIn;
            case BBTweenType.Quart:
                return BBJuice.TweenQuartIn;
            case BBTweenType.BackIn:
                return BBJuice.TweenBackIn;
            case BBTweenType.BackOut:
                return BBJuice.TweenBackOut;
            case BBTweenType.BackInOut:
                return BBJuice.TweenBackInOut;
            case BBTweenType.BounceOut:
                return BBJuice.TweenBounceOut;
            case BBTweenType.BounceIn:
                return BBJuice.TweenBounceIn;
            case BBTweenType.BounceInOut:
                return BBJuice.TweenBounceInOut;
            case BBTweenType.CircIn:
                return BBJuice.TweenCircIn;
            case BBTweenType.CircOut:
                return BBJuice.TweenCircOut;
            case BBTweenType.CircInOut:
                return BBJuice.TweenCircInOut;
            case BBTweenType.CubicIn:
                return BBJuice.TweenCubicIn;
            case BBTweenType.CubicOut:
                return BBJuice.TweenCubicOut;
            case BBTweenType.CubicInOut:
                return BBJuice.TweenCubicInOut;
            case BBTweenType.ElasticIn:
                return BBJuice.TweenElasticIn;
            case BBTweenType.ElasticOut:
                return BBJuice.TweenElasticOut;
            case BBTweenType.ElasticInOut:
                return BBJuice.TweenElasticInOut;
            case BBTweenType.ExpoIn:
                return BBJuice.TweenExpoIn;
            case BBTweenType.ExpoOut:
                return BBJuice.TweenExpoOut;
            case BBTweenType.ExpoInOut:
                return BBJuice.TweenExpoInOut;
            case BBTweenType.QuadIn:
                return BBJuice.TweenQuadIn;
            case BBTweenType.QuadOut:
                return BBJuice.TweenQuadOut;
            case BBTweenType.QuadInOut:
                return BBJuice.TweenQuadInOut;
            case BBTweenType.QuartIn:
                return BBJuice.TweenQuartIn;
            case BBTweenType.QuartOut:
                return BBJuice.TweenQuartOut;
            case BBTweenType.QuartInOut:
                return BBJuice.TweenQuartInOut;
            case BBTweenType.QuintIn:
                return BBJuice.TweenQuintIn;
            case BBTweenType.QuintOut:
                return BBJuice.TweenQuintOut;
            case BBTweenType.QuintInOut:
                return BBJuice.TweenQuintInOut;
            case BBTweenType.SineIn:
                return BBJuice.TweenSineIn;
            case BBTweenType.SineOut:
                return BBJuice.TweenSineOut;
            case BBTweenType.SineInOut:
                return BBJuice.TweenSineInOut;
        }

        return BBJuice.TweenLinear;
    }
	
	/// <summary>
	/// This is called when a BBJuice instance starts up. In the interim
	/// before initialization logged juices will be passed to our instance.
	/// </summary>
	void Awake()
	{
		// Only the first instance claims the singleton. Another BBJuice keeps its own juice list
		// but is not reached by the static helpers.
		if (instance == null)
		{
			instance = this;
		}
		
		Validate ();

        if (juices == null)
        {
            juices = new List<BBJuiceInstance>();
        }

        // From here on, JuiceCoroutine on this instance runs directly instead of queuing.
        started = true;
    }
    private bool started;
	
	/// <summary>
	/// This is called when a BBJuice instance starts up, if any juices have been dispatched they will be run here.
	/// </summary>
	void Start()
	{
        // loggedJuices is static, so whichever instance starts first replays the whole queue. It
        // then clears the queue so nothing runs twice.
        if (loggedJuices != null)
        {
            loggedJuices.ForEach((l) =>
            {
                StartCoroutine(JuiceCoroutine(l.juiceObject, l.juice, l.duration, l.options));
            });

            loggedJuices.Clear();
        }
	}

    /// <summary>
    /// A series of options to modify the incoming juices.
    /// </summary>
    public static BBJuiceOptions Options
    {
        get
        {
            // A new options object is returned on every read, so settings from one call never
            // carry into another.
            return new BBJuiceOptions();
        }
    }

    /// <summary>
    /// Begin a Juice modification that takes a float alpha parameter (0-1). 
    /// </summary>
    /// <param name="juiceObject">
    /// A reference to an object to store this juice's hash - contains logic to stop all juices of a certain type
    /// on the juiceObject.
    /// </param>
    /// <param name="juice">
    /// A juice function delegate - this can be a reference to a custom centralised function - or an in-line lambda expression, which are both supported by this code.
    /// </param>
    /// <param name="duration">
    /// The time it takes for this juice to complete.
    /// </param>
	public static Coroutine Juice(object juiceObject, JuiceFunction juice, float duration)
	{
        if (Instance == null)
        {
            return null;
        }

		// This overload tags the juice "juice", the same default the options overload uses below.
		return Instance.StartCoroutine(Instance.JuiceCoroutine(juiceObject, juice, duration, Options.Identifier("juice")));
	}

    /// <summary>
    /// Begin a Juice modification that takes a float alpha parameter (0-1). 
    /// </summary>
    /// <param name="juiceObject">
    /// A reference to an object to store this juice's hash - contains logic to stop all juices of a certain type
    /// on the juiceObject.
    /// </param>
    /// <param name="juice">
    /// A juice function delegate - this can be a reference to a custom centralised function - or an in-line lambda expression, which are both supported by this code.
    /// </param>
    /// <param name="duration">
    /// The time it takes for this juice to complete.
    /// </param>
    /// <param name="options">
    /// BBJuice Options that consists of various parameters which will modify how the juice function and its callbacks operates.
    /// </param>
    /// <remarks>
    /// The default logical identifier is 'juice', this just lets us be able to stop all juices start by a similar identifier in one call. 
    /// </remarks>
	public static Coroutine Juice(object juiceObject, JuiceFunction juice, float duration, BBJuiceOptions options)
	{
        if (Instance == null)
        {
            return null;
        }

        // An empty identifier becomes "juice", so StopAll(obj, "juice") reaches juices from both
        // overloads.
        if (string.IsNullOrEmpty(options.identifier))
        {
            options.Identifier("juice");
        }

		return Instance.StartCoroutine(Instance.JuiceCoroutine(juiceObject, juice, duration, options));
	}
	
	/// <summary>
	/// Whether any juice is running.
	/// </summary>
	public static bool IsJuicing()
	{
        if (Instance != null && Instance.juices != null)
        {
            // This counts every listed juice, paused ones too. A stopped or skipped juice is still
            // counted until its coroutine next resumes and removes it.
            return Instance.juices.Count > 0;
        }
        return false;
	}
	
	/// <summary>
	/// Whether any juices on the supplied juiceObject are running.
	/// </summary>
	/// <param name="juiceObject">
	/// A reference to the juice's hash - contains logic to stop all juices of a certain type
	/// on the juiceObject.
	/// </param>
	public static bool IsJuicing(object juiceObject)
	{
        if(Instance != null && Instance.juices != null)
        {
		    for(int i = 0; i < Instance.juices.Count; i++)
		    {
			    // juiceObject is typed object, so == here is reference identity, not Unity's
			    // destroyed-object check.
			    if (Instance.juices[i].juiceObject == juiceObject)
			    {
				    return true;
			    }
		    }
        }

		return false;
	}

	/// <summary>
	/// Whether any juices on the supplied juiceObject with the supplied identifier are running.
	/// </summary>
	/// <param name="juiceObject">
	/// A reference to the juice's hash - contains logic to stop all juices of a certain type
	/// on the juiceObject.
	/// </param>
	/// <param name="identifier">
	/// A string identifier to only stop juices of a certain logical type on the juiceObject.
	/// </param>
	public static bool IsJuicing(object juiceObject, string identifier)
	{
        if (Instance != null && Instance.juices != null)
        {
		    for(int i = 0; i < Instance.juices.Count; i++)
		    {
			    if (Instance.juices[i].juiceObject == juiceObject && Instance.juices[i].identifier == identifier)
			    {
				    return true;
			    }
		    }
        }

        return false;
	}
	
	/// <summary>
	/// Skips all of the juice animations, jumping the objects to their desired final state. Both callbackStart and callbackEnd are called.
	/// </summary>
	public static void SkipAll()
	{
        if (Instance.juices != null)
        {
		    Instance.juices.ForEach((s) =>
		    {
			    // This only marks the state; each coroutine acts on it at its next resume.
			    s.juiceState = BBJuiceInstance.State.Skipped; 
		    });
        }
	}
	
	/// <summary>
	/// Skips all of the juice animations on the supplied juiceObject, jumping the objects to their desired final state.
	/// </summary>
	/// <param name="juiceObject">
	/// A reference to the juice's hash - contains logic to stop all juices of a certain type
	/// on the juiceObject.
	/// </param>
	public static int SkipAll(object juiceObject)
	{
		int skippedCount = 0;
        if (Instance.juices != null)
        {
		    Instance.juices.ForEach((s) =>
		    {
			    if (s.juiceObject == juiceObject)
			    {
				    // The count includes juices already stopped or skipped but not yet removed.
				    s.juiceState = BBJuiceInstance.State.Skipped; skippedCount++;
			    }
		    });
        }

		return skippedCount;
	}
	
	/// <summary>
	/// Skips all of the juices on the supplied juiceObject with the supplied 
	/// identifier, jumping the objects to their desired final state.
	/// </summary>
	/// <param name="juiceObject">
	/// A reference to the juice's hash - contains logic to stop all juices of a certain type
	/// on the juiceObject.
	/// </param>
	/// <param name="identifier">
	/// A string identifier to only stop juices of a certain logical type on the juiceObject.
	/// </param>
	public static int SkipAll(object juiceObject, string identifier)
	{
		int skippedCount = 0;
        if (Instance.juices != null)
        {
		    Instance.juices.ForEach((s) =>
		    {
			    if (s.juiceObject == juiceObject && s.identifier == identifier)
			    {
				    s.juiceState = BBJuiceInstance.State.Skipped; skippedCount++;
			    }
		    });
        }

		return skippedCount;
	}
	
	/// <summary>
	/// Stops all of the juice animations without calling the juice callbacks.
	/// </summary>
	public static void StopAll()
	{
        if (Instance.juices != null)
        {
		    Instance.juices.ForEach((s) =>
		    {
			    // This only marks the state. Each coroutine removes itself at its next resume,
			    // without reaching its end value or callbacks.
			    s.juiceState = BBJuiceInstance.State.Stopped; 
		    });
        }
	}
	
	/// <summary>
	/// Stops all of the juice animations on the supplied juiceObject without calling the callbacks.
	/// </summary>
	/// <param name="juiceObject">
	/// A reference to the juice's hash - contains logic to stop all juices of a certain type
	/// on the juiceObject.
	/// </param>
	public static int StopAll(object juiceObject)
	{
		int stoppedCount = 0;

        if (Instance != null && Instance.juices != null)
        {
		    Instance.juices.ForEach((s) =>
		    {
			    if (s.juiceObject == juiceObject)
			    {
				    s.juiceState = BBJuiceInstance.State.Stopped; stoppedCount++;
			    }
		    });
        }
		
		return stoppedCount;
	}
	
	/// <summary>
	/// Stops all of the juices on the supplied juiceObject with the supplied identifier
	/// without calling the callbacks.
	/// </summary>
	/// <param name="juiceObject">
	/// A reference to the juice's hash - contains logic to stop all juices of a certain type
	/// on the juiceObject.
	/// </param>
	/// <param name="identifier">
	/// A string identifier to only stop juices of a certain logical type on the juiceObject.
	/// </param>
	public static int StopAll(object juiceObject, string identifier)
	{
		int stoppedCount = 0;

        if (Instance != null && Instance.juices != null)
        {
            Instance.juices.ForEach((s) =>
            {
                if (s.juiceObject == juiceObject && s.identifier == identifier)
                {
                    s.juiceState = BBJuiceInstance.State.Stopped; stoppedCount++;
                }
            });
		}
		
		return stoppedCount;
	}
    
	/// <summary>
	/// The simplest juice function - move an object from its current position to the specified position over a chosen time period with an ease in and ease out
	/// </summary>
	/// <param name="gameObject">
	/// A reference to the <see cref="GameObject"/> to be juiced.
	/// </param>
	/// <param name="positionOffset">
	/// A target position offset which will be added to the object's current position.
	/// </param>
	/// <param name="duration">
	/// The time it takes for this juice to complete.
	/// </param>
	public static Coroutine MoveBy(GameObject gameObject, Vector3 positionOffset, float duration)
	{
        if (Instance == null)
        {
            return null;
        }

		// Without options the move is in world space. Example: position (1, 2, 0) with offset (0,
		// 3, 0) moves to (1, 5, 0).
		Vector3 startPosition = gameObject.transform.position;
		Vector3 targetPosition = startPosition + positionOffset;
		return Instance.StartCoroutine(Instance.MoveCoroutine(gameObject, startPosition, targetPosition, duration, Options));
	}
	
	/// <summary>
	/// Move an object with a specified juice function - move an object from its current position to the specified position over a chosen time period with an ease in and ease out
	/// </summary>
	/// <param name="gameObject">
	/// A reference to the <see cref="GameObject"/> to be juiced.
	/// </param>
	/// <param name="positionOffset">
	/// A target position offset which will be added to the object's current position.
	/// </param>
	/// <param name="duration">
	/// The time it takes for this juice to complete.
	/// </param>
	/// <param name="options">
	/// BBJuice Options that consists of various parameters which will modify how the juice function and its callbacks operates.
	/// </param>
	public static Coroutine MoveBy(GameObject gameObject, Vector3 positionOffset, float duration, BBJuiceOptions options)
	{
        if (Instance == null)
        {
            return null;
        }

		Space space = options.space;
		// In Self space the offset is added to localPosition, so it is measured in the parent's
		// space.
		Vector3 startPosition = space == Space.Self ? gameObject.transform.localPosition : gameObject.transform.position;
		Vector3 targetPosition = startPosition + positionOffset;
		return Instance.StartCoroutine(Instance.MoveCoroutine(gameObject, startPosition, targetPosition, duration, options));
	}

	/// <summary>
	/// Juices the object's position from a start position to its current position.
	/// </summary>
	/// <param name="gameObject">
	/// A reference to the <see cref="GameObject"/> to be juiced.
	/// </param>
	/// <param name="startPosition">
	/// The start position.
	/// </param>
	/// <param name="duration">
	/// The time it takes for this juice to complete.
	/// </param>
	public static Coroutine MoveFrom(GameObject gameObject, Vector3 startPosition, float duration)
	{
        if (Instance == null)
        {
            return null;
        }

        // The current position is captured now as the target. The object jumps to startPosition
        // when the first value is applied.
        Vector3 targetPosition = gameObject.transform.position;
		return Instance.StartCoroutine(Instance.MoveCoroutine(gameObject, startPosition, targetPosition, duration, Options));
	}
	
	/// <summary>
	/// Juices the object's position from a start position to its current position.
	/// </summary>
	/// <param name="gameObject">
	/// A reference to the <see cref="GameObject"/> to be juiced.
	/// </param>
	/// <param name="startPosition">
	/// The start position.
	/// </param>
	/// <param name="duration">
	/// The time it takes for this juice to complete.
	/// </param>
	/// <param name="options">
	/// BBJuice Options that consists of various parameters which will modify how the juice function and its callbacks operates.
	/// </param>
	public static Coroutine MoveFrom(GameObject gameObject, Vector3 startPosition, float duration, BBJuiceOptions options)
	{
        if (Instance == null)
        {
            return null;
        }

		Space space = options.space;
		// The target is read in the same space that the tween will write.
		Vector3 targetPosition = space == Space.Self ? gameObject.transform.localPosition : gameObject.transform.position;
		return Instance.StartCoroutine(Instance.MoveCoroutine(gameObject, startPosition, targetPosition, duration, options));
	}

	/// <summary>
	/// The simplest juice function - move an object from its current position to the specified position over a chosen time period with an ease in and ease out
	/// </summary>
	/// <param name="gameObject">
	/// A reference to the <see cref="GameObject"/> to be juiced.
	/// </param>
	/// <param name="targetPosition">
	/// The target position.
	/// </param>
	/// <param name="duration">
	/// The time it takes for this juice to complete.
	/// </param>
	public static Coroutine MoveTo(GameObject gameObject, Vector3 targetPosition, float duration)
	{
        if (Instance == null)
        {
            return null;
        }

		Vector3 startPosition = gameObject.transform.position;
		return Instance.StartCoroutine(Instance.MoveCoroutine(gameObject, startPosition, targetPosition, duration, Options));
	}
	
	/// <summary>
	/// Move an object with a specified juice function - move an object from its current position to the specified position over a chosen time period with an ease in and ease out
	/// </summary>
	/// <param name="gameObject">
	/// A reference to the <see cref="GameObject"/> to be juiced.
	/// </param>
	/// <param name="targetPosition">
	/// The target position.
	/// </param>
	/// <param name="duration">
	/// The time it takes for this juice to complete.
	/// </param>
	/// <param name="options">
	/// BBJuice Options that consists of various parameters which will modify how the juice function and its callbacks operates.
	/// </param>
	public static Coroutine MoveTo(GameObject gameObject, Vector3 targetPosition, float duration, BBJuiceOptions options)
	{
        if (Instance == null)
        {
            return null;
        }

		Space space = options.space;
		Vector3 startPosition = space == Space.Self ? gameObject.transform.localPosition : gameObject.transform.position;
		return Instance.StartCoroutine(Instance.MoveCoroutine(gameObject, startPosition, targetPosition, duration, options));
	}

    /// <summary>
    /// The juice function implementation to tween values between vectors that represent the positional delta.
    /// </summary>
	IEnumerator MoveCoroutine(GameObject gameObject, Vector3 startPosition, Vector3 targetPosition, float duration, BBJuiceOptions options)
	{
        Transform tm = gameObject.transform;
        Space space = options.space;
		// Leave the overrides in to allow the user to branch the options
		if (options.identifier == null)
		{
			// Only a missing identifier is filled in, so a caller's own identifier is kept.
			options.Identifier("position");
		}
        
		// Handle the RigidBody where possible
		if (gameObject.rigidbody != null)
		{
			// With a Rigidbody, the body is made kinematic while it moves so that physics does not
			// push against the tween.
			Rigidbody body = gameObject.rigidbody;
			// The kinematic flag is captured at call time and restored by callbackEnd.
			bool storeKinematic = body.isKinematic;
			
			// We will set the rigidbody to kinematic until it moves
			options.callbackStart = new JuiceCallback((o) => 
			{ 
				// The wrapper is combined ahead of the caller's callbackStart, so the body is
				// kinematic before that callback runs.
				body.isKinematic = true; 
			}) + options.callbackStart;
			
			// Then set it back when the movement ends
			options.callbackEnd = new JuiceCallback((o) =>
			{
                // body converts to false once the Rigidbody is destroyed, and restoring is skipped
                // then.
                if (body)
                {
				    body.isKinematic = storeKinematic;
                }
			}) + options.callbackEnd;
			
			if (space == Space.Self)
			{
				yield return StartCoroutine(JuiceCoroutine(gameObject, (s) =>
				{
					tm.localPosition = BBMath.Lerp(startPosition, targetPosition, s);
				}, duration, options));
			}
			else
			{
				yield return StartCoroutine(JuiceCoroutine(gameObject, (s) =>
				{
					// In world space the body is moved with MovePosition rather than through the
					// transform. In Self space the local position is set directly.
					body.MovePosition(BBMath.Lerp(startPosition, targetPosition, s));
				}, duration, options));
			}
		}
		else
		{
			// If there is no rigidbody, just move it
			if (space == Space.Self)
			{
				yield return StartCoroutine(JuiceCoroutine(gameObject, (s) =>
				{
				    tm.localPosition = BBMath.Lerp(startPosition, targetPosition, s);
				}, duration, options));
			}
			else
			{
				yield return StartCoroutine(JuiceCoroutine(gameObject, (s) =>
				{
				    tm.position = BBMath.Lerp(startPosition, targetPosition, s);
				}, duration, options));
			}
		}
	}

    /// <summary>
    /// The simplest juice function - rotate an object from its current rotation to the specified rotation over a chosen time period with an ease in and ease out.
    /// </summary>
    /// <param name="gameObject">
    /// A reference to the <see cref="GameObject"/> to be juiced.
    /// </param>
    /// <param name="rotationOffset">
    /// A target rotation offset which will be added to the object's current rotation.
    /// </param>
    /// <param name="duration">
    /// The time it takes for this juice to complete.
    /// </param>
    /// <param name="options">
    /// BBJuice Options that consists of various parameters which will modify how the juice function and its callbacks operates.
    /// </param>
    public static Coroutine RotateBy(GameObject gameObject, Quaternion rotationOffset, float duration, BBJuiceOptions options)
    {
        if (Instance == null)
        {
            return null;
        }

        Space space = options.space;
        Quaternion startRotation = space == Space.Self ? gameObject.transform.localRotation : gameObject.transform.rotation;
        // The offset multiplies on the left, so it turns about the axes of the space the start
        // rotation was read in.
        Quaternion targetRotation = rotationOffset * startRotation;
        return Instance.StartCoroutine(Instance.RotateCoroutine(gameObject, startRotation, targetRotation, duration, options));
    }

    /// <summary>
	/// The simplest juice function - rotate an object from its current rotation to the specified rotation over a chosen time period with an ease in and ease out.
	/// </summary>
	/// <param name="gameObject">
	/// A reference to the <see cref="GameObject"/> to be juiced.
	/// </param>
	/// <param name="rotationOffset">
	/// A target rotation offset which will be added to the object's current rotation.
	/// </param>
	/// <param name="duration">
	/// The time it takes for this juice to complete.
	/// </param>
	public static Coroutine RotateBy(GameObject gameObject, Quaternion rotationOffset, float duration)
	{
        if (Instance == null)
        {
            return null;
        }

        Quaternion startRotation = gameObject.transform.rotation;
		// The offset multiplies on the right, so it turns about the object's own axes.
		Quaternion targetRotation = startRotation * rotationOffset;
		return Instance.StartCoroutine(Instance.RotateCoroutine(gameObject, startRotation, targetRotation, duration, Options));
	}

	/// <summary>
	/// Juices the object's rotation from a start rotation to its current rotation.
	/// </summary>
	/// <param name="gameObject">
	/// A reference to the <see cref="GameObject"/> to be juiced.
	/// </param>
	/// <param name="startRotation">
	/// The start rotation.
	/// </param>
	/// <param name="duration">
	/// The time it takes for this juice to complete.
	/// </param>
	public static Coroutine RotateFrom(GameObject gameObject, Vector3 startRotation, float duration)
	{
        if (Instance == null)
        {
            return null;
        }

        Quaternion targetRotation = gameObject.transform.rotation;
		// The start is given in Euler degrees and converted. The target is the rotation at call
		// time.
		return Instance.StartCoroutine(Instance.RotateCoroutine(gameObject, Quaternion.Euler(startRotation), targetRotation, duration, Options));
	}
	
	/// <summary>
	/// Juices the object's rotation from a start rotation to its current rotation.
	/// </summary>
	/// <param name="gameObject">
	/// A reference to the <see cref="GameObject"/> to be juiced.
	/// </param>
	/// <param name="startRotation">
	/// The start rotation.
	/// </param>
	/// <param name="duration">
	/// The time it takes for this juice to complete.
	/// </param>
	/// <param name="options">
	/// BBJuice Options that consists of various parameters which will modify how the juice function and its callbacks operates.
	/// </param>
	public static Coroutine RotateFrom(GameObject gameObject, Vector3 startRotation, float duration, BBJuiceOptions options)
	{
        if (Instance == null)
        {
            return null;
        }

		Space space = options.space;
		Quaternion targetRotation = space == Space.Self ? gameObject.transform.localRotation : gameObject.transform.rotation;
		return Instance.StartCoroutine(Instance.RotateCoroutine(gameObject, Quaternion.Euler(startRotation), targetRotation, duration, options));
	}

	/// <summary>
	/// The simplest juice function - rotate an object from its current rotation to the specified rotation over a chosen time period with an ease in and ease out.
	/// </summary>
	/// <param name="gameObject">
	/// A reference to the <see cref="GameObject"/> to be juiced.
	/// </param>
	/// <param name="targetRotation">
	/// The target rotation.
	/// </param>
	/// <param name="duration">
	/// The time it takes for this juice to complete.
	/// </param>
	public static Coroutine RotateTo(GameObject gameObject, Vector3 targetRotation, float duration)
	{
        if (Instance == null)
        {
            return null;
        }

		Quaternion startRotation = gameObject.transform.rotation;
		// The target is given in Euler degrees and converted.
		return Instance.StartCoroutine(Instance.RotateCoroutine(gameObject, startRotation, Quaternion.Euler(targetRotation), duration, Options));
	}
	
	/// <summary>
	/// Rotate an object with a specified juice function - rotate an object from its current rotation to the specified rotation over a chosen time period with an ease in and ease out.
	/// </summary>
	/// <param name="gameObject">
	/// A reference to the <see cref="GameObject"/> to be juiced.
	/// </param>
	/// <param name="targetRotation">
	/// The target rotation.
	/// </param>
	/// <param name="duration">
	/// The time it takes for this juice to complete.
	/// </param>
	/// <param name="options">
	/// BBJuice Options that consists of various parameters which will modify how the juice function and its callbacks operates.
	/// </param>
	public static Coroutine RotateTo(GameObject gameObject, Vector3 targetRotation, float duration, BBJuiceOptions options)
	{
        if (Instance == null)
        {
            return null;
        }

		Space space = options.space;
		Quaternion startRotation = space == Space.Self ? gameObject.transform.localRotation : gameObject.transform.rotation;
		return Instance.StartCoroutine(Instance.RotateCoroutine(gameObject, startRotation, Quaternion.Euler(targetRotation), duration, options));
	}

    /// <summary>
    /// The juice function implementation to tween values between quaternions that represent the rotational delta.
    /// </summary>
	IEnumerator RotateCoroutine(GameObject gameObject, Quaternion startRotation, Quaternion targetRotation, float duration, BBJuiceOptions options)
	{
		Transform tm = gameObject.transform;
		Space space = options.space;

		// Leave the overrides in to allow the user to branch the options
		if (options.identifier == null)
		{
			options.Identifier("rotation");
		}
		
		if (space == Space.Self)
		{
			yield return StartCoroutine(JuiceCoroutine(gameObject, (s) =>
			{
				tm.localRotation = BBMath.Lerp(startRotation, targetRotation, s);
			}, duration, options));
		}
		else
		{
			yield return StartCoroutine(JuiceCoroutine(gameObject, (s) =>
			{
				tm.rotation = BBMath.Lerp(startRotation, targetRotation, s);
			}, duration, options));
		}
	}

	/// <summary>
	/// Juices the object's local scale from a start scale to its current local scale.
	/// </summary>
	/// <param name="gameObject">
	/// A reference to the <see cref="GameObject"/> to be juiced.
	/// </param>
	/// <param name="startScale">
	/// The initial scale.
	/// </param>
	/// <param name="duration">
	/// The time it takes for this juice to complete.
	/// </param>
	public static Coroutine ScaleFrom(GameObject gameObject, Vector3 startScale, float duration)
	{
        if (Instance == null)
        {
            return null;
        }

        // Scale is always read and written locally; options.space is not used.
        Vector3 targetScale = gameObject.transform.localScale;
		return Instance.StartCoroutine(Instance.ScaleCoroutine(gameObject, startScale, targetScale, duration, Options));
	}

	/// <summary>
	/// Juices the object's local scale from a start scale to its current local scale.
	/// </summary>
	/// <param name="gameObject">
	/// A reference to the <see cref="GameObject"/> to be juiced.
	/// </param>
	/// <param name="startScale">
	/// The initial scale.
	/// </param>
	/// <param name="duration">
	/// The time it takes for this juice to complete.
	/// </param>
	/// <param name="options">
	/// BBJuice Options that consists of various parameters which will modify how the juice function and its callbacks operates.
	/// </param>
	public static Coroutine ScaleFrom(GameObject gameObject, Vector3 startScale, float duration, BBJuiceOptions options)
	{
        if (Instance == null)
        {
            return null;
        }

        Vector3 targetScale = gameObject.transform.localScale;
		return Instance.StartCoroutine(Instance.ScaleCoroutine(gameObject, startScale, targetScale, duration, options));
	}
	
	/// <summary>
	/// Juices the object's local scale from its current scale to the supplied end scale.
	/// </summary>
	/// <param name="gameObject">
	/// A reference to the <see cref="GameObject"/> to be juiced.
	/// </param>
	/// <param name="targetScale">
	/// The target scale.
	/// </param>
	/// <param name="duration">
	/// The time it takes for this juice to complete.
	/// </param>
	public static Coroutine ScaleTo(GameObject gameObject, Vector3 targetScale, float duration)
	{
        if (Instance == null)
        {
            return null;
        }

        Vector3 startScale = gameObject.transform.localScale;
		return Instance.StartCoroutine(Instance.ScaleCoroutine(gameObject, startScale, targetScale, duration, Options));
	}

	/// <summary>
	/// Juices the object's local scale from its current scale to the supplied end scale.
	/// </summary>
	/// <param name="gameObject">
	/// A reference to the <see cref="GameObject"/> to be juiced.
	/// </param>
	/// <param name="targetScale">
	/// The target scale.
	/// </param>
	/// <param name="duration">
	/// The time it takes for this juice to complete.
	/// </param>
	/// <param name="options">
	/// BBJuice Options that consists of various parameters which will modify how the juice function and its callbacks operates.
	/// </param>
	public static Coroutine ScaleTo(GameObject gameObject, Vector3 targetScale, float duration, BBJuiceOptions options)
	{
        if (Instance == null)
        {
            return null;
        }

		Vector3 startScale = gameObject.transform.localScale;
		return Instance.StartCoroutine(Instance.ScaleCoroutine(gameObject, startScale, targetScale, duration, options));
	}

    /// <summary>
    /// The juice function implementation to tween values between vectors that represent the scale delta.
    /// </summary>
	IEnumerator ScaleCoroutine(GameObject gameObject, Vector3 startScale, Vector3 targetScale, float duration, BBJuiceOptions options)
    {
        Transform tm = gameObject.transform;

        // Leave the overrides in to allow the user to branch the options
        if (options.identifier == null)
        {
            options.Identifier("scale");
        }

        yield return StartCoroutine(JuiceCoroutine(gameObject, (s) =>
        {
			// Always local for scale because it represents size, whilst scaling is scale * globalscale!
        	tm.localScale = BBMath.Lerp(startScale, targetScale, s);
        }, duration, options));
    }
    
    /// <summary>
    /// Performs a random jitter on the position of an object as if it has been hit by something. Useful for feedback animations.
    /// </summary>
    /// <param name="gameObject">
    /// A reference to the <see cref="GameObject"/> to be juiced.
    /// </param>
    /// <param name="positionOffset">
    /// A vector representing the maximum extent of the jitter on each axis of the object.
    /// </param>
    /// <param name="duration">
    /// The time it takes for this juice to complete.
    /// </param>
    /// <param name="options">
    /// BBJuice Options that consists of various parameters which will modify how the juice function and its callbacks operates.
    /// </param>
    public static Coroutine RumblePosition(GameObject gameObject, Vector3 positionOffset, float duration, BBJuiceOptions options = null)
	{
		if (options == null)
		{
			// Without options the shake is tagged "rumblePosition", so StopAll(obj,
			// "rumblePosition") targets it alone.
			options = Options.Identifier("rumblePosition");
		}
		
		return Instance.StartCoroutine(Instance.RumblePositionCoroutine(gameObject, positionOffset, duration, options));
	}

    /// <summary>
    /// The juice function implementation to move an object's position with a falloff, before finally returning it to its original position.
    /// </summary>
	IEnumerator RumblePositionCoroutine(GameObject gameObject, Vector3 positionOffset, float duration, BBJuiceOptions options)
	{
        Transform tm = gameObject.transform;
        Space space = options.space;
		Vector3 originalPosition = space == Space.Self ? gameObject.transform.localPosition : gameObject.transform.position;
		bool storeKinematic = false;
		
		if (gameObject.rigidbody != null)
		{
			storeKinematic = gameObject.rigidbody.isKinematic;
			// The body is made kinematic for the shake so that physics does not move it meanwhile.
			// The earlier flag is restored at the end.
			gameObject.rigidbody.isKinematic = true;
		}
		
		if (space == Space.Self)
		{
			yield return StartCoroutine(JuiceCoroutine(gameObject, (s) =>
			{
				// Each tick picks a new random point in the unit sphere and scales it per axis,
				// with an amplitude that fades as s rises. Example: at s 0.25 with offset (1, 0,
				// 0), the jitter stays within 0.75 on x. Clamp01 keeps the amplitude between none
				// and full when an overshooting tween gives s outside 0 to 1.
				tm.localPosition = originalPosition + Vector3.Scale(Random.insideUnitSphere, positionOffset * Mathf.Clamp01(1f - s));			    
			}, duration, options));
			
			// This runs once the inner juice finishes, which also happens after a stop or skip, so
			// the object is put back at its start position.
			tm.localPosition = originalPosition;
		}
		else
		{
			yield return StartCoroutine(JuiceCoroutine(gameObject, (s) =>
			{
                tm.position = originalPosition + Vector3.Scale(Random.insideUnitSphere, positionOffset * Mathf.Clamp01(1f - s));			
			}, duration, options));
			
			tm.position = originalPosition;
		}

		if (gameObject.rigidbody != null)
		{
			gameObject.rigidbody.isKinematic = storeKinematic;
		}
	}

	/// <summary>
	/// Performs a random jitter on the rotation of an object as if it has been hit by something. Useful for feedback animations.
	/// </summary>
	/// <param name="gameObject">
	/// A reference to the <see cref="GameObject"/> to be juiced.
	/// </param>
	/// <param name="rotationMagnitude">
	/// A vector representing the maximum extent of the jitter on each axis of the object.
	/// </param>
	/// <param name="duration">
	/// The time it takes for this juice to complete.
	/// </param>
	/// <param name="options">
	/// BBJuice Options that consists of various parameters which will modify how the juice function and its callbacks operates.
	/// </param>
	public static Coroutine RumbleRotation(GameObject gameObject, Vector3 rotationMagnitude, float duration, BBJuiceOptions options = null)
	{
		if (options == null)
		{
			// Without options the shake is tagged "rumbleRotation", so it can be stopped
			// separately from a position shake.
			options = Options.Identifier("rumbleRotation");
		}
		
		return Instance.StartCoroutine(Instance.RumbleRotationCoroutine(gameObject, rotationMagnitude, duration, options));
	}

    /// <summary>
    /// The juice function implementation to move an object's rotation with a falloff, before finally returning it to its original rotation.
    /// </summary>
	IEnumerator RumbleRotationCoroutine(GameObject gameObject, Vector3 rotationMagnitude, float duration, BBJuiceOptions options)
	{
        Transform tm = gameObject.transform;
        Space space = options.space;
		// The angles are Euler degrees; the jitter is added to each angle.
		Vector3 originalRotation = space == Space.Self ? gameObject.transform.localEulerAngles : gameObject.transform.eulerAngles;
		bool storeKinematic = false;
		
		if (gameObject.rigidbody != null)
		{
			storeKinematic = gameObject.rigidbody.isKinematic;
			gameObject.rigidbody.isKinematic = true;
		}
		
		if (space == Space.Self)
		{
			yield return StartCoroutine(JuiceCoroutine(gameObject, (s) =>
			{
			    // Example: at s 0.5 with magnitude (0, 10, 0), the y jitter stays within 5
			    // degrees.
			    tm.localEulerAngles = originalRotation + Vector3.Scale(Random.insideUnitSphere, rotationMagnitude * Mathf.Clamp01(1f - s));                
			}, duration, options));
			
			tm.localEulerAngles = originalRotation;
		}
		else
		{
			yield return StartCoroutine(JuiceCoroutine(gameObject, (s) =>
			{
				tm.eulerAngles = originalRotation + Vector3.Scale(Random.insideUnitSphere, rotationMagnitude * Mathf.Clamp01(1f - s));                
			}, duration, options));
			
			tm.eulerAngles = originalRotation;
		}

		if (gameObject.rigidbody != null)
		{
			gameObject.rigidbody.isKinematic = storeKinematic;
		}
	}

    /// <summary>
    /// The main implementation of the all juice coroutines that take one float for the juice delegate.
    /// </summary>
	IEnumerator JuiceCoroutine(object juiceObject, JuiceFunction juice, float duration, BBJuiceOptions options)
    {
        if (juice == null)
        {
            // A null delegate is reported and the juice ends before it is queued or registered.
            Debug.LogWarning("Juice Delegate has not been defined, stopping Juice", juiceObject as UnityEngine.Object);
            yield break;
        }

        // Allows us to fail-proof against BBJuice Awake and Start times
        // Otherwise juice functions in Awake may need to have order of execution set
        while(!started)
        {
            // Before Awake has run on this instance, the request is recorded and this coroutine
            // ends; Start replays it as a fresh coroutine. The loop body always exits on its first
            // pass.
            if (loggedJuices == null)
            {
                loggedJuices = new List<JuiceLog>();
            }

            loggedJuices.Add(new JuiceLog(juiceObject, juice, duration, options));

            yield break;
        }

        if (options == null)
        {
            // A queued request keeps null options and is given defaults here when replayed.
            options = BBJuice.Options;
        }

        // Lambda duration here - simply call the function over one frame
        if (duration <= 0)
        {
            // A zero or negative duration applies the raw final value at once. This juice is never
            // added to the list, so IsJuicing, StopAll and SkipAll do not see it. stopAllJuices,
            // skipAllJuices and extraJuice are not applied on this path.
            juice (1f);

            // The final value is set even when juiceObject is null or destroyed; only the
            // callbacks and delays are skipped then.
            if (juiceObject != null && juiceObject.Equals(null) == false)
            {
                if (options.callbackStart != null)
                {
                    options.callbackStart(juiceObject);
                }

                if (options.delay > 0)
                {
                    float delayTime = 0f;

                    while (delayTime < options.delay)
                    {
                        yield return options.wait();
                        options.timeFunction(ref delayTime, 1f);
                    }
                }

                if (options.callbackDelay != null)
                {
                    options.callbackDelay(juiceObject);
                }

                if (options.delayEnd > 0)
                {
                    float delayTime = 0f;

                    while (delayTime < options.delayEnd)
                    {
                        yield return options.wait();
                        options.timeFunction(ref delayTime, 1f);
                    }
                }

                if (options.callbackEnd != null)
                {
                    options.callbackEnd(juiceObject);
                }

                // Events here run after callbackEnd in list order, since they are not sorted on
                // this path.
                if (options.events != null)
                {
                    for (int i = 0; i < options.events.Count; i++)
                    {
                        options.events[i].callback(juiceObject);
                    }
                }
            }

            yield break;
        }

        // Stop and skip run before this juice is added to the list. Otherwise a StopAll or SkipAll
        // on the same juiceObject would also mark the new juice.
        if (options.stopAllJuices)
		{
            if (string.IsNullOrEmpty(options.stopIdentifier))
            {
                BBJuice.StopAll(juiceObject);
            }
            else
            {
                BBJuice.StopAll(juiceObject, options.stopIdentifier);
            }
		}

        if (options.skipAllJuices)
		{
            if (string.IsNullOrEmpty(options.skipIdentifier))
            {
                BBJuice.SkipAll(juiceObject);
            }
            else
            {
                BBJuice.SkipAll(juiceObject, options.skipIdentifier);
            }
		}

        // An options juice
        if (options.extraJuice != null)
        {
            // The extra function is combined into the delegate, so it gets the same value on every
            // call, including the start, skip and end values. The registered instance holds the
            // combined delegate.
            juice += options.extraJuice;
        }

        float phase = 0f;
        float modifiedPhase = 0f;

        // Invert duration as we're going to multiply by it
        float invDuration = 1f / duration;

        BBJuiceInstance juiceInstance = new BBJuiceInstance(juiceObject, juice);

        if (juices == null)
        {
            juices = new List<BBJuiceInstance>();
        }

        juices.Add (juiceInstance);

        // Add the identifier to the juice instance
		juiceInstance.identifier = options.identifier;
		
        float zero = 0f;
        float one = 1f;
        
        bool oddPhase = false;
        int loops = options.loops;
        int nextEvent = -1;
        
        if (options.events != null && options.events.Count > 0)
        {
            options.events.ForEach((e) =>
            {
				// We want to convert absolute conditions to relative ones here, so that we can test a normalised phase value
            	if (e.absolute)
            	{
            		// Absolute event times are in seconds and become fractions of duration; for
            		// example, 0.5 with duration 2 becomes 0.25. This edits the caller's event
            		// objects, and clearing absolute stops a reused options object from dividing
            		// again.
            		e.time /= duration;
            		e.absolute = false;
            	}
            });
            
            // The sort is in place on the caller's list; the forward-walking event index and the
            // skip path both rely on this order.
            options.events.Sort((a, b) =>
            {
                return a.time.CompareTo(b.time);
            });
            
            nextEvent = 0;
        }

        // The start value is applied before callbackStart and the delay, so a MoveFrom or
        // ScaleFrom target jumps to its start state at once instead of resting at its old value
        // through the delay. Tweens write their result back through the ref argument, which is why
        // a local copy is passed rather than the phase.
        juice (options.tween(ref zero));
        
        if (options.callbackStart != null)
        {
            options.callbackStart(juiceObject);
        }

		// delayTime is advanced by the time function with an inverse duration of 1, so with
		// TimeDelta it counts seconds. options.wait sets the step between checks.
		if (options.delay > 0)
		{
		    float delayTime = 0f;

			while (delayTime < options.delay)
			{
				yield return options.wait();
				options.timeFunction(ref delayTime, 1f);
			}
		}

        // A skip or stop that lands during the start delay is handled here. A skip then applies
        // the raw value 1, not a tweened one, and returns without callbackDelay, callbackEnd or
        // events.
        if (juiceInstance.juiceState == BBJuiceInstance.State.Skipped)
        {
            juices.RemoveAll((s) => { return s == juiceInstance; });

            juice (1f);
            yield break;
        }

        if (juiceInstance.juiceState == BBJuiceInstance.State.Stopped)
        {
            juices.RemoveAll((s) => { return s == juiceInstance; });
            yield break;
        }

        // callbackDelay runs once, after the start delay and before the first tick.
        if (options.callbackDelay != null)
        {
            options.callbackDelay(juiceObject);
        }
        
        while (phase < one)
        {   
            // Yield null directly for the default per-frame wait
            if (options.wait == WaitDelta)
            {
                // WaitDelta returns null anyway; comparing the delegate lets the common case yield
                // null without calling it.
                yield return null;
            }
            else
            {
                yield return options.wait();
            }

            // Unity objects compare equal to null once destroyed even though the reference is
            // still live. Equals(null) catches that for a juiceObject held as object, whose == is
            // reference identity. Breaking out here still reaches callbackDelayEnd and the final
            // removal, but callbackEnd is guarded against the destroyed object.
            if (juiceObject == null || juiceObject.Equals(null))
            {
                break;
            }

            // A Paused juice matches none of these branches, so phase holds and nothing is applied
            // until the state changes.
            if (juiceInstance.juiceState == BBJuiceInstance.State.Running)
            {
                options.timeFunction(ref phase, invDuration);
                // Clamping stops the last frame overshooting, so the final tick applies exactly 1
                // and events at time 1 fire. Example: duration 0.5 gives invDuration 2. With
                // TimeDelta at 0.02 s frames, phase grows 0.04 per tick and reaches 1 after 25
                // ticks.
                phase = Mathf.Clamp01(phase);
				
				// Events are sorted by time, so one index walks forward, and several events
				// crossed in the same frame fire in order. A nextEvent of -1 means none remain.
				// The index is not reset when a loop restarts, so each event fires at most once
				// per juice.
				while (nextEvent >= 0 && options.events[nextEvent].time <= phase)
				{
					options.events[nextEvent].callback(juiceObject); nextEvent++;
					
					if (nextEvent >= options.events.Count)
					{
						nextEvent = -1;
						break;
					}
				}

                // Odd ping-pong passes run backward: a phase of 0.3 is fed to the tween as 0.7.
                if (options.loopType == BBJuiceLoopType.PingPong && oddPhase)
                {
                    modifiedPhase = 1f - phase;
                }
                else
                {
                    modifiedPhase = phase;
                }

                // modifiedPhase is passed instead of phase because the tween overwrites its ref
                // argument. phase must keep the untweened progress for events, loop checks and
                // juiceValue.
                juice(options.tween(ref modifiedPhase));
                juiceInstance.juiceValue = phase;
            }
            else if (juiceInstance.juiceState == BBJuiceInstance.State.Stopped)
            {
                // A stop only marks the state. The juice leaves the list here, on its next tick,
                // without applying an end value or calling callbacks.
                juices.RemoveAll((s) => { return s == juiceInstance; });
                yield break;
            }
            else if (juiceInstance.juiceState == BBJuiceInstance.State.Skipped)
            {
                // Skipped leaves the loop; the end value and the remaining events are applied
                // below.
                break;
            }
            
            if (options.halt != null)
            {
                // While halt returns true the juice waits frame by frame. Phase is not advanced
                // meanwhile, so halted time does not count toward the duration. Halt is checked
                // only after a tick.
                while(options.halt())
                {
                    yield return null;
                }
            }

            // The Juice animation was complete - but it has looping logic
            // so we need to consider what happens if we're looping
            if (phase >= one && options.loopType != BBJuiceLoopType.None)
            {
                if (options.loopType == BBJuiceLoopType.Loop)
                {
                    // The tick that reached 1 has already applied the end value, so the next tick
                    // starts a fresh pass from 0.
                    phase = 0f;
                }
                else if (options.loopType == BBJuiceLoopType.PingPong)
                {
                    oddPhase = !oddPhase;
                    phase = 0f;
                }

                // Juice will end if the loops parameter has been exhausted by looping
                if (loops > 0)
                {
                    loops--;

                    if (loops <= 0)
                    {
                        break;
                    }
                }

                if (options.callbackLoop != null)
                {
                    options.callbackLoop(juiceObject);
                }

                if (options.delayLoopFunction != null)
                {
                    // delayLoopFunction receives the loops left after the decrement, so a
                    // countdown can vary the pause between passes.
                    options.delayLoop = options.delayLoopFunction(loops);
                }

                if (options.delayLoop > 0)
                {
                    // The loop delay uses WaitForSeconds, so it follows scaled game time whatever
                    // timeFunction is set. The juice's state is not checked during it.
                    yield return new WaitForSeconds(options.delayLoop);
                }
            }
        }

        // callbackDelayEnd runs only for a juice still Running: one that reached its end,
        // exhausted its loops, or lost its object. A skipped juice does not get it.
        if (juiceInstance.juiceState == BBJuiceInstance.State.Running)
        {
            if (options.callbackDelayEnd != null)
            {
                options.callbackDelayEnd(juiceObject);
            }
        }

		// The end delay uses WaitForSeconds, so it follows scaled game time whatever timeFunction
		// is set.
		if (options.delayEnd > 0)
		{
			yield return new WaitForSeconds(options.delayEnd);
		}

        // A juice paused after its animation has finished waits here before its end callbacks.
        while (juiceInstance.juiceState == BBJuiceInstance.State.Paused)
		{
		    yield return null;
		}

		// Only Running or Skipped juices finish with callbacks. A juice stopped during the end
		// delay or the pause is removed below without them.
		if (juiceInstance.juiceState == BBJuiceInstance.State.Running || juiceInstance.juiceState == BBJuiceInstance.State.Skipped)
        {
			if (juiceInstance.juiceState == BBJuiceInstance.State.Skipped)
			{
				// A skip lands on the tweened end value. A local is passed because the tween
				// overwrites its argument.
				juice (options.tween(ref one));

				// Call all remaining callbacks in order.
				if (nextEvent >= 0 && options.events != null)
				{
					for (int i = nextEvent; i < options.events.Count; i++)
					{
						// Events at or before phase already fired in the main loop, so only later
						// ones run here. Example: skipped at phase 0.4 with events at 0.25 and
						// 0.75, only the 0.75 event runs here.
						if (options.events[i].time > phase)
						{
							options.events[i].callback(juiceObject);
						}
					}
				}
			}

            if (options.callbackEnd != null && juiceObject != null && juiceObject.Equals(null) == false)
            {
                options.callbackEnd(juiceObject);
            }               
        }
	
		// Removal is by reference, so other juices on the same object and identifier stay listed.
		juices.RemoveAll((s) => { return s == juiceInstance; });
    }
    
    /// <summary>
    /// A DeltaTime function for juices, or anything else.
    /// </summary>
    public static void TimeDelta(ref float timeValue, float invDuration)
    {
        // Advances progress by elapsed scaled time divided by duration. Example: duration 2 gives
        // invDuration 0.5, so a 0.02 s frame adds 0.01. With invDuration 1 the value counts
        // seconds, as the delay loops use it.
        timeValue += Time.deltaTime * invDuration;
    }
    
    /// <summary>
    /// A UnscaledDeltaTime function for juices, or anything else.
    /// </summary>
    public static void TimeRealTimeDelta(ref float timeValue, float invDuration)
    {
        timeValue += RealTime.deltaTime * invDuration;
    }
    
    /// <summary>
    /// A FixedDeltaTime function for juices, or anything else.
    /// </summary>
    public static void TimeFixedDelta(ref float timeValue, float invDuration)
    {
        // Adds the fixed step on each call, however long the frame took. It matches real progress
        // only when each call is one fixed step, as with WaitFixedDelta.
        timeValue += Time.fixedDeltaTime * invDuration;
    }

    /// <summary>
    /// Linear (normal) interpolation
    /// </summary>
    public static float TweenLinear(ref float time)
    {
        // Every tween takes its input by ref and stores its output there. Input is 0 to 1 from
        // JuiceCoroutine; output may leave that range for Back and Elastic.
        return time;
    }

    /// <summary>
    /// Hermite interpolation
    /// </summary>
    public static float TweenSmoothStep(ref float time)
    {
        // SmoothStep clamps its input, so values outside 0 to 1 give the end values.
        return time = Mathf.SmoothStep(0f, 1f, time);
    }

    /// <summary>
    /// Backwards interpolation.
    /// </summary>
    public static float TweenBackIn(ref float time)
    {
        return time = TweenBackIn(time, 0f);
    }
    /// <summary>
    /// Backwards interpolation.
    /// </summary>
    /// <param name="s">Overshoot ammount</param>
    public static float TweenBackIn(float time, float s)
    {
        // An overshoot of 0 means the default 1.70158, so zero cannot turn the overshoot off.
        if (s == 0f)
        {
            s = 1.70158f;
        }

        // The curve dips below 0 before rising. At t 0.5 with the default overshoot: 0.25 ×
        // (2.70158 × 0.5 − 1.70158) ≈ −0.088.
        return (1f * (time /= 1f) * time * ((s + 1) * time - s));
    }

    /// <summary>
    /// Backwards interpolation, based on 'back' easing.
    /// </summary>
    public static float TweenBackOut(ref float time)
    {
        return time = TweenBackOut(time, 0f);
    }
    /// <summary>
    /// Backwards interpolation, based on 'back' easing.
    /// </summary>
    /// <param name="s">Overshoot amount</param>
    public static float TweenBackOut(float time, float s)
    {
        if (s == 0f)
        {
            s = 1.70158f;
        }

        // The mirror of BackIn: it rises past 1 near the end before settling at 1.
        return (1f * ((time = time / 1f - 1) * time * ((s + 1) * time + s) + 1));
    }

    public static float TweenBackInOut(ref float time)
    {
        return time = TweenBackInOut(time, 0f);
    }

    /// <summary>
    /// Backwards easing.
    /// </summary>
    public static float TweenBackInOut(float time, float s)
    {
        if (s == 0f)
        {
            s = 1.70158f;
        }

        // The overshoot is scaled by 1.525 for each half, so the default becomes about 2.595.
        if ((time /= 0.5f) < 1)
        {
            return (0.5f * (time * time * (((s *= (1.525f)) + 1) * time - s)));
        }

        return (0.5f * ((time -= 2) * time * (((s *= (1.525f)) + 1) * time + s) + 2));
    }

    /// <summary>
    /// Bouncy easing.
    /// </summary>
    public static float TweenBounceOut(ref float time)
    {
        // Four parabolic arcs. 7.5625 is 2.75 squared, so the first arc reaches exactly 1 at t =
        // 1/2.75 ≈ 0.364. The later arcs begin at about 0.727 and 0.909 and bottom out at 0.75,
        // 0.9375 and 0.984375.
        if ((time) < (1 / 2.75f))
        {
            time = (1f * (7.5625f * (time) * (time)));
        }
        else if (time < (2 / 2.75f))
        {
            time = (1f * (7.5625f * (time -= (1.5f / 2.75f)) * time + .75f));
        }
        else if (time < (2.5 / 2.75))
        {
            time = (1f * (7.5625f * (time -= (2.25f / 2.75f)) * time + .9375f));
        }
        else
        {
            time = (1f * (7.5625f * (time -= (2.625f / 2.75f)) * time + .984375f));
        }

        return time;
    }

    /// <summary>
    /// Bouncy easing in.
    /// </summary>
    public static float TweenBounceIn(ref float time)
    {
        // The mirror of BounceOut: 1 − BounceOut(1 − t).
        time = 1 - time;
        return time = 1 - TweenBounceOut(ref time);
    }

    /// <summary>
    /// Bouncy easing, in and out.
    /// </summary>
    public static float TweenBounceInOut(ref float time)
    {
        // Each half is a bounce squeezed into half the time and half the range.
        if (time < 0.5f)
        {
            time = time * 2;
            return time = TweenBounceIn(ref time) * .5f;

        }

        time = (time * 2 - 1);
        return time = TweenBounceOut(ref time) * .5f + .5f;
    }

    /// <summary>
    /// Circular easing.
    /// </summary>
    public static float TweenCircIn(ref float time)
    {
        // The square root of a negative gives NaN, so input must stay within −1 to 1.
        // JuiceCoroutine only passes 0 to 1.
        return time = -1f * (Mathf.Sqrt(1 - (time) * time) - 1);
    }

    /// <summary>
    /// Circular easing.
    /// </summary>
    public static float TweenCircOut(ref float time)
    {
        return time = 1f * Mathf.Sqrt(1 - (time = time / 1f - 1) * time);
    }

    /// <summary>
    /// Circular easing.
    /// </summary>
    public static float TweenCircInOut(ref float time)
    {
        // In-out tweens double t and treat each half separately; the second half is shifted back
        // by 2 (by 1 for Quad).
        if ((time = time / 0.5f) < 1)
        {
            time = -0.5f * (Mathf.Sqrt(1 - time * time) - 1);
        }
        else
        {
            time = 0.5f * (Mathf.Sqrt(1 - (time -= 2) * time) + 1);
        }

        return time;
    }

    /// <summary>
    /// Cubic easing in.
    /// </summary>
    public static float TweenCubicIn(ref float time)
    {
        return time = 1f * (time /= 1f) * time * time;
    }

    /// <summary>
    /// Cubic easing out.
    /// </summary>
    public static float TweenCubicOut(ref float time)
    {
        return time = 1f * ((time = time / 1f - 1) * time * time + 1);
    }

    /// <summary>
    /// Cubic easing in-out.
    /// </summary>
    public static float TweenCubicInOut(ref float time)
    {
        if ((time = time / 0.5f) < 1)
        {
            time = 0.5f * (time) * time * time;
        }
        else
        {
            time = 0.5f * ((time -= 2) * time * time + 2);
        }

        return time;
    }

    /// <summary>
    /// Elastic easing.
    /// </summary>
    public static float TweenElasticIn(ref float time)
    {
        return time = TweenElasticIn(time, 0, 0.3f);
    }

    /// <summary>
    /// Elastic easing.
    /// </summary>
    public static float TweenElasticIn(float time, float a, float p)
    {
        float s = 0f;

        // The start returns exactly 0 rather than the formula's tiny nonzero value.
        if (time == 0) return 0f;

        if (time == 1) return 1f;

        // A period of 0 means the default 0.3. An amplitude of 1 or less is treated as 1, with a
        // phase shift of a quarter period.
        if (p == 0) p = 0.3f;

        if (a == 0 || a < Mathf.Abs(1f))
        {
            a = 1f;
            s = p / 4;
        }
        else
        {
            s = p / (2f * Mathf.PI) * Mathf.Asin(1f / a);
        }

        return -(a * Mathf.Pow(2f, 10f * (time -= 1f)) * Mathf.Sin((time * 1f - s) * (2f * Mathf.PI) / p));
    }

    /// <summary>
    /// Elastic easing.
    /// </summary>
    public static float TweenElasticOut(ref float time)
    {
        return time = TweenElasticOut(time, 0f, 0.3f);
    }

    /// <summary>
    /// Elastic easing.
    /// </summary>
    public static float TweenElasticOut(float time, float a, float p)
    {
        float s = 0f;

        if (time == 0) return 0f;

        if (time == 1) return 1f;

        if (p == 0) p = 0.3f;

        if (a == 0 || a < Mathf.Abs(1f))
        {
            a = 1f;
            s = p / 4;
        }
        else
        {
            s = p / (2 * Mathf.PI) * Mathf.Asin(1f / a);
        }

        // Example at t 0.5: 2^−5 × sin(0.425 × 2π / 0.3) + 1 = 0.03125 × 0.5 + 1 ≈ 1.016, just
        // above the end value.
        return (a * Mathf.Pow(2, -10 * time) * Mathf.Sin((time * 1f - s) * (2 * Mathf.PI) / p) + 1f);
    }

    /// <summary>
    /// Elastic easing.
    /// </summary>
    public static float TweenElasticInOut(ref float time)
    {
        return time = TweenElasticInOut(time, 0f, 0.3f);
    }

    /// <summary>
    /// Elastic easing.
    /// </summary>
    public static float TweenElasticInOut(float time, float a, float p)
    {
        float s = 0f;

        if (time == 0) return 0f;

        // Time is doubled here, so the end test compares against 2. The default period of 0.45 is
        // 1.5 times the one-sided default.
        if ((time /= 0.5f) == 2) return 1f;

        if (p == 0) p = (0.3f * 1.5f);

        if (a == 0 || a < Mathf.Abs(1f))
        {
            a = 1f;
            s = p / 4;
        }
        else
        {
            s = p / (2 * Mathf.PI) * Mathf.Asin(1f / a);
        }

        if (time < 1) return -.5f * (a * Mathf.Pow(2, 10 * (time -= 1f)) * Mathf.Sin((time * 1f - s) * (2 * Mathf.PI) / p));

        return a * Mathf.Pow(2, -10 * (time -= 1)) * Mathf.Sin((time * 1f - s) * (2 * Mathf.PI) / p) * .5f + 1f;
    }

    /// <summary>
    /// Exponential easing, same hyperbolic style.
    /// </summary>
    public static float TweenExpoIn(ref float time)
    {
        // 2^(10(t − 1)) is about 0.001 at t 0, so 0 is returned exactly instead.
        return time = time == 0 ? 0f : 1f * (Mathf.Pow(2, 10 * (time / 1f - 1)));
    }

    /// <summary>
    /// Exponential easing, same hyperbolic style.
    /// </summary>
    public static float TweenExpoOut(ref float time)
    {
        // The same holds at the end: the formula gives about 0.999 at t 1, so 1 is returned
        // exactly.
        return time = time == 1f ? 1f : 1f * (-Mathf.Pow(2, -10 * time / 1f) + 1);
    }

    /// <summary>
    /// Exponential easing, same hyperbolic style.
    /// </summary>
    public static float TweenExpoInOut(ref float time)
    {
        if (time == 0) return 0f;

        if (time == 1f) return 1f;

        if ((time /= 0.5f) < 1) return time = 0.5f * (Mathf.Pow(2, 10 * (time - 1)));

        return time = 0.5f * (-Mathf.Pow(2, -10 * --time) + 2);
    }

    /// <summary>
    /// Square easing in.
    /// </summary>
    public static float TweenQuadIn(ref float time)
    {
        return time = 1f * (time /= 1f) * time;
    }

    /// <summary>
    /// Square easing out.
    /// </summary>
    public static float TweenQuadOut(ref float time)
    {
        return time = -1f * (time /= 1f) * (time - 2);
    }

    /// <summary>
    /// Square easing, in-out.
    /// </summary>
    public static float TweenQuadInOut(ref float time)
    {
        if ((time = time / 0.5f) < 1)
        {
            time = 0.5f * (time) * time;
        }
        else
        {
            // Example: t 0.75 doubles to 1.5 and gives −0.5 × (0.5 × −1.5 − 1) = 0.875.
            time = -0.5f * ((time -= 1) * (time - 2) - 1);
        }

        return time;
    }

    /// <summary>
    /// Quartic easing in.
    /// </summary>
    public static float TweenQuartIn(ref float time)
    {
        return time = 1f * (time /= 1f) * time * time * time;
    }

    /// <summary>
    /// Quartic easing out.
    /// </summary>
    public static float TweenQuartOut(ref float time)
    {
        return time = -1f * ((time = time / 1f - 1) * time * time * time - 1);
    }

    /// <summary>
    /// Quartic easing in-out.
    /// </summary>
    public static float TweenQuartInOut(ref float time)
    {
        if ((time = time / 0.5f) < 1)
        {
            time = 0.5f * (time) * time * time * time;
        }
        else
        {
            time = -0.5f * ((time -= 2) * time * time * time - 2);
        }

        return time;
    }

    /// <summary>
    /// Quintic easing in.
    /// </summary>
    public static float TweenQuintIn(ref float time)
    {
        return time = 1f * (time /= 1f) * time * time * time * time;
    }

    /// <summary>
    /// Quintic easing out.
    /// </summary>
    public static float TweenQuintOut(ref float time)
    {
        return time = 1f * ((time = time / 1f - 1) * time * time * time * time + 1);
    }

    /// <summary>
    /// Quintic easing in-out.
    /// </summary>
    public static float TweenQuintInOut(ref float time)
    {
        if ((time = time / 0.5f) < 1)
        {
            time = 0.5f * (time) * time * time * time * time;
        }
        else
        {
            time = 0.5f * ((time -= 2) * time * time * time * time + 2);
        }

        return time;
    }

    /// <summary>
    /// Sinusoidal easing in.
    /// </summary>
    public static float TweenSineIn(ref float time)
    {
        return time = -1f * Mathf.Cos(time / 1f * (Mathf.PI / 2)) + 1;
    }

    /// <summary>
    /// Sinusoidal easing out.
    /// </summary>
    public static float TweenSineOut(ref float time)
    {
        return time = 1f * Mathf.Sin(time / 1f * (Mathf.PI / 2));
    }

    /// <summary>
    /// Sinusoidal easing in-out.
    /// </summary>
    public static float TweenSineInOut(ref float time)
    {
        return time = -0.5f * (Mathf.Cos(Mathf.PI * time / 1f) - 1);
    }

    /// <summary>
    /// Generic wait function for juices, DeltaTime time interval
    /// </summary>
    public static YieldInstruction WaitDelta()
    {
        // Null makes the coroutine resume on the next frame. JuiceCoroutine recognises this
        // delegate and yields null directly.
        return null;
    }

    /// <summary>
    /// Generic wait function for juices, end of frame delay based
    /// </summary>
    public static YieldInstruction WaitLateDelta()
    {
        // Resumes at the end of the frame, after rendering.
        return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Generic wait function for juices, fixed time interval
    /// </summary>
    public static YieldInstruction WaitFixedDelta()
    {
        // Resumes after the physics step; pair it with TimeFixedDelta.
        return new WaitForFixedUpdate();
    }
}
