/*
 * Loads a full-screen image banner from a remote server, shows it over a hidden scene, and then
 * moves on to the next level. VRadsManager is a persistent singleton. Its Awake starts
 * LoadSettings, which reads the banner ID, then LoadResources, which fetches the close-button
 * texture and sets initialized, then LoadFullScreenBanner, which requests banner JSON, downloads
 * the image, queues it and raises OnFullScreenBannerLoadEvent. ShowFullScreenBanner parks the
 * other root objects under a disabled parent, runs VRadsFullScreenBannerScript.PlayBanner,
 * restores them and passes the result string to a callback. Each stage reports an event for the
 * banner session through SendVRadsEvent.
 */
#pragma warning disable 0162
 
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
 
using SimpleJSON;

public class VRadsTestSceneScript : MonoBehaviour {
    void Start () {
        // Both stored strings default to empty, so on a first run both lengths are 0 and the
        // banner is requested. If either string has 5 or more characters, the banner is skipped
        // and the next level loads at once.
        if (PlayerPrefs.GetString("FibT_accStatus", string.Empty).Length < 5 && PlayerPrefs.GetString("FibT_fgcStatus", string.Empty).Length < 5) {
            // The handler is subscribed before Init so the load outcome reaches it, and OnDestroy
            // removes it so the static event stops calling into this object once it is destroyed.
            VRadsManager.OnFullScreenBannerLoadEvent += HandleOnFullScreenBannerLoadEvent;
            VRadsManager.Init();
        } else {
            Application.LoadLevel(Application.loadedLevel+1);
        }
    }

    void HandleOnFullScreenBannerLoadEvent (string error) {
        // Any outcome other than "Loaded", such as "NoID", "BadRequest" or "SettingsError", counts
        // as failure and skips straight to the next level.
        if (error != "Loaded") {
            print ("OnFullScreenBannerLoadEvent error: " + error);
            Application.LoadLevel(Application.loadedLevel+1);
        } else {
            VRadsManager.ShowFullScreenBanner(ShowFullscreenBannerCallback);
        }
    }

    void ShowFullscreenBannerCallback (string result) {
        // The branches differ only in label: "Clicked", "Closed", "ShowTimeout" and anything else,
        // such as "NotAvailable" or "NotInitialized", all print the result and load the next
        // level.
        switch (result) {
            case "Clicked":
                print (result);
                Application.LoadLevel(Application.loadedLevel+1);
                break;
            case "Closed":
                print (result);
                Application.LoadLevel(Application.loadedLevel+1);
                break;
            case "ShowTimeout":
                print (result);
                Application.LoadLevel(Application.loadedLevel+1);
                break;
            default:
                print (result);
                Application.LoadLevel(Application.loadedLevel+1);
                break;
        }
    }

    void Update () {
    }

    void OnDestroy () {
        VRadsManager.OnFullScreenBannerLoadEvent -= HandleOnFullScreenBannerLoadEvent;
    }
}
 
/// <summary>
/// Draws one banner across the screen. OnGUI sets result and canExit on input, and PlayBanner polls
/// canExit every frame to know when to finish.
/// </summary>
public class VRadsFullScreenBannerScript : MonoBehaviour {
    private VRadsManager.FullScreenBanner bannerInfo = null;
    public string result;
    private float startTime;
    private bool canExit;

    /// <summary>
    /// __ShowFullScreenBanner waits on this coroutine and then reads result. A camera with a black
    /// solid clear is added because every other scene object, cameras included, has been
    /// deactivated, so nothing else would clear the screen.
    /// </summary>
    public IEnumerator PlayBanner (VRadsManager.FullScreenBanner _bannerInfo) {
        Camera cam = gameObject.AddComponent<Camera>();
        cam.clearFlags = CameraClearFlags.SolidColor;
        cam.backgroundColor = new Color(0.0f, 0.0f, 0.0f, 1.0f);
        bannerInfo = _bannerInfo;
        startTime = Time.realtimeSinceStartup;
        StartCoroutine (VRadsManager.instance.SendVRadsEvent (bannerInfo.sessionId, "shown"));
        canExit = false;
        // result starts as "ShowTimeout" and only a close or click in OnGUI overwrites it, so when
        // the time limit runs out this is the value the caller sees and a "timeout" event is sent.
        result = "ShowTimeout";
        // Real time is used, so the 30-second limit holds even when Time.timeScale is 0. For
        // example, with startTime 10.0 the loop ends at the first frame after 40.0 unless canExit
        // was set.
        while (!canExit && !(Time.realtimeSinceStartup - startTime > 30.0f)){
            yield return new WaitForEndOfFrame ();
        }
        if (result == "ShowTimeout") {
            StartCoroutine (VRadsManager.instance.SendVRadsEvent (bannerInfo.sessionId, "timeout"));
        }
    }

