/*
 * Declares selectors for message delivery, initialization, physics and mouse callbacks, and
 * destruct behaviour. Each enum ends in None, whose value equals the count of real options.
 */
using UnityEngine;

public enum bbMessageDelivery
{
    /// <summary>
    /// These three names match Unity's GameObject messaging methods.
    /// </summary>
    BroadcastMessage,
    SendMessage,
    SendMessageUpwards,
    None
}

public enum bbInitializationEvent
{
    Awake,
    Start,
    OnEnable,
    None
}

public enum bbPhysicsEvent
{
    OnCollisionEnter,
    OnCollisionExit,
    OnCollisionStay,
    OnControllerColliderHit,
    OnJointBreak,
    OnTriggerEnter,
    OnTriggerExit,
    OnTriggerStay,
    None
}

public enum bbMouseEvent
{
    OnMouseDown,
    OnMouseDrag,
    OnMouseEnter,
    OnMouseExit,
    OnMouseOver,
    OnMouseUp,
    None
}

public enum bbDestructMode
{
    DestroyBehaviour,
    DestroyGameObject,
    DisableBehaviour,
    DisableGameObject,
    DisableGameObjectRecursive,
    None
}
