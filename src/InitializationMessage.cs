/*
 * Posts one message to its own GameObject at a chosen start-up event (Awake, OnEnable or Start)
 * and then removes itself. Add attaches and configures it from code, and PostMessage passes the
 * message to bbGameObjectUtility.PostMessage, adding the parameter only when one is set.
 */
using UnityEngine;

[AddComponentMenu("DorreFen Toolkit/GameObject/InitializationMessage")]
public class InitializationMessage : MonoBehaviour
{
	public bbInitializationEvent initialization = bbInitializationEvent.Start;
	public bbMessageDelivery delivery;
	public string message;
	public string messageParameter;
	
	/// <summary>
	/// Convenience overload; the null parameter makes PostMessage use the call without a parameter.
	/// </summary>
	public static void Add(GameObject argGameObject, bbInitializationEvent argInitialization, bbMessageDelivery argDelivery, string argMessage)
	{
		Add(argGameObject, argInitialization, argDelivery, argMessage, null);
	}
	
	public static void Add(GameObject argGameObject, bbInitializationEvent argInitialization, bbMessageDelivery argDelivery, string argMessage, string argMessageParameter)
	{
		InitializationMessage im = argGameObject.AddComponent<InitializationMessage>();
		im.initialization = argInitialization;
		im.delivery = argDelivery;
		im.message = argMessage;
		im.messageParameter = argMessageParameter;
		// On an active object AddComponent has already run Awake and OnEnable with the Start
		// setting, so those events post here.
		if( (argInitialization == bbInitializationEvent.Awake || argInitialization == bbInitializationEvent.OnEnable) && argGameObject.activeInHierarchy ) {
			im.PostMessage();
		}
	}
	
	public void PostMessage()
	{
		// Delivery None or an empty message posts nothing.
		if( delivery != bbMessageDelivery.None && message.Length > 0 ) {
			if( !string.IsNullOrEmpty(messageParameter) ) {
				bbGameObjectUtility.PostMessage(gameObject, delivery, message, messageParameter);
			} else {
				bbGameObjectUtility.PostMessage(gameObject, delivery, message);
			}
		}
		// The component is removed whether or not anything was posted, so it does not stay to post
		// again.
		Destroy(this);
	}
	
	
	// Messages
	
	void Awake()
	{
		if( initialization == bbInitializationEvent.Awake ) {
			PostMessage();
		}
	}
	
	void Start()
	{
		if( initialization == bbInitializationEvent.Start ) {
			PostMessage();
		}
	}
	
	void OnEnable()
	{
		if( initialization == bbInitializationEvent.OnEnable ) {
			PostMessage();
		}
	}
}
