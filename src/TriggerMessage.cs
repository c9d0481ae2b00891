/*
 * Sends a list of messages, then hands itself to a destruct call, when one chosen Unity physics
 * callback fires. Every callback checks triggerMode, and only the matching one calls Trigger.
 * Trigger posts each message to its receiver with its delivery mode, then passes this component
 * and destructMode to bbGameObjectUtility.Destruct.
 */
using System;
using UnityEngine;

[AddComponentMenu("DorreFen Toolkit/Physics/TriggerMessage")]
public class TriggerMessage : MonoBehaviour
{
	[Serializable]
	public class TriggerInfo
	{
		public bbMessageDelivery delivery;
   		public GameObject receiver;
    	public string message;
	}
	
	public TriggerInfo[] triggers;
	public bbPhysicsEvent triggerMode = bbPhysicsEvent.OnTriggerEnter;
	public bbDestructMode destructMode = bbDestructMode.DestroyGameObject;
	
	public void Trigger()
	{
		// Trigger is public, so code can fire it whatever triggerMode is set. With no triggers
		// array it returns before anything is destructed.
		if (triggers == null) return;
		
		foreach (TriggerInfo trigger in this.triggers)
		{
			bbGameObjectUtility.PostMessage(trigger.receiver, trigger.delivery, trigger.message);
		}
		
		bbGameObjectUtility.Destruct(this, this.destructMode);
	}
	
	void OnCollisionEnter (Collision collision)
	{	
		if (this.triggerMode == bbPhysicsEvent.OnCollisionEnter)
		{
			Trigger();
		}
	}
	
	void OnCollisionExit(Collision collision)
	{
		if (this.triggerMode == bbPhysicsEvent.OnCollisionExit)
		{	
			Trigger();
		}
	}
	
	void OnCollisionStay(Collision collision)
	{
		// Stay modes call Trigger on every physics step that the contact lasts, not just once.
		if (this.triggerMode == bbPhysicsEvent.OnCollisionStay)
		{	
			Trigger();
		}
	}
	
	void OnControllerColliderHit(ControllerColliderHit hit)
	{
		if (this.triggerMode == bbPhysicsEvent.OnControllerColliderHit)
		{	
			Trigger();
		}
	}

	void OnDrawGizmos()
	{
		Gizmos.color = new Color(0f, 0f, 1f, 0.3f);
		// Draws a translucent blue unit cube at the object's position in the editor.
		Gizmos.DrawCube(this.transform.position, Vector3.one);
	}

	void OnJointBreak(float breakForce)
	{
		if (this.triggerMode == bbPhysicsEvent.OnJointBreak)
		{
			Trigger();
		}
	}
	
	void OnTriggerEnter(Collider argOther)
	{
		if (this.triggerMode == bbPhysicsEvent.OnTriggerEnter)
		{	
			Trigger();
		}
	}

	void OnTriggerExit(Collider argOther)
	{	
		if (this.triggerMode == bbPhysicsEvent.OnTriggerExit)
		{	
			Trigger();
		}
	}
	
	void OnTriggerStay(Collider argOther)
	{
		if (this.triggerMode == bbPhysicsEvent.OnTriggerStay)
		{	
			Trigger();
		}
	}
}
