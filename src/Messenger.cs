/*
 * Delivers Message objects to handlers registered by the message's exact runtime type, calling
 * them in ascending order value and stopping once a handler calls Use. Named signals are turned
 * into ints with Animator.StringToHash; SignalHash must register a name before Post will accept
 * its number. Signal handlers share the one list kept for MessageSignal, and each entry keeps its
 * signal so PostSignal can skip non-matching ones. The listener table lives on a singleton
 * component that is created on first use, and the static entry points do nothing when not playing
 * or when no instance exists.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//Message Signals to shorten message dispatch

public class Message
{
	//True if the message has been "used"
	//Used in two ways...
	//1) to properly handle shortened signal example -- if a pause signal gets posted, and the game is already paused, it doesn't "use" it
	//2) if a Splash/LoadingScreen deregisters itself after rendering and a Main Menu is then started as a response to game "start" message
	public bool used { get; private set;}
	
	/// <summary>
	/// used is reset before dispatch, so the same object can be sent again and will not stop at the
	/// first handler because of an earlier Use.
	/// </summary>
	public void SendMessage()
	{
		used = false;
		Messenger.Send(this);
	}
	
	/// <summary>
	/// Called from inside a handler, this stops delivery to every handler with a higher order
	/// value.
	/// </summary>
	public void Use()
	{
		used = true;
	}
}

/// <summary>
/// Posted through PostSignal with the hash from SignalHash; handlers receive it and may compare
/// signal when one handler serves several signals.
/// </summary>
public class MessageSignal : Message
{
	public int signal;

	public MessageSignal(int signal)
	{
		this.signal = signal;
	}
}

public class Messenger : MonoBehaviour
{
	//Required to support signals...
	public static int SignalHash(string signalName)
	{
		// Repeated calls with the same name return the same hash, and the first call registers the
		// name so PostSignal accepts it.
		return MessengerSignal.NewSignal(signalName);
	}
	
	/// <summary>
	/// Once quit has begun, Instance no longer creates a new Messenger and returns null, so calls
	/// become no-ops.
	/// </summary>
	private static bool appClosing = false;

	public class MessengerSignal
	{
		/// <summary>
		/// Null until the first signal is registered, which is why HasSignal checks for null.
		/// </summary>
		public static Dictionary<int, MessengerSignal> signals;

		public string name;
		public int hash;

		private MessengerSignal(string name)
		{
			this.name = name;
			this.hash = Animator.StringToHash(name);
			
			if(signals==null)
			{
				signals = new Dictionary<int, MessengerSignal>();
			}
			
			// Dictionary.Add throws on a duplicate key; NewSignal checks ContainsKey first, so
			// each hash is stored only once.
			signals.Add(this.hash, this);
		}

		private static int Hash(string name)
		{
			return Animator.StringToHash(name);
		}
		
		public static bool HasSignal(int hash)
		{
			return (signals != null && signals.ContainsKey(hash));
		}

		public static string GetSignal(int hash)
		{
			if(HasSignal(hash))
			{
				return signals[hash].name;
			}

			// An unknown hash yields a label such as "InvalidHash 42" instead of null.
			return string.Format("InvalidHash {0}", hash);
		}

		//Get the hash id to send a message with...
		public static int NewSignal(string signalName)
		{
			int newHash = Hash(signalName);
			
			// Two names that produce the same hash share one entry, and GetSignal reports the name
			// registered first.
			if(signals != null && signals.ContainsKey(newHash))
			{
				return signals[newHash].hash;
			}

			MessengerSignal signal = new MessengerSignal(signalName);

			return signal.hash;
		}
	}

	public class HandledListener
	{
		public Delegate handler;
		public int order;		
		public int signal;
		
		/// <summary>
		/// listenerType is accepted but not stored.
		/// </summary>
		public HandledListener(Delegate handler, int order, Type listenerType, int signal)
		{
			this.handler = handler;
			this.order = order;
			this.signal = signal;
		}
	}
	
	//-------MessageDispentensor Singleton----------------------
	private static Messenger instance;
	private static Messenger Instance
	{
		get
		{
			// Returning null here makes every static entry point skip its work in edit mode.
			if(Application.isEditor && !Application.isPlaying)
			{			
				Debug.LogError("Messenger should not be called from the editor.");
				return null;
			}
			
			if(instance == null && !appClosing)
			{			
				GameObject go = new GameObject("Messenger");
				// AddComponent runs Awake at once, which already assigns instance; this assignment
				// sets the same value.
				instance = go.AddComponent<Messenger>();
				go.transform.position = Vector3.one * 5;
			}
			
			return instance;
		}
	}
	//___MessageDispentsor
	
	private Dictionary<Type, List<HandledListener>> handledListeners;
	
	public Dictionary<Type, List<HandledListener>> HandledListeners
	{
		get{ return handledListeners;}
	}
	
	public bool debug = false;

	/// <summary>
	/// Lower order runs first; order 0 against 5 gives -5, so the 0 entry sorts ahead. List.Sort is
	/// not stable, so entries with equal order have no guaranteed relative order.
	/// </summary>
	public static int SortHandledListeners(HandledListener a, HandledListener b)
	{
		return a.order - b.order;
	}

	//post the message to be handled...
	public static void Send(Message message)
	{		
		if(Application.isPlaying && Instance != null) Instance.DispatchMessage(message);
	}

	public static void Post(int signal)
	{
		if(Application.isPlaying && Instance != null) Instance.PostSignal(signal);
	}
	
	static Type GetListenerType<T>()
	{
		return typeof(T);
	}

	/// <summary>
	/// Dispatch looks up message.GetType() exactly, so a handler for a base type does not receive
	/// messages of its subclasses.
	/// </summary>
	public static void Listen<T>(Action<T> handler, int order = 0)
	{
		if(Application.isPlaying && Instance != null)
		{
			if(handler!=null)
			{
				Instance.ListenerAdd<T>(handler, order);
			}
			else
			{
				Debug.LogError ("Messenger.Listen does not accept null handlers");
			}
		}

	}
	
	public static void Listen(int signal, Action<MessageSignal> handler, int order = 0)
	{
		if(Application.isPlaying && Instance != null)
		{
			if(handler!=null)
			{
				Instance.ListenerAdd(signal, handler, order);
			}
			else
			{
				Debug.LogError ("Messenger.Listen does not accept null handlers");
			}
		}
	}
	
	public static void ClearListeners<T>()
	{
		if(Application.isPlaying && Instance != null)
		{
			Instance.ListenerClear<T>();
		}
	}
	
	public static void RemoveListener<T>(Action<T> handler)
	{
		if(Application.isPlaying && Instance != null)
		{
			Instance.ListenerRemove<T>(handler);
		}
	}
	
	public static void RemoveListener(int signal, Action<MessageSignal> handler)
	{
		if(Application.isPlaying && Instance != null)
		{
			Instance.ListenerRemove(signal, handler);
		}
	}
	
	/// <summary>
	/// Removes every handler whose delegate target is this object, across all message types and
	/// signals.
	/// </summary>
	public static void RemoveListeners(UnityEngine.Object listenerTarget)
	{
		if(Application.isPlaying && Instance != null)
		{
			Instance.ListenerRemoveAll(listenerTarget);
		}
	}
	
	public void ListenerAdd<T>(Action<T> handler, int order = 0)
	{
		Type listenerType = typeof(T);
		
		if(handledListeners == null) 
		{
			handledListeners = new Dictionary<Type, List<HandledListener>>();
		}
		
		if(!handledListeners.ContainsKey(listenerType))
		{
			handledListeners.Add (listenerType, new List<HandledListener>());
		}

		//listeners can register multiple times, but each handler only once
		if( handledListeners[listenerType].FindIndex( s => s.handler == (Delegate)handler ) < 0)
		{
			handledListeners[listenerType].Add (new HandledListener(handler, order, listenerType, -1));
		}
		
		//the list is sorted AFTER it is added, 
		handledListeners[listenerType].Sort(SortHandledListeners);
	}
	
	public void ListenerRemove<T>(Action<T> handler)
	{
		Type listenerType = GetListenerType<T>();
		
		if(handledListeners == null || !handledListeners.ContainsKey(listenerType)) return;
		
		handledListeners[listenerType].RemoveAll(s => s.handler == (Delegate)handler);
	}
	
	public void ListenerAdd(int signal, Action<MessageSignal> handler, int order = 0)
	{		
		Type listenerType = typeof(MessageSignal);
		
		if(handledListeners == null) 
		{
			handledListeners = new Dictionary<Type, List<HandledListener>>();
		}
		
		if(!handledListeners.ContainsKey(listenerType))
		{
			handledListeners.Add (listenerType, new List<HandledListener>());
		}

		// The signal is part of the duplicate test, so one handler can be registered once for each
		// of several signals.
		if( handledListeners[listenerType].FindIndex( s => s.handler == (Delegate)handler && s.signal == signal) < 0)
		{
			handledListeners[listenerType].Add (new HandledListener(handler, order, listenerType, signal));
		}
		
		handledListeners[listenerType].Sort(SortHandledListeners);
	}

	public void ListenerRemove(int signal, Action<MessageSignal> handler)
	{
		Type listenerType = GetListenerType<MessageSignal>();
		
		if(handledListeners == null || !handledListeners.ContainsKey(listenerType)) return;

		handledListeners[listenerType].RemoveAll(s => s.handler == (Delegate)handler && s.signal == signal);
	}

	public void ListenerClear<T>()
	{
		Type listenerType = GetListenerType<T>();

		if(handledListeners == null || !handledListeners.ContainsKey(listenerType)) return;

		handledListeners[listenerType].Clear();
	}

	public void ListenerRemoveAll(object listenerTarget)
	{
		if(handledListeners == null) return;

		foreach(KeyValuePair<Type, List<HandledListener>> entry in handledListeners)
		{
			// Static handlers have a null Target, so passing null here removes them.
			entry.Value.RemoveAll(s => s.handler.Target == listenerTarget); 
		}
	}
	
	public void DispatchMessage(Message message)
	{
		Type messageType = message.GetType();
		
		if(handledListeners != null && handledListeners.ContainsKey(messageType))
		{
			// Drops entries whose instance handler has a null Target before dispatch; a static
			// handler has no Target and stays.
			handledListeners[messageType].RemoveAll(s => s == null || (s.handler.Target == null && !s.handler.Method.IsStatic)); //returns true if null
			
			if(debug) 
			{
				Debug.Log (string.Format("{0} (receivers {1})", messageType , handledListeners[messageType].Count));
			}
			
			// Handlers run from a copy, so a handler that adds or removes listeners does not
			// change the loop in progress.
			HandledListener[] handled = handledListeners[messageType].ToArray();

			int i;
			for(i=0; i<handled.Length; i++)
			{
				handled[i].handler.DynamicInvoke(message);
				
				// The check follows every call, so a handler that uses the message ends delivery
				// for all later entries.
				if(message.used) break;
			}
		}
		else if(debug) 
		{			
			if(handledListeners == null)
			{
				Debug.LogWarning(string.Format("There are no handled listeners [{0}]", messageType));
			}
			else if(!handledListeners.ContainsKey(messageType))
			{
				Debug.LogWarning(string.Format("{0} is not handled by any listeners", messageType));
			}
		}
	}
	
	public void PostSignal(int signal)
	{
		// A hash that never went through SignalHash is rejected with a warning and nothing is
		// dispatched.
		if(!MessengerSignal.HasSignal(signal))
		{
			Debug.LogWarning(string.Format("Failed to post signal [{0}]. All signals must be defined with Messenger.SignalHash (string); before being posted.", signal));
			return;
		}

		// A fresh message per post starts with used false.
		MessageSignal message = new MessageSignal(signal);

		Type messageType = message.GetType();

		if(handledListeners != null && handledListeners.ContainsKey(messageType))
		{
			handledListeners[messageType].RemoveAll(s => s == null || (s.handler.Target == null && !s.handler.Method.IsStatic)); //returns true if null
			
			if(debug) 
			{
				Debug.Log (string.Format("{0} (receivers {1})", messageType,
				                        handledListeners[messageType].FindAll(l => l.signal == signal).Count)
				                        );
			}
			
			HandledListener[] handled = handledListeners[messageType].ToArray();
			
			for(int i=0; i<handled.Length; i++)
			{
				// All signals share one list, so entries registered for other signals are passed
				// over here.
				if( handled[i].signal == signal)
				{
					handled[i].handler.DynamicInvoke(message);
				}
				
				if(message.used) break;
			}
		}
		else if(debug) 
		{
			if(handledListeners == null)
			{
				Debug.LogWarning(string.Format("There are no handled listeners [{0}]", messageType));
			}
			else if(!handledListeners.ContainsKey(messageType))
			{
				Debug.LogWarning(string.Format("{0} is not handelled by any listeners", messageType));
			}
		}
	}

	#region Builtin Functions
	/// <summary>
	/// Adopts this component only when no instance is set, so an existing singleton keeps its
	/// place.
	/// </summary>
	void Awake()
	{
		//assuming it's the first created...
		if(instance == null) instance = this;
	}
	/// <summary>
	/// Clearing the reference lets the next Instance access create a new Messenger while this one
	/// is disabled.
	/// </summary>
	void OnDisable()
	{
		if(instance == this)
		{
			instance = null;
		}
	}
	/// <summary>
	/// A re-enabled component reclaims the singleton only if nothing took its place meanwhile.
	/// </summary>
	void OnEnable()
	{
		if(instance == null)
		{
			instance = this;
		}
	}
	/// <summary>
	/// Marks quit so that Instance stops recreating the object while components are torn down.
	/// </summary>
	void OnApplicationQuit()
	{
		appClosing = true;
	}
	#endregion
}
