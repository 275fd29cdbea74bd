using UnityEngine;
using UnityEngine.EventSystems;

// A gaze trigger: the gaze entering the object starts the action, leaving it stops it.
public abstract class TriggerEyes : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {

	public abstract void StartAction();
	public abstract void StopAction();

	public void OnPointerEnter (PointerEventData eventData) {
		StartAction();
	}

	public void OnPointerExit (PointerEventData eventData) {
		StopAction();
	}
}
