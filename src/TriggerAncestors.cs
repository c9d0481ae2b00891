using UnityEngine;

[AddComponentMenu("DorreFen Toolkit/GameObject/Trigger Ancestors")]
public class TriggerAncestors : MonoBehaviour
{
	public bool	sendThis;
	public GameObject parent;
	public string	triggerEnter = "OnDecendantTriggerEnter";
	public string	triggerExit  = "OnDecendantTriggerExit";
	public string	triggerStay  = "OnDecendantTriggerStay";
	
	void	Start() {
		if( transform.parent != null ) {
			if( parent == null ) {
				parent = transform.parent.gameObject;
			}
		} else {
				// With no parent there is no one to forward to, so the component turns itself off.
				// Trigger callbacks still reach a disabled script, so each one tests parent too.
				enabled = false;
		}
	}

	void 	OnTriggerEnter(Collider other) {
		if( parent != null && !string.IsNullOrEmpty(triggerEnter) ) {
			// With sendThis the receiver gets this child's collider instead of the other one.
			parent.SendMessage( triggerEnter , sendThis ? collider : other,
					SendMessageOptions.DontRequireReceiver );
		}
	}

	void 	OnTriggerExit(Collider other) {
		if( parent != null && !string.IsNullOrEmpty(triggerExit) ) {
			parent.SendMessage( triggerExit , sendThis ? collider : other,
					SendMessageOptions.DontRequireReceiver );
		}
	}

	void 	OnTriggerStay(Collider other) {
		if( parent != null && !string.IsNullOrEmpty(triggerStay) ) {
			parent.SendMessage( triggerStay , sendThis ? collider : other,
					SendMessageOptions.DontRequireReceiver );
		}
	}
}
