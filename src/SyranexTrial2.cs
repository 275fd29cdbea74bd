/*
 * Tracks a device's trial, purchase and membership state for a Unity app, shows an in-scene panel
 * with Settings, Buy and GameCenter pages, and talks to an HTTP server. On Start, the surviving
 * instance runs SyranexTrialCheck. That coroutine either refreshes a known device through
 * CheckAccountActivation or registers it through SingUpSilent, then opens the Buy page when the
 * tries are used up. Every request coroutine accepts a reply only when CheckServerAnswer finds a
 * "SIGN" header equal to a SHA-1 hash of the secret key, device id, app name and reply body.
 * Results are stored in PlayerPrefs under "FibT_" keys, and SetOfflineSign must be rerun after any
 * change so that CheckOfflineSign still matches on the next start. The remaining tries are stored
 * encoded through TriCode and TriDecode, and TriLast spends them and may block the app.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;
using System;
using System.Security.Cryptography;
using System.Text;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Awake keeps one live instance and publishes it through the static instance field, so other
/// scripts reach the request coroutines and TriLast through it.
/// </summary>
public class SyranexTrial2 : MonoBehaviour {	
	
	/// <summary>
	/// With Free, an active membership alone prevents blocking; with HalfPrice, membership is
	/// ignored and only paid status prevents blocking.
	/// </summary>
	public enum PremiumFunction{
		Free,
		HalfPrice
	}
	/// <summary>
	/// With TriesCount, blocking happens once the decoded tries reach zero; with TrialLevelPart,
	/// every checked TriLast call blocks a non-paid device, and the start-up check does not block
	/// at all.
	/// </summary>
	public enum FreemiumType{
		TriesCount,
		TrialLevelPart
	}
#region PUBLIC_PARAMETERS	
	/// <summary>
	/// Receives the "status" value of the last accepted server reply.
	/// </summary>
	public string accStatus;
	public string isPaid;
	public string isMember;
	public string auth_tkt;

	public PremiumFunction premiumFunction;
	public FreemiumType freemiumType;
	
	public string appName;
	
	public Texture lineTex;
	public Texture setupTex;	
	
	GameObject currentUI;
	public GameObject settingsUI;
	public GameObject buyUI;
	public GameObject gameCenterUI;
	public Toggle settingsUIt;
	public Toggle buyUIt;
	public Toggle gameCenterUIt;
		
	bool flagBadConnection;
	
	public GameObject backButton;
	public RawImage mainUIgo;
	public CanvasGroup alphaPanel;
	
	public SyranexCenterPanelScript syranexCenterPanelScript;
	/// <summary>
	/// Frames played by _UIPanelAction when the panel opens or closes, one per rendered frame.
	/// </summary>
	public Texture[] animationPanel;
	
	/// <summary>
	/// Holds an EventSystem created only because none existed when the panel opened; closing the
	/// panel destroys it.
	/// </summary>
	GameObject tempEventSystem;
#endregion	
	public static SyranexTrial2 instance;

    /// <summary>
    /// Request coroutines reset this to empty and set it on failure; callers read it after the
    /// coroutine finishes, and SyranexTrialCheck uses a non-empty value to fall back to the offline
    /// membership expiry.
    /// </summary>
    public String lastError = string.Empty;

	/// <summary>
	/// Base URL; each request appends its endpoint name to it, such as "signup_silent", "ispaid" or
	/// "join".
	/// </summary>
	public String serverName = "http://192.168.1.169:6545/fibrumauth/auth/";
	public String payServerName = "http://192.168.1.169:6543/receipt/";
	
	/// <summary>
	/// Mixed into the paid and member hashes and into request and reply signatures; a changed value
	/// makes stored paid and member values stop matching and makes server replies fail
	/// CheckServerAnswer.
	/// </summary>
	private string secretKey = "YOUR_SECRET_KEY";
	
	public PanelType panelType = PanelType.Settings;
	
	public enum PanelType{ GameCenter, Buy, Settings }
	/// <summary>
	/// Activates exactly one of the three panel objects and sets the matching toggle on and the
	/// other two off, keeping toggles and visible page in step.
	/// </summary>
	public void SetPanel( PanelType _panelType ){
		panelType = _panelType;
		if( panelType == PanelType.Settings ){
			buyUI.SetActive( false );
            gameCenterUI.SetActive( false );
			settingsUI.SetActive( true );			
			settingsUIt.isOn 	= true;
			buyUIt.isOn 		= false;
            gameCenterUIt.isOn  = false;
		}else 
		if( panelType == PanelType.GameCenter ){
			settingsUI.SetActive( false );
            gameCenterUI.SetActive( true );
			buyUI.SetActive( false );
			settingsUIt.isOn 	= false;
			buyUIt.isOn 		= false;
            gameCenterUIt.isOn  = true;
		}else 
		if( panelType == PanelType.Buy ){
			settingsUI.SetActive( false );
            gameCenterUI.SetActive( false );
			buyUI.SetActive( true );			
			settingsUIt.isOn 	= false;
			buyUIt.isOn 		= true;
            gameCenterUIt.isOn  = false;
		}
	}	
	
	/// <summary>
	/// Toggle handler that acts only while its toggle is on, so calls made while SetPanel switches
	/// the toggle off change nothing.
	/// </summary>
	public void SettingsUIButton(){
		if( settingsUIt.isOn ){
			panelType = PanelType.Settings;
			SetPanel( panelType );
		}
	}	
	public void BuyUIButton(){		
		if( buyUIt.isOn ){
			panelType = PanelType.Buy;
			SetPanel( panelType );
		}
	}
    public void GameCenterUIButton() {
        if (gameCenterUIt.isOn)
        {
            panelType = PanelType.GameCenter;
            SetPanel(panelType);
        }
    }
	/// <summary>
	/// Every enable starts the panel on the Settings page.
	/// </summary>
	void OnEnable(){
		SetPanel( PanelType.Settings );
	}
	/// <summary>
	/// Destroy(this) removes only this component, not its GameObject; the main panel is hidden at
	/// load so OnGUI shows the setup button.
	/// </summary>
	void Awake(){		
		if( instance != null && instance != this ){
			Destroy( this );
		}		
		mainUIgo.gameObject.SetActive( false );
		instance = this;	
	}
	/// <summary>
	/// The server's "paid" value is stored verbatim in FibT_accStatus, so this returns true only if
	/// the server sent the Base64 SHA-1 of secret key, device id, app name and "paid"; a missing
	/// key reads as empty and does not match.
	/// </summary>
	public bool CheckIsPaid(){
		print("CheckIsPaid");
		string temp = secretKey + "" + SystemInfo.deviceUniqueIdentifier + "" + appName + "paid";
		
		if( PlayerPrefs.GetString("FibT_accStatus", "") == Hash(temp) )
		{
                return true;
		}
		return false;
	}
	/// <summary>
	/// Same scheme as CheckIsPaid, using FibT_fgcStatus and the suffix "member".
	/// </summary>
	public bool CheckIsMember(){
		print("CheckIsMember");
		string temp = secretKey + "" + SystemInfo.deviceUniqueIdentifier + "" + appName + "member";
		
		if( PlayerPrefs.GetString("FibT_fgcStatus", "") == Hash(temp) )
		{
             return true;
		}
		return false;
	}
	public bool IsTrialEnd(){
		print("IsTrialEnd");				
		// A missing key defaults to TriCode(0) = 5, which decodes to 0, so a device with no stored
		// tries counts as ended; a stored 100 decodes to (100 - 5) / 19 = 5 tries.
		int tries = TriDecode( PlayerPrefs.GetInt("FibT_tri", TriCode(0)) );	
		
		if( tries <= 0 ) 
		{
			return true;
		}

		
		return false;
	}
	/// <summary>
	/// Only the instance that Awake kept runs the check.
	/// </summary>
	void Start(){		
		if( instance == this ){
			StartCoroutine( SyranexTrialCheck() );
		}
	}	
	void OnGUI(){ 
		// Nothing is drawn unless the VR camera exists and is active.
		if( SyranexController.vrCamera == null ) return;
		if( SyranexController.vrCamera.gameObject.activeSelf == false ) return;
		
		if( mainUIgo.gameObject.activeSelf == false ){
			// A 2-pixel vertical line at the screen centre, starting 1% of the width from the top
			// and ending 9% of the width above the bottom.
			GUI.DrawTexture (new Rect(Screen.width / 2.0f -1, 0.01f*Screen.width, 2, Screen.height - 0.01f*Screen.width - 0.09f*Screen.width ), lineTex);		
			
			GUIStyle style = GUI.skin.GetStyle("label");
			style.alignment = TextAnchor.MiddleCenter;
			
			// A square button 8% of the screen width wide, centred at the bottom; on a
			// 1920-pixel-wide screen it is 153.6 pixels square with its top 153.6 pixels above the
			// bottom edge.
			if( GUI.Button( new Rect( Screen.width / 2.0f -.04f*Screen.width, Screen.height- 0.08f*Screen.width, 0.08f*Screen.width, 0.08f*Screen.width ), setupTex, style ) ){
				UIPanelAction();			
			}
		}
	
	}
	/// <summary>
	/// Toggles the panel: opens it when hidden, closes it when shown.
	/// </summary>
	void UIPanelAction(){ 		
		StartCoroutine( _UIPanelAction() );
	}
	IEnumerator _UIPanelAction(){
		if( mainUIgo.gameObject.activeSelf == false ){
			
			// Opening switches UI input to the standalone and touch modules so the panel can be
			// clicked; when the EventSystem also has a VRInputModule, that module is disabled
			// while the panel is open.
			if( FindObjectOfType<UnityEngine.EventSystems.EventSystem>() ){
				GameObject eventSystem = FindObjectOfType<UnityEngine.EventSystems.EventSystem>().gameObject;
				
				if( eventSystem.GetComponent<VRInputModule>() == null ){
					if( eventSystem.GetComponent<UnityEngine.EventSystems.StandaloneInputModule>() != null )
						eventSystem.GetComponent<UnityEngine.EventSystems.StandaloneInputModule>().enabled = true;
					if( eventSystem.GetComponent<UnityEngine.EventSystems.TouchInputModule>() != null )
						eventSystem.GetComponent<UnityEngine.EventSystems.TouchInputModule>().enabled = true;	
				}else{
					if( eventSystem.GetComponent<UnityEngine.EventSystems.StandaloneInputModule>() != null )
		            	eventSystem.GetComponent<UnityEngine.EventSystems.StandaloneInputModule>().enabled = true;
				 	if( eventSystem.GetComponent<UnityEngine.EventSystems.TouchInputModule>() != null )
						eventSystem.GetComponent<UnityEngine.EventSystems.TouchInputModule>().enabled = true;	            	
		         	if( eventSystem.GetComponent<VRInputModule>() != null )
		            	eventSystem.GetComponent<VRInputModule>().enabled = false;
				}   
			}else{
				// With no EventSystem in the scene, a prefab from Resources is created so the
				// panel receives input, and it is remembered for removal on close.
				tempEventSystem = Instantiate( Resources.Load("SyranexResources/EventSystem", typeof(GameObject)) ) as GameObject;
			}
		
			// The panel is activated before the frames play so the opening animation is visible.
			mainUIgo.gameObject.SetActive( !mainUIgo.gameObject.activeSelf );
			
			for(int i=0; i<animationPanel.Length; i++)
			{
				mainUIgo.texture = animationPanel[i];
				// The backdrop fades from transparent to 0.75 alpha black across the frames; with
				// 21 frames, frame 10 gives 10 / 20 = 0.375.
				mainUIgo.color 	 = Color.Lerp(new Color(0f, 0f, 0f, 0f), new Color(0f, 0f, 0f, 0.75f), (float)i/((float)animationPanel.Length-1));
				// Panel fade and scale start only after frame 10: with 21 frames, i = 10 gives 0,
				// i = 15 gives 0.5 and i = 20 gives 1, while Vector3.Lerp clamps its factor so the
				// scale stays 1.3 until frame 10 and ends at 1.
				alphaPanel.alpha = (float)(i-10)/((float)animationPanel.Length-1-10);
				alphaPanel.transform.localScale = Vector3.Lerp(Vector3.one*1.3f, Vector3.one, (float)(i-10)/((float)animationPanel.Length-1-10));
				yield return new WaitForEndOfFrame();
			}			
		}else{
			// Closing undoes the opening: a created EventSystem is destroyed; otherwise the
			// existing one goes back to the VR input module with standalone and touch disabled.
			if( tempEventSystem != null ){
				Destroy(tempEventSystem);
			}else
            if( FindObjectOfType<UnityEngine.EventSystems.EventSystem>() != null  ){
				GameObject eventSystem = FindObjectOfType<UnityEngine.EventSystems.EventSystem>().gameObject;
				
				if( eventSystem.GetComponent<UnityEngine.EventSystems.StandaloneInputModule>() != null )
					eventSystem.GetComponent<UnityEngine.EventSystems.StandaloneInputModule>().enabled = false;
				if( eventSystem.GetComponent<UnityEngine.EventSystems.TouchInputModule>() != null )
					eventSystem.GetComponent<UnityEngine.EventSystems.TouchInputModule>().enabled = false;	
				if( eventSystem.GetComponent<VRInputModule>() != null )
		            eventSystem.GetComponent<VRInputModule>().enabled = true;                                    
            }				
			// The same frames play in reverse, so the panel fades and grows out before the
			// backdrop clears.
			for(int i=animationPanel.Length-1; i>=0; i--){
				mainUIgo.texture = animationPanel[i];
				mainUIgo.color 	 = Color.Lerp(new Color(0f, 0f, 0f, 0f), new Color(0f, 0f, 0f, 0.75f), (float)i/((float)animationPanel.Length-1));
				alphaPanel.alpha = (float)(i-10)/((float)animationPanel.Length-1-10);
                alphaPanel.transform.localScale = Vector3.Lerp(Vector3.one * 1.3f, Vector3.one, (float)(i-10) / ((float)animationPanel.Length - 1 - 10));
				yield return new WaitForEndOfFrame();
			}
			// The panel is hidden only after the reverse animation ends.
			mainUIgo.gameObject.SetActive( !mainUIgo.gameObject.activeSelf );			
		}
		
	}
	
	/// <summary>
	/// Calls the same toggle as the setup button, so it closes the panel only when the panel is
	/// shown.
	/// </summary>
	public void CLoseUIPanel(){
		UIPanelAction();
	}
	
	void Update(){
//Debug methods
		if( Input.GetKeyDown( KeyCode.F5 ) ) ClearLocal();
		if( Input.GetKeyDown( KeyCode.F6 ) ) ClearOnServer();
	}	
	public void ClearLocal(){
		print("Clear local");
		PlayerPrefs.DeleteAll();
	}
	public void ClearOnServer(){
		print("Clear my deviceID on Server: "  + SystemInfo.deviceUniqueIdentifier );		
		StartCoroutine( DeleteMyDeviceID() );
	}
	/// <summary>
	/// Plain GET to remove_user with the device id; the reply is only printed and its signature is
	/// not checked.
	/// </summary>
	public IEnumerator DeleteMyDeviceID(){
		WWW www = new WWW( serverName + "remove_user/" + SystemInfo.deviceUniqueIdentifier );
		yield return www;
		print("Deleting deviceID answer: " + www.text);
	}
	
	public IEnumerator SyranexTrialCheck(){	
        // The returning-device path needs a stored key, a matching offline sign and version "2";
        // changing any signed value such as FibT_tri makes CheckOfflineSign fail and sends the
        // device through SingUpSilent instead.
        bool isOldUser = (PlayerPrefs.HasKey("FibT_keyT"));
        string freemiumVersion = PlayerPrefs.GetString("FibT_version", "0");
        if (isOldUser && CheckOfflineSign() && freemiumVersion == "2")
        {
            yield return StartCoroutine(CheckAccountActivation());
            // A non-empty lastError means the activation request failed or its reply was not
            // signed, so membership expiry is judged from stored data alone.
            if(lastError!=string.Empty)
            {
                string endOfMemberhip = PlayerPrefs.GetString("FibT_memberTtl", string.Empty);
    	        if (endOfMemberhip != string.Empty)
			    {
			        // The stored value is an hour count from the same epochStart; if it is 400000
			        // and the current count is 400001, membership is cleared and the sign is
			        // rewritten so the next CheckOfflineSign still matches.
			        int endOfMembershipInt = int.Parse(endOfMemberhip);
			        DateTime epochStart = new System.DateTime(1970, 1, 1, 8, 0, 0, System.DateTimeKind.Utc);
                    int timestamp = (int)(System.DateTime.UtcNow - epochStart).TotalHours;
			        if (timestamp > endOfMembershipInt)
			        {
			            PlayerPrefs.SetString("FibT_fgcStatus", string.Empty);
			            PlayerPrefs.SetString("FibT_memberTtl", string.Empty);
			            SetOfflineSign();
			        }
			    }
            }

        }
        else
        {
            // Reached on a first start and also whenever the offline sign, key or version check
            // fails.
            print("First start");
            yield return StartCoroutine(SingUpSilent());
            // Still having no key means the silent signup did not complete, so the panel is forced
            // open on the GameCenter page with its back button hidden and a need-internet message.
            if (!PlayerPrefs.HasKey("FibT_keyT"))
            {
                if (mainUIgo.gameObject.activeSelf == false)
                {
                    UIPanelAction();
                }
                SetPanel(PanelType.GameCenter);
                backButton.SetActive(false);
                syranexCenterPanelScript.ChangeType(SyranexCenterPanelScript.ShowType.needInternet);
            }
        }
		
		// Blocking at start applies only to TriesCount: paid devices are never blocked, and
		// members are spared only when premiumFunction is Free.
		if( PlayerPrefs.HasKey("FibT_keyT") && freemiumType == FreemiumType.TriesCount ){
			if( CheckIsPaid() == false ){			
				if( premiumFunction != PremiumFunction.Free || CheckIsMember() == false ){
					if( IsTrialEnd() ){
						BlockTrialApp();
					}
				}
			}			
		}
		
	}
	/// <summary>
	/// Posts a JSON description of the device to "deviceinfo"; the operating system field is always
	/// "Android", and the reply is not read.
	/// </summary>
	IEnumerator SendDeviceID(){
		WWWForm wwwForm = new WWWForm();
		
		string jsonStr = "{";
		jsonStr += "\"device_id\":\""+ SystemInfo.deviceUniqueIdentifier +"\",";
		jsonStr += "\"device_model\":\""+ SystemInfo.deviceModel +"\",";
		jsonStr += "\"device_graphicMemorySize\":\""+ SystemInfo.graphicsMemorySize +"\",";		
		jsonStr += "\"device_maxTextureSize\":\""+ SystemInfo.maxTextureSize +"\",";
		jsonStr += "\"device_supportsAccelerometer\":\""+ SystemInfo.supportsAccelerometer +"\",";
		jsonStr += "\"device_supportsGyroscope\":\""+ SystemInfo.supportsGyroscope +"\",";
        jsonStr += "\"device_operatingSystemInfo\":\"" + SystemInfo.operatingSystem + "\",";
		jsonStr += "\"resolution\":\""+ Screen.width + "x" + Screen.height+"\",";
        jsonStr += "\"device_operatingSystem\":\"" + "Android" + "\",";	
        jsonStr += "\"application_name\":\"" + appName + "\",";		
		jsonStr += "\"device_systemMemorySize\":\""+ SystemInfo.systemMemorySize +"\"";		
		jsonStr += "}";
		
		wwwForm.AddField("data", jsonStr);
		
		WWW www = new WWW(serverName + "deviceinfo", wwwForm);
		yield return www;
	}
	/// <summary>
	/// Spends one try and optionally checks for blocking; for example a stored TriCode(3) = 62
	/// decodes to 3, drops to 2 and is saved as 43, while a count of 0 stays 0.
	/// </summary>
	public void TriLast( bool check = true, bool minusOne = true ){
		if( minusOne && freemiumType == FreemiumType.TriesCount ){
			int tries = TriDecode( PlayerPrefs.GetInt("FibT_tri", TriCode(0) ) );		
			
			if( tries > 0 ){ 
				tries--; 
			}
			print( "Tries:" + tries );
			PlayerPrefs.SetInt("FibT_tri", TriCode(tries));		
			// The offline sign covers the raw FibT_tri value, so it is rewritten here; without it
			// the next start would fail CheckOfflineSign.
			SetOfflineSign();
		}
		
		if( check ){
			// Blocking needs the tries to be used up, or TrialLevelPart mode, and also non-paid
			// status and, unless premiumFunction is Free, no membership.
			if( IsTrialEnd() || freemiumType == FreemiumType.TrialLevelPart ){
				if( CheckIsPaid() == false ){
					if( premiumFunction != PremiumFunction.Free || CheckIsMember() == false ){
						BlockTrialApp();
					}
				}
			}
		}
	}
	/// <summary>
	/// Opens the panel if hidden, switches to the Buy page and hides the back button so the Buy
	/// page cannot be left through it.
	/// </summary>
	public void BlockTrialApp(){
		if( mainUIgo.gameObject.activeSelf == false ){
			UIPanelAction();
		}
		SetPanel( PanelType.Buy );
		backButton.SetActive( false );
	}
	
	/// <summary>
	/// SHA-1 of the UTF-8 bytes, Base64 encoded, always a 28-character string.
	/// </summary>
	public string Hash(string temp){
		
		byte[] bytes = Encoding.UTF8.GetBytes(temp);
		using (SHA1Managed sha1 = new SHA1Managed())
        {
            byte[] hash = sha1.ComputeHash(bytes);

            return Convert.ToBase64String(hash);
        }
	}
	
	/// <summary>
	/// Returns true only when a header named exactly "SIGN" equals the hash of secret key, device
	/// id, app name and reply body; a reply with no headers or a different value returns false.
	/// </summary>
	public bool CheckServerAnswer( WWW www ){
		if( www.responseHeaders.Count > 0 ){
			
			foreach( KeyValuePair<string, string> says in www.responseHeaders ){				
				if( says.Key == "SIGN" ){					
					string toSHA1 = secretKey + "" + SystemInfo.deviceUniqueIdentifier + "" + appName + "" + www.text;			
					string sign = Hash(toSHA1);
					
					if( sign == says.Value ) 
						return true;
				}
			}
		}
		return false;		
	}
	
	/// <summary>
	/// Hashes the raw stored key, account status, auth ticket, tries, skp and membership expiry
	/// plus the device id; the concatenation order must stay identical to CheckOfflineSign.
	/// </summary>
	public void SetOfflineSign(){
		string key 		= PlayerPrefs.GetString("FibT_keyT", string.Empty);
		string acc 		= PlayerPrefs.GetString("FibT_acc", string.Empty);
		string auth 	= PlayerPrefs.GetString("FibT_auth", string.Empty);
		string skp 		= "" + PlayerPrefs.GetInt("FibT_skp", 0);
		string tri		= "" + PlayerPrefs.GetInt("FibT_tri", 0);
        string memberTtl = "" + PlayerPrefs.GetString("FibT_memberTtl", string.Empty);
		
		string toSHA1 = key + acc + auth + tri + skp + memberTtl + SystemInfo.deviceUniqueIdentifier;	
		
		string sha1 = Hash(toSHA1);
		
		PlayerPrefs.SetString("FibT_sign", sha1);
		
	}
	/// <summary>
	/// Recomputes the SetOfflineSign hash and compares it with FibT_sign; any changed signed key
	/// without a fresh SetOfflineSign makes this false.
	/// </summary>
	public bool CheckOfflineSign(){
		string key 		= PlayerPrefs.GetString("FibT_keyT", string.Empty);
		string acc 		= PlayerPrefs.GetString("FibT_acc", string.Empty);
		string auth 	= PlayerPrefs.GetString("FibT_auth", string.Empty);
		string skp 		= "" + PlayerPrefs.GetInt("FibT_skp", 0);
		string tri		= "" + PlayerPrefs.GetInt("FibT_tri", 0);
        string memberTtl = "" + PlayerPrefs.GetString("FibT_memberTtl", string.Empty);
		
		string toSHA1 = key + acc + auth  + tri + skp + memberTtl + SystemInfo.deviceUniqueIdentifier;	
				
		if( PlayerPrefs.GetString("FibT_sign", string.Empty) == Hash( toSHA1 ) )
			return true;
			
		return false;
	}
	
	/// <summary>
	/// Encodes as s * 29 + 7, so 2 becomes 65, and SkipDecode(65) rounds (65 - 7) / 29 back to 2.
	/// </summary>
	public int SkipCode( int s ){
		return s * 29 + 7;
	}
	
	public int SkipDecode( int s ){
		return  Mathf.RoundToInt( (s - 7) / 29.0f );
	}
	
	/// <summary>
	/// Encodes as s * 19 + 5, so 5 becomes 100; TriDecode rounds values that are not of this form,
	/// so 110 gives 105 / 19 ≈ 5.53 and decodes to 6.
	/// </summary>
	public int TriCode( int s ){
		return s * 19 + 5;
	}
	
	public int TriDecode( int s ){
		return  Mathf.RoundToInt( (s - 5) / 19.0f );
	}
	
	/// <summary>
	/// Registers the device without user input. Failures are only printed and leave lastError
	/// empty, so callers detect failure by the absence of FibT_keyT.
	/// </summary>
	public IEnumerator SingUpSilent(){
		print("SilentUp!");	
		lastError = string.Empty;
		WWWForm wwwForm = new WWWForm();
		
		string jsonStr = "{";
		jsonStr += "\"device_id\":\"" + SystemInfo.deviceUniqueIdentifier + "\",";
		jsonStr += "\"app_name\":\"" + appName + "\"}";
		
		wwwForm.AddField("data", jsonStr);
		
		Hashtable header = wwwForm.headers;
		
		string toSHA1 = secretKey + "" + SystemInfo.deviceUniqueIdentifier + "" + appName + "" + jsonStr;	
		string sign = Hash(toSHA1);
		
		// Request signature: the hash of secret key, device id, app name and the exact JSON body
		// sent.
		header["sign"] = sign;
		
		WWW www = new WWW( serverName + "signup_silent", wwwForm.data, header );	
		yield return www;
		
		if( www.error == null ){
			if( CheckServerAnswer( www ) )
			{
				print("SingUpSilent");
				//Data: {"status": "new", "paid":1, "member":1, "auth_tkt":"bla-bla-bla", "tries" : [1 , 100]} 
				JSONNode json = JSON.Parse(www.text);
 
            if (json["status"] != null) 
				if( json["status"].Value != "error" ){
						
					// The key, and with it the initial tries, is written only once; later calls
					// refresh status but never reset the tries.
					if( PlayerPrefs.HasKey("FibT_keyT") == false ){
						// The key is the current Unix time in seconds as uppercase hex, so
						// 1,700,000,000 seconds becomes "6553F100".
						long unixTime = (long)(System.DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
						PlayerPrefs.SetString("FibT_keyT",unixTime.ToString("X"));
                        // Signing right after the key is written keeps the sign valid even when
                        // the reply has no "tries" field.
                        SetOfflineSign();
                        if (json["tries"] != null)
                        {
                            // The second element of "tries" sets the count, so [1, 100] stores
                            // TriCode(100) = 1905; a negative value falls back to 5 tries.
                            if (json["tries"][1].AsInt >= 0)
                            {
                                PlayerPrefs.SetInt("FibT_tri", TriCode(json["tries"][1].AsInt));
                            }
                            else
                            {
                                PlayerPrefs.SetInt("FibT_tri", TriCode(5));
                            }
                            SetOfflineSign();
                             
                        }
                    }
                    
                    PlayerPrefs.SetString("FibT_acc", json["status"].Value);
					PlayerPrefs.SetString("FibT_accStatus", json["paid"].Value);
                    PlayerPrefs.SetString("FibT_fgcStatus", json["member"].Value);
                    if (json["member_ttl"] != null)
                    {
			            DateTime epochStart = new System.DateTime(1970, 1, 1, 8, 0, 0, System.DateTimeKind.Utc);
                        int timestamp = (int)(System.DateTime.UtcNow - epochStart).TotalHours;
			            // member_ttl is read as seconds and converted to whole hours added to the
			            // current hour count, so 86400 adds 24.
			            timestamp += Mathf.RoundToInt(float.Parse(json["member_ttl"].Value) / 3600f);
                        PlayerPrefs.SetString("FibT_memberTtl", string.Empty + timestamp);
                    }
                    else
                    {
                        PlayerPrefs.SetString("FibT_memberTtl", string.Empty);
                    }
                    accStatus = json["status"].Value;
					
					// Version "2" is what SyranexTrialCheck requires before it takes the
					// returning-device path.
					PlayerPrefs.SetString("FibT_version", "2");
					
					// Waits until the device description has been posted.
					yield return StartCoroutine( SendDeviceID() );				
				}
				// The auth ticket is stored whenever present, even when the status is "error", and
				// the sign is rewritten because it covers FibT_auth.
				if (json["auth_tkt"] != null)
                {
                    PlayerPrefs.SetString("FibT_auth", json["auth_tkt"].Value);
					SetOfflineSign();
				}
			}else{
				print( "Error:" + www.error );
			}
		}else{
			print( "Error:" + www.error );
		}
	}
	
	/// <summary>
	/// Signs up with an email and code. lastError ends as "status error", "no auth_tkt", "sign
	/// error", "www error" or empty on success, and state is stored and re-signed only on success.
	/// </summary>
	public IEnumerator _SendRegisterInfo( string email, string promo ){
		print("SingUp!");	
		lastError = string.Empty;
        
        WWWForm wwwForm = new WWWForm();
		
		string jsonStr = "{";
		jsonStr += "\"device_id\":\"" + SystemInfo.deviceUniqueIdentifier + "\",";
		jsonStr += "\"email\":\"" + email + "\",";
		jsonStr += "\"syranex_code\":\"" + promo + "\",";		
		jsonStr += "\"app_name\":\"" + appName + "\"}";
		
		wwwForm.AddField("data", jsonStr);
		
		Hashtable header = wwwForm.headers;
		
		string toSHA1 = secretKey + "" + SystemInfo.deviceUniqueIdentifier + "" + appName + "" + jsonStr;	
		string sign = Hash(toSHA1);
		
		header["sign"] = sign;
		
		WWW www = new WWW( serverName + "signup", wwwForm.data, header );	
		yield return www;
		
		if( www.error == null ){
			if( CheckServerAnswer( www ) )
			{
				print("SingUp");
				//Data: {"status": "new", "paid": 1, "member": 1, "auth_tkt":"1486406586!2b3c3d7cf9be10e4f34c71c17dfcaf20!http%3A%2F%2Fapp1.auth/2!app1.auth, app2.auth"}
				
				JSONNode json = JSON.Parse(www.text);
				
				if( json["status"].Value == "error" ){
					 lastError = "status error";
                    print("Status error");
				}else if( json["auth_tkt"] != null ){
					PlayerPrefs.SetString("FibT_auth", 	json["auth_tkt"].Value		 );
                    PlayerPrefs.SetString("FibT_acc", json["status"].Value);
                    accStatus = json["status"].Value;
                    PlayerPrefs.SetString("FibT_accStatus", json["paid"].Value);
					PlayerPrefs.SetString("FibT_fgcStatus", json["member"].Value);
                    if (json["member_ttl"] != null)
                    {
			            DateTime epochStart = new System.DateTime(1970, 1, 1, 8, 0, 0, System.DateTimeKind.Utc);
                        int timestamp = (int)(System.DateTime.UtcNow - epochStart).TotalHours;
			            timestamp += Mathf.RoundToInt(float.Parse(json["member_ttl"].Value) / 3600f);
                        PlayerPrefs.SetString("FibT_memberTtl", string.Empty + timestamp);
                    }
                    else
                    {
                        PlayerPrefs.SetString("FibT_memberTtl", string.Empty);
                    }
                    SetOfflineSign();
				}else{
                    lastError = "no auth_tkt";
                    print("No auth_tkt");
				}
			}else{
                lastError = "sign error";
                print("Sign error");
			}
		}else{
            lastError = "www error";
            print("Error: " + www.error);
		}
        yield return true;
	}
	
	/// <summary>
	/// Refreshes paid, member and status values using the stored auth ticket. An "error" status
	/// falls back to SingUpSilent, which leaves lastError empty, while an unsigned reply or network
	/// error sets it and triggers the offline expiry check in SyranexTrialCheck.
	/// </summary>
	public IEnumerator CheckAccountActivation(){
		print("IsPaid!");	
		lastError = string.Empty;
		WWWForm wwwForm = new WWWForm();
		
		string jsonStr = "{";
		jsonStr += "\"device_id\":\"" + SystemInfo.deviceUniqueIdentifier + "\",";
		jsonStr += "\"app_name\":\"" + appName + "\",";
		jsonStr += "\"auth_tkt\":\"" + PlayerPrefs.GetString("FibT_auth", string.Empty) + "\"}";
		
		wwwForm.AddField("data", jsonStr);
		
		Hashtable header = wwwForm.headers;
		
		string toSHA1 = secretKey + "" + SystemInfo.deviceUniqueIdentifier + "" + appName + "" + jsonStr;	
		string sign = Hash(toSHA1);
		
		header["sign"] = sign;
		
		WWW www = new WWW( serverName + "ispaid", wwwForm.data, header );	
		yield return www;
		
		if( www.error == null ){
			if( CheckServerAnswer( www ) )
			{
				print("IsPaid");
				//Data: {"status": "NotFound"}
				//Data: {"status": "new", "paid": true, "auth_tkt":"1486406586!2b3c3d7cf9be10e4f34c71c17dfcaf20!http%3A%2F%2Fapp1.auth/2!app1.auth, app2.auth"}
				JSONNode json = JSON.Parse(www.text);
				
				if( json["status"].Value != "error" ){
					PlayerPrefs.SetString("FibT_accStatus", json["paid"].Value );	
					PlayerPrefs.SetString("FibT_fgcStatus", json["member"].Value );
					PlayerPrefs.SetString("FibT_acc", json["status"].Value );	
	                if (json["member_ttl"] != null)
                    {
			            DateTime epochStart = new System.DateTime(1970, 1, 1, 8, 0, 0, System.DateTimeKind.Utc);
                        int timestamp = (int)(System.DateTime.UtcNow - epochStart).TotalHours;
			            timestamp += Mathf.RoundToInt(float.Parse(json["member_ttl"].Value) / 3600f);
                        PlayerPrefs.SetString("FibT_memberTtl", string.Empty + timestamp);
                    }
                    else
                    {
                        PlayerPrefs.SetString("FibT_memberTtl", string.Empty);
                    }
                    accStatus = json["status"].Value;
					SetOfflineSign();
				}else{
					yield return StartCoroutine( SingUpSilent() );
				}
				
			}else{
				lastError = "wrong request";
			}
		}else{
			lastError = www.error;
			print("Error: " + www.error);
		}
        yield return true;
	}
	
	/// <summary>
	/// Submits a code for the current device; an "error" status leaves stored state and lastError
	/// unchanged, so only network and signature failures are reported.
	/// </summary>
	public IEnumerator _Join( string promo ){
		print("Join!");	
		lastError = string.Empty;
		WWWForm wwwForm = new WWWForm();
		
		string jsonStr = "{";
		jsonStr += "\"device_id\":\"" + SystemInfo.deviceUniqueIdentifier + "\",";
		jsonStr += "\"app_name\":\"" + appName + "\",";
		jsonStr += "\"auth_tkt\":\"" + PlayerPrefs.GetString("FibT_auth", string.Empty) + "\",";
		jsonStr += "\"syranex_code\":\"" + promo + "\"}";
		
		wwwForm.AddField("data", jsonStr);
		
		Hashtable header = wwwForm.headers;
		
		string toSHA1 = secretKey + "" + SystemInfo.deviceUniqueIdentifier + "" + appName + "" + jsonStr;	
		string sign = Hash(toSHA1);
		
		header["sign"] = sign;
		
		WWW www = new WWW( serverName + "join", wwwForm.data, header );	
		yield return www;
		
		if( www.error == null ){
			if( CheckServerAnswer( www ) )
			{
				print("Join:"+www.text);	
				//Data: {"status": "success", "paid":1, "member":1 }				
				JSONNode json = JSON.Parse(www.text);
				
				if( json["status"].Value != "error" ){
					PlayerPrefs.SetString("FibT_accStatus", json["paid"].Value );	
					PlayerPrefs.SetString("FibT_fgcStatus", json["member"].Value );
                    PlayerPrefs.SetString("FibT_acc", json["status"].Value);
                    if (json["member_ttl"] != null)
                    {
			            DateTime epochStart = new System.DateTime(1970, 1, 1, 8, 0, 0, System.DateTimeKind.Utc);
                        int timestamp = (int)(System.DateTime.UtcNow - epochStart).TotalHours;
			            timestamp += Mathf.RoundToInt(float.Parse(json["member_ttl"].Value) / 3600f);
                        PlayerPrefs.SetString("FibT_memberTtl", string.Empty + timestamp);
                    }
                    else
                    {
                        PlayerPrefs.SetString("FibT_memberTtl", string.Empty);
                    }
                    accStatus = json["status"].Value;
                    SetOfflineSign();
				}
			}else{
				lastError = "answer error";
			}
		}else{
			lastError = www.error;
			print("Error: " + www.error);
		}
        yield return true;
	}
	
	/// <summary>
	/// Sends a purchase receipt to payServerName without a request signature, Base64-encoding
	/// purchaseStr; the reply must still pass CheckServerAnswer before paid and member status are
	/// updated.
	/// </summary>
	public IEnumerator SendAndroidInApp( string purchaseStr ){
		print("InApp!");
		lastError = string.Empty;
		WWWForm wwwForm = new WWWForm();
		
		string jsonStr = "{";
		jsonStr += "\"marketname\":\"GooglePlay\"";
		jsonStr += ",\"restore\":0";
		jsonStr += ",\"device_id\":\""+ SystemInfo.deviceUniqueIdentifier +"\"";
		jsonStr += ",\"project_name\":\""+ appName +"\"";
		
		jsonStr += ",\"data\":\"" + Convert.ToBase64String( Encoding.UTF8.GetBytes(purchaseStr) ) + "\"";
		
		jsonStr += ",\"auth_tkt\":\""+ PlayerPrefs.GetString("FibT_auth", string.Empty) +"\"";
		
		jsonStr += "}";
		
		wwwForm.AddField("data", jsonStr);

		WWW www = new WWW( payServerName , wwwForm.data );	
		yield return www;
		
		if( www.error == null ){
			if( CheckServerAnswer( www ) )
			{
				print( "InApp:"+www.text );
				//Data: {"status": "success", "paid":1, "member":1 }				
				JSONNode json = JSON.Parse(www.text);
				
				if( json["status"].Value != "error" ){
					PlayerPrefs.SetString("FibT_accStatus", json["paid"].Value );	
					PlayerPrefs.SetString("FibT_fgcStatus", json["member"].Value );	
					PlayerPrefs.SetString("FibT_acc", json["status"].Value );	
	                if (json["member_ttl"] != null)
                    {
			            DateTime epochStart = new System.DateTime(1970, 1, 1, 8, 0, 0, System.DateTimeKind.Utc);
                        int timestamp = (int)(System.DateTime.UtcNow - epochStart).TotalHours;
			            timestamp += Mathf.RoundToInt(float.Parse(json["member_ttl"].Value) / 3600f);
                        PlayerPrefs.SetString("FibT_memberTtl", string.Empty + timestamp);
                    }
                    else
                    {
                        PlayerPrefs.SetString("FibT_memberTtl", string.Empty);
                    }
                    accStatus = json["status"].Value;					
					SetOfflineSign();
				}else{
					// Error status from the pay server is reported through lastError for display.
					lastError = "Internal server error. Please, contact info@vendor.example";
				}
			}else{
				lastError = "answer error";
			}
		}else{
			lastError = "Error: " + www.error;
			print("Error: " + www.error);
		}
        yield return true;
    }
	
	
	/// <summary>
	/// Same flow as SendAndroidInApp, except purchaseStr is embedded as is, so it must not contain
	/// characters that end the JSON string. This method never resets or sets lastError, and
	/// failures are only printed.
	/// </summary>
	public IEnumerator SendIOSInApp( string purchaseStr ){
	
		print( "InApp!" );
		WWWForm wwwForm = new WWWForm();
		
		string jsonStr = "{";
		jsonStr += "\"marketname\":\"AppStore\"";
		jsonStr += ",\"restore\":0";
		jsonStr += ",\"device_id\":\""+ SystemInfo.deviceUniqueIdentifier +"\"";
		jsonStr += ",\"project_name\":\""+ appName +"\"";
		
		jsonStr += ",\"data\":\"" + purchaseStr + "\""; 

		jsonStr += ",\"auth_tkt\":\""+ PlayerPrefs.GetString("FibT_auth", string.Empty) +"\"";
		
		jsonStr += "}";
		
		wwwForm.AddField("data", jsonStr);
		
		Hashtable header = wwwForm.headers;
		
		WWW www = new WWW( payServerName , wwwForm.data, header );	
		yield return www;
		
		if( www.error == null ){
			if( CheckServerAnswer( www ) )
			{
				print("InApp:"+www.text);
				//Data: {"status": "success", "paid":1, "member":1 }				
				JSONNode json = JSON.Parse(www.text);
				
				if( json["status"].Value != "error" ){
					PlayerPrefs.SetString("FibT_accStatus", json["paid"].Value );	
					PlayerPrefs.SetString("FibT_fgcStatus", json["member"].Value );	
					PlayerPrefs.SetString("FibT_acc", json["status"].Value );	
	                if (json["member_ttl"] != null)
                    {
			            DateTime epochStart = new System.DateTime(1970, 1, 1, 8, 0, 0, System.DateTimeKind.Utc);
                        int timestamp = (int)(System.DateTime.UtcNow - epochStart).TotalHours;
			            timestamp += Mathf.RoundToInt(float.Parse(json["member_ttl"].Value) / 3600f);
                        PlayerPrefs.SetString("FibT_memberTtl", string.Empty + timestamp);
                    }
                    else
                    {
                        PlayerPrefs.SetString("FibT_memberTtl", string.Empty);
                    }
                    accStatus = json["status"].Value; 					
					SetOfflineSign();
				}
			}else{
				print( "Sig error" );
			}
		}else{
			print("Error: " + www.error);
		}
        yield return true;
    }
}
