using UnityEngine;

// The gaze pointer; TriggerLever destroys it when the ride starts.
public class VR_UIpointer : MonoBehaviour {
}