    void OnGUI () {
        // bannerInfo stays null until PlayBanner assigns it, so nothing is drawn or clickable
        // before the banner starts.
        if (bannerInfo != null) {
            GUI.DrawTexture(new Rect (0.0f, 0.0f, Screen.width, Screen.height), bannerInfo.bannerPicture, ScaleMode.ScaleAndCrop);

            GUIStyle labelStyle = GUI.skin.GetStyle("Label");

            // The close button appears only after 3 seconds of real time, as a square 15% of
            // screen width wide in the top-right corner. On a 1920-pixel-wide screen it is 288 by
            // 288 at x 1632.
            if (Time.realtimeSinceStartup - startTime > 3.0f) {
                if (GUI.Button (new Rect (Screen.width-Screen.width*0.15f, 0.0f, Screen.width*0.15f, Screen.width*0.15f), VRadsManager.closeButtonTexture, labelStyle)) {
                    StartCoroutine (VRadsManager.instance.SendVRadsEvent (bannerInfo.sessionId, "closed"));
                    result = "Closed";
                    canExit = true;
                }
            }

            // An invisible button covering the whole screen turns any other press into a click.
            // The link is opened by the manager afterwards, not here.
            if (GUI.Button (new Rect (0.0f, 0.0f, Screen.width, Screen.height), string.Empty, labelStyle)) {
                StartCoroutine (VRadsManager.instance.SendVRadsEvent (bannerInfo.sessionId, "clicked"));
                print ("URL to redirect: "+ bannerInfo.urlToRedirect);
                result = "Clicked";
                canExit = true;
            }
        }
    }
}
 
/// <summary>
/// Static members (instance, closeButtonTexture, initialized and the load event) are how the other
/// two classes reach this single persistent manager.
/// </summary>
public class VRadsManager : MonoBehaviour {

    /// <summary>
    /// LoadFullScreenBanner fills one of these from the link_url, image_url, session and type
    /// fields of the answer plus the downloaded texture.
    /// </summary>
    public class FullScreenBanner {
        public string urlToRedirect;
        public Texture2D bannerPicture;
        public string bannerPictureUrl;
        public string sessionId;
        public string type;
    }

    public static VRadsManager instance;
    public static Texture2D closeButtonTexture;

    
    /// <summary>
    /// Set from the settings file. A null value or one shorter than 3 characters makes the banner
    /// load raise "NoID".
    /// </summary>
    private string fullScreenBannerID;   
    /// <summary>
    /// Created on the first successful load. Index 0 is always the banner shown next.
    /// </summary>
    private List<FullScreenBanner> fullScreenBannersList;

    public delegate void FullScreenBannerLoadEvent (string error);
    public static event FullScreenBannerLoadEvent OnFullScreenBannerLoadEvent;

    public static void _FullScreenBannerLoadEvent (string error) {
        // The event is only invoked when it has subscribers, because invoking a null event would
        // throw.
        if (OnFullScreenBannerLoadEvent != null) {
            OnFullScreenBannerLoadEvent (error);
        }
    }

    /// <summary>
    /// Only LoadResources sets this to true, once the close-button texture has loaded. It gates
    /// both showing banners and starting the banner load.
    /// </summary>
    private static bool _initialized = false;
    public static bool initialized {
        get { return _initialized; }
        set { _initialized = value; }
    }

    public static void Init () {
        if (initialized) {
            return;
        } else {
            // Adding the component runs Awake, which starts the loading chain. initialized stays
            // false until the resources arrive, so a repeated Init in that window creates another
            // object, which Awake destroys because instance is already set.
            GameObject managerGO = new GameObject("VRadsManager");
             managerGO.AddComponent<VRadsManager>();
        }
    }

