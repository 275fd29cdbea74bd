using UnityEngine;

// Base of the cabin triggers: the cabin passing through the trigger activates it.
public abstract class TriggerBase : MonoBehaviour {
	public GameObject TargetObject;

	public abstract void myActivate(Cabin cab);

	void OnTriggerEnter (Collider other) {
		// Only a collider that carries a Cabin activates the trigger.
		Cabin cab = other.GetComponent<Cabin>();
		if (cab != null) {
			myActivate(cab);
		}
	}
}
