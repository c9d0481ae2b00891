/*
 * Static helpers for three kinds of object work. One ends a behaviour's part in the scene in a
 * chosen way, one finds a component on an object or its ancestors, and one sends string-named
 * messages by a chosen delivery method. Every switch ignores enum values it does not list.
 */
using UnityEngine;

public class bbGameObjectUtility
{
	/// <summary>
	/// Destroy modes remove the behaviour or its whole object, and the Disable modes keep the
	/// object so it can be re-enabled.
	/// </summary>
	public static void Destruct (Behaviour argBehaviour, bbDestructMode argDestructMode)
	{
		switch (argDestructMode)
		{
			case bbDestructMode.DestroyBehaviour:
				UnityEngine.Object.Destroy(argBehaviour);
				break;
			case bbDestructMode.DestroyGameObject:
				UnityEngine.Object.Destroy(argBehaviour.gameObject);
				break;
			case bbDestructMode.DisableBehaviour:
				argBehaviour.enabled = false;
				break;			
			case bbDestructMode.DisableGameObject:
				argBehaviour.gameObject.SetActive(false);
				break;
			// Passing true includes already-inactive children, so the root and every descendant
			// end up inactive.
			case bbDestructMode.DisableGameObjectRecursive:
				foreach (Transform t in argBehaviour.GetComponentsInChildren<Transform>(true))
					t.gameObject.SetActive(false);
				break;
		}
	}
	
	/// <summary>
	/// Checks the object itself first, then walks up the parents. Returns null when no ancestor has
	/// the component.
	/// </summary>
	public static Component GetComponentInAncestor (GameObject argGameObject, System.Type argComponentType)
	{
		GameObject currentGo = argGameObject;
		Component component = currentGo.GetComponent(argComponentType);
		
		while (component == null)
		{
			Transform parent = currentGo.transform.parent;
			
			if (parent == null)
				break;
			
			currentGo = parent.gameObject;
			
			if (currentGo == null)
				break;
			
			component = currentGo.GetComponent(argComponentType);
		}
		
		return component;
	}
	
	/// <summary>
	/// DontRequireReceiver keeps a message that no script handles from raising an error.
	/// </summary>
	public static void PostMessage (Component argComponent, bbMessageDelivery argDelivery, string argMethodName)
	{
		switch (argDelivery)
		{
		case bbMessageDelivery.BroadcastMessage:
			argComponent.BroadcastMessage(argMethodName, SendMessageOptions.DontRequireReceiver);
			break;
		case bbMessageDelivery.SendMessage:
			argComponent.SendMessage(argMethodName, SendMessageOptions.DontRequireReceiver);
			break;
		case bbMessageDelivery.SendMessageUpwards:
			argComponent.SendMessageUpwards(argMethodName, SendMessageOptions.DontRequireReceiver);
			break;
		}
	}
	
	/// <summary>
	/// Same delivery choice as above, passing one argument to the receiving method.
	/// </summary>
	public static void PostMessage (Component argComponent, bbMessageDelivery argDelivery, string argMethodName, object argParameter)
	{
		switch (argDelivery)
		{
		case bbMessageDelivery.BroadcastMessage:
			argComponent.BroadcastMessage(argMethodName, argParameter, SendMessageOptions.DontRequireReceiver);
			break;
		case bbMessageDelivery.SendMessage:
			argComponent.SendMessage(argMethodName, argParameter, SendMessageOptions.DontRequireReceiver);
			break;
		case bbMessageDelivery.SendMessageUpwards:
			argComponent.SendMessageUpwards(argMethodName, argParameter, SendMessageOptions.DontRequireReceiver);
			break;
		}
	}
	
	/// <summary>
	/// GameObject form of the component overload, without an argument.
	/// </summary>
	public static void PostMessage (GameObject argGameObject, bbMessageDelivery argDelivery, string argMethodName)
	{
		switch (argDelivery)
		{
		case bbMessageDelivery.BroadcastMessage:
			argGameObject.BroadcastMessage(argMethodName, SendMessageOptions.DontRequireReceiver);
			break;
		case bbMessageDelivery.SendMessage:
			argGameObject.SendMessage(argMethodName, SendMessageOptions.DontRequireReceiver);
			break;
		case bbMessageDelivery.SendMessageUpwards:
			argGameObject.SendMessageUpwards(argMethodName, SendMessageOptions.DontRequireReceiver);
			break;
		}
	}
	
	/// <summary>
	/// GameObject form that passes one argument.
	/// </summary>
	public static void PostMessage (GameObject argGameObject, bbMessageDelivery argDelivery, string argMethodName, object argParameter)
	{
		switch (argDelivery)
		{
		case bbMessageDelivery.BroadcastMessage:
			argGameObject.BroadcastMessage(argMethodName, argParameter, SendMessageOptions.DontRequireReceiver);
			break;
		case bbMessageDelivery.SendMessage:
			argGameObject.SendMessage(argMethodName, argParameter, SendMessageOptions.DontRequireReceiver);
			break;
		case bbMessageDelivery.SendMessageUpwards:
			argGameObject.SendMessageUpwards(argMethodName, argParameter, SendMessageOptions.DontRequireReceiver);
			break;
		}
	}
}