    IEnumerator LoadFullScreenBanner () {
        // Each failure below sends its own event name, logs, raises "BadRequest" and stops, so
        // listeners hear exactly one outcome per load.
        if (fullScreenBannerID == null || fullScreenBannerID.Length < 3) {
            _FullScreenBannerLoadEvent ("NoID");
        } else {
            FullScreenBanner fullScreenBanner = new FullScreenBanner();
                 
            WWWForm bannerRequestForm = new WWWForm();
            bannerRequestForm.AddField("data", "Tri lososja jarjat losja");
            print ("Ad request: http://ad.syranex.ru/ad/" + fullScreenBannerID);
            // The form's own headers are used as the base and two extra headers carrying the
            // device identifier and system language are added to them.
            Hashtable headers = bannerRequestForm.headers;
            headers["X-Device"] = string.Empty + SystemInfo.deviceUniqueIdentifier;
            headers["X-Language"] = string.Empty + Application.systemLanguage;
            WWW bannerRequest = new WWW("http://ad.syranex.ru/ad/" + fullScreenBannerID, bannerRequestForm.data, headers);
            yield return bannerRequest;
            if (!(bannerRequest.error == null || bannerRequest.error == string.Empty)) {
                StartCoroutine (instance.SendVRadsEvent (fullScreenBanner.sessionId, "noanswer"));
                Debug.Log ("VRads: error fullScreenBanner request ("+ bannerRequest.error +")");
                _FullScreenBannerLoadEvent ("BadRequest");
                yield break;
            } else {
                print ("Ad request answer: " + bannerRequest.text);
            }
            JSONNode requestJson = JSON.Parse (bannerRequest.text);
            if (requestJson == null) {
                StartCoroutine (instance.SendVRadsEvent (fullScreenBanner.sessionId, "nojson"));
                Debug.Log ("VRads: error fullScreenBanner request answer ("+ bannerRequest.error +")");
                _FullScreenBannerLoadEvent ("BadRequest");
                yield break;
            }
            // The answer is rejected if it has any non-empty "error" field, or if link_url,
            // image_url, session or type is missing or empty.
            if ((requestJson["error"] != null && requestJson["error"] != string.Empty) || requestJson["link_url"] == null || requestJson["link_url"] == string.Empty || requestJson["image_url"] == null || requestJson["image_url"] == string.Empty || requestJson["session"] == null || requestJson["session"] == string.Empty || requestJson["type"] == null || requestJson["type"] == string.Empty) {
                StartCoroutine (instance.SendVRadsEvent (fullScreenBanner.sessionId, "answerformaterror"));
                Debug.Log ("VRads: error fullScreenBanner request answer ("+ bannerRequest.error +")");
                _FullScreenBannerLoadEvent ("BadRequest");
                yield break;
            }
            fullScreenBanner.urlToRedirect = requestJson["link_url"];
            fullScreenBanner.sessionId = requestJson["session"];
            fullScreenBanner.bannerPictureUrl = requestJson["image_url"];
            fullScreenBanner.type = requestJson["type"];
                    print ("Downloading picture: " + fullScreenBanner.bannerPictureUrl);
            WWW bannerDownload = new WWW(fullScreenBanner.bannerPictureUrl);
                    print ("Dowloaded");
            yield return bannerDownload;
            if (!(bannerDownload.error == null || bannerDownload.error == string.Empty)) {
                StartCoroutine (instance.SendVRadsEvent (fullScreenBanner.sessionId, "downloaderror"));
                Debug.Log ("VRads: error fullScreenBanner download ("+ bannerDownload.error +")");
                _FullScreenBannerLoadEvent ("BadRequest");
                yield break;
            }
            fullScreenBanner.bannerPicture = bannerDownload.textureNonReadable;
            // A null texture from the downloaded bytes is reported as a "decodeerror".
            if (fullScreenBanner.bannerPicture == null) {
                StartCoroutine (instance.SendVRadsEvent (fullScreenBanner.sessionId, "decodeerror"));
                Debug.Log ("VRads: error fullScreenBanner download picture ("+ bannerRequest.error +")");
                _FullScreenBannerLoadEvent ("BadRequest");
                yield break;
            }

            if (fullScreenBannersList == null) {
                fullScreenBannersList = new List<FullScreenBanner>();
            }
            fullScreenBannersList.Add (fullScreenBanner);

            // "received" is sent and "Loaded" raised only after the banner is in the queue, so a
            // show started from the handler finds it.
            StartCoroutine (instance.SendVRadsEvent (fullScreenBanner.sessionId, "received"));
                
            _FullScreenBannerLoadEvent("Loaded");
        }
    }

    /// <summary>
    /// Sends a GET request reporting one event type for a session. Callers start it as a coroutine
    /// and never wait for it or read the response.
    /// </summary>
    public IEnumerator SendVRadsEvent (string eventID, string eventType) {
        print ("Event: http://ad.syranex.ru/event/" + eventID + "?event=" + eventType);
        WWW bannerRequest = new WWW("http://ad.syranex.ru/event/" + eventID + "?event=" + eventType);
        yield return bannerRequest;
    }

    /// <summary>
    /// The callback is optional. Before initialized is set, the callback gets "NotInitialized" at
    /// once and nothing is shown.
    /// </summary>
    public static void ShowFullScreenBanner (System.Action <string> callback = null) {
        if (!initialized) {
            if (callback != null) {
                callback ("NotInitialized");
            }
            return;
        } else {
            instance._ShowFullScreenBanner (callback);
        }
    }

