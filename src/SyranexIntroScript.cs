/*
 * At scene start, this schedules loading the next scene after timeToLoad seconds and posts a JSON
 * string of device, screen and VR details to the server. During the last fadeTime seconds before
 * the load, it raises the alpha of the attached renderer's material on each GUI pass. Start caches
 * the renderer that OnGUI uses.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SyranexIntroScript : MonoBehaviour {
	public string serverName;
	public string appName;
	public float timeToLoad, fadeTime;
	Renderer rend;

	void Start () {
		// Invoke finds the method by name, so this string must stay equal to LoadLevel's name.
		Invoke("LoadLevel", timeToLoad);

		rend = GetComponent<Renderer>();

		StartCoroutine(SendDeviceInfo());
	}

    IEnumerator SendDeviceInfo()
    {
		WWWForm form = new WWWForm();
        // Each pair ends with a comma, and the memory-size entry closes the object, so new fields
        // go before it.
        string jsonStr = "{";

        // Add some device specific info
        jsonStr += "\"device_id\":\""+SystemInfo.deviceUniqueIdentifier+"\",";
        jsonStr += "\"device_model\":\"" + SystemInfo.deviceModel + "\",";
        jsonStr += "\"device_graphicMemorySize\":\"" + SystemInfo.graphicsMemorySize + "\",";
        jsonStr += "\"device_maxTextureSize\":\"" + SystemInfo.maxTextureSize + "\",";
        jsonStr += "\"device_supportsAccelerometer\":\"" + SystemInfo.supportsAccelerometer + "\",";
        jsonStr += "\"device_supportsGyroscope\":\"" + SystemInfo.supportsGyroscope + "\",";
        jsonStr += "\"device_operatingSystemInfo\":\"" + SystemInfo.operatingSystem + "\",";
        jsonStr += "\"resolution\":\"" + Screen.width + "x" + Screen.height + "\",";
        jsonStr += "\"device_operatingSystem\":\"Android\",";
        jsonStr += "\"application_name\":\"" + appName + "\",";
        jsonStr += "\"locale\":\"" + Application.systemLanguage.ToString() + "\",";

        // Both branches write the same two keys, so the payload's key set does not change when no
        // headset is present.
        if(UnityEngine.VR.VRDevice.isPresent)
        {
            jsonStr += "\"vr_device\":\"" + UnityEngine.VR.VRDevice.model + "\",";
            jsonStr += "\"vr_device_family\":\"" + UnityEngine.VR.VRDevice.family + "\",";
        } else {
            jsonStr += "\"vr_device\":\"unknown\",";
            jsonStr += "\"vr_device_family\":\"unknown\",";
        }

        jsonStr += "\"device_systemMemorySize\":\"" + SystemInfo.systemMemorySize + "\"}";

        MonoBehaviour.print(jsonStr);

		form.AddField("data", jsonStr);

		// Because "deviceinfo" is appended directly, serverName should end with the path
		// separator.
		WWW www = new WWW(serverName + "deviceinfo", form);

		// The coroutine only waits for the request to finish and never reads the response.
		yield return www;
    }
	
	void LoadLevel() {
		// This loads the scene that follows the current one in build order.
		Application.LoadLevel (Application.loadedLevel + 1);
	}

	void OnGUI () {
		if (Time.timeSinceLevelLoad > (timeToLoad - fadeTime)) {
			// With timeToLoad 5 and fadeTime 1, at 4.5s alpha is (4.5-5+1)/1 = 0.5, and it reaches
			// 1 when the load fires.
			float alpha = (Time.timeSinceLevelLoad - timeToLoad + fadeTime) / fadeTime;
			rend.material.color = new Color (1, 1, 1, alpha);
		}
	}
}
