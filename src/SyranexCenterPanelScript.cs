using UnityEngine;

// The game-center panel: shows the view of one type.
public class SyranexCenterPanelScript : MonoBehaviour {
	public enum ShowType { needInternet }

	public GameObject needInternet;

	public void ChangeType (ShowType type) {
		needInternet.SetActive(type == ShowType.needInternet);
	}
}