    // Метод для запуска корутины
    public void _ShowFullScreenBanner (System.Action <string> callback) {
        StartCoroutine (__ShowFullScreenBanner (callback));
    }
    
    IEnumerator __ShowFullScreenBanner (System.Action <string> callback) {
        // With nothing queued, the callback gets "NotAvailable" and the scene is left untouched.
        if (fullScreenBannersList == null || fullScreenBannersList.Count <= 0) {
            if (callback != null) {
                callback ("NotAvailable");
            }
            yield break;
        }

        // Every other active root object is moved under one temporary parent, and deactivating
        // that parent hides the whole scene while the banner plays. The manager's own object is
        // excluded so this coroutine keeps running.
        GameObject[] gos = GameObject.FindObjectsOfType<GameObject>();
        GameObject tempSuperParent = new GameObject ("___VRads___superParent");

        foreach (GameObject go in gos) {
            if ((go.transform != null) && (go.transform.parent == null)) {
                if (go != gameObject) {
                    go.transform.SetParent (tempSuperParent.transform);
                }
            }
        }

        tempSuperParent.SetActive (false);
        
        GameObject tempFullScreenBanner = new GameObject ("___VRads___fullScreenBanner");
        VRadsFullScreenBannerScript fsbs = tempFullScreenBanner.AddComponent<VRadsFullScreenBannerScript>();


            // The banner at the front of the queue is always the one played.
            yield return StartCoroutine (fsbs.PlayBanner(fullScreenBannersList[0]));

        string result = fsbs.result;
        Destroy (tempFullScreenBanner);

        // Child 0 is detached repeatedly until none remain, which returns each object to the root
        // level even as the child list shrinks. This must finish before the parent is destroyed,
        // or the objects would be destroyed with it.
        while (tempSuperParent.transform.childCount > 0) {
            tempSuperParent.transform.GetChild (0).SetParent (null);
        }

        Destroy (tempSuperParent);

        // Click URL
        if (result == "Clicked") {
            Application.OpenURL (fullScreenBannersList[0].urlToRedirect);
            fullScreenBannersList.RemoveAt (0);
        }
        // End of Click URL
        
        if (callback != null) {
            callback (result);
        }
    }

    string GetResourcePath (string endPath) {
        string loaderPath = string.Empty;
        if (Application.platform == RuntimePlatform.Android) {
            loaderPath = "file://" + Application.streamingAssetsPath + string.Empty + endPath;
        } else {
            loaderPath = Application.streamingAssetsPath + string.Empty + endPath;
        }

        return loaderPath;
    }

    IEnumerator LoadResources () {
        string resourcePath = GetResourcePath ("/Syranex/VRads/VRadsCloseButton.png");
        
        WWW loaderWWW = new WWW(resourcePath);       
        yield return loaderWWW;
        // On a load error this returns with initialized still false, which LoadSettings reports as
        // "SettingsError".
        if (loaderWWW.error != null && loaderWWW.error != string.Empty) {
            yield break;
        }
        closeButtonTexture = loaderWWW.textureNonReadable;

        initialized = true;
    }

    /// <summary>
    /// Steps run in a fixed order: the settings supply the banner ID, the resources then set
    /// initialized, and only then is the banner load started.
    /// </summary>
    IEnumerator LoadSettings () {
        string settingsPath = GetResourcePath ("/Syranex/VRads/VRadsSettings.dat");
        
        WWW settingsWWW = new WWW(settingsPath);       
        yield return settingsWWW;
        if (settingsWWW.error == null || settingsWWW.error == string.Empty) {
            JSONNode json = JSON.Parse (settingsWWW.text);
            // When the file lacks fullScreenBannerID, the field stays null and the later banner
            // load raises "NoID".
            if (json["fullScreenBannerID"] != null) {
                fullScreenBannerID = json["fullScreenBannerID"];
            }

            yield return StartCoroutine (LoadResources ());

            if (initialized) {
                StartCoroutine (LoadFullScreenBanner());
            } else {
                Debug.Log ("VRads: Cannot load resources (did you deleted StreamingResources/Syranex/VRads or any of it's files?)");
                _FullScreenBannerLoadEvent("SettingsError");
            }
        } else {
            Debug.Log ("VRads: Cannot load settings ("+settingsWWW.error+")");
            _FullScreenBannerLoadEvent ("SettingsError");
        }
    }

    void Awake () {
        // The first manager becomes instance and survives scene loads. Any later copy is destroyed
        // at once, so only one loading chain ever runs.
        if (instance != null) {
            if (instance != this) {
                DestroyImmediate(gameObject);
            }
        } else {
            instance = this;
            DontDestroyOnLoad (gameObject);
            StartCoroutine (LoadSettings ());
        }
    }

	void Start () {
	}
	
	void Update () {
	}
} 
