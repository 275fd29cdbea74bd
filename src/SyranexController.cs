using UnityEngine;

// The VR camera rig.
public class SyranexController : MonoBehaviour {
	public static Camera vrCamera;

	void Awake () {
		vrCamera = GetComponent<Camera>();
	}
}
