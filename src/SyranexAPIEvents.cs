using System.Collections;
using UnityEngine;

namespace Assets.SyranexAPI.Scripts {
	// Sends the ride's events to the server.
	public class SyranexAPIEvents : MonoBehaviour {
		public static SyranexAPIEvents Instance;

		public string serverName;

		public enum EventType { AttractionStart, AttractionEnd }

		void Awake () {
			Instance = this;
		}

		public void SendCustomEvent (EventType type, string[] parameters, string value) {
			StartCoroutine(SendEvent(type, parameters, value));
		}

		IEnumerator SendEvent (EventType type, string[] parameters, string value) {
			WWWForm wwwForm = new WWWForm();

			string jsonStr = "{";
			jsonStr += "\"event\":\"" + type + "\",";
			jsonStr += "\"parameters\":[\"" + string.Join("\",\"", parameters) + "\"],";
			jsonStr += "\"value\":\"" + value + "\",";
			jsonStr += "\"device_id\":\"" + SystemInfo.deviceUniqueIdentifier + "\"}";

			wwwForm.AddField("data", jsonStr);

			WWW www = new WWW(serverName + "events", wwwForm);
			yield return www;
		}
	}
}
