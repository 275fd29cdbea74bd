// The host's part: builds the game's three levels in build order, as Unity would load them from the scene
// files (blank textures and placeholders, no art), loads level 0 and plays the typed commands on standard
// input. The argument is the stand-in server's address; every serverName is set from it.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Assets.SyranexAPI.Scripts;
using Assets.SyranexSDK.AdditionalPlugins.Immersv;

if (args.Length > 0) Levels.server = args[0];
Levels.Register();
Application.LoadLevel(0);
Player.Play(Console.In);

public static class Levels {
	public static string server = "http://127.0.0.1:5080/";

	public static void Register () {
		Player.levels.Clear();
		Player.levels.AddRange(new Action[] { Intro, Ads, Ride });
		// The prefab for scenes without an EventSystem.
		GameObject eventSystem = new GameObject("EventSystem");
		eventSystem.AddComponent<EventSystem>();
		eventSystem.AddComponent<StandaloneInputModule>();
		Player.resources["SyranexResources/EventSystem"] = eventSystem;
	}

	static GameObject Make (string name, GameObject parent = null) {
		GameObject g = new GameObject(name);
		g.transform.SetParent(parent?.transform);
		return g;
	}

	static Texture Blank () {
		return new Texture2D(1, 1);
	}

	public static void Intro () {
		GameObject logo = Make("Logo");
		logo.AddComponent<Renderer>();
		SyranexIntroScript intro = logo.AddComponent<SyranexIntroScript>();
		intro.serverName = server;
		intro.appName = "Ride";
		intro.timeToLoad = 5;
		intro.fadeTime = 2;
	}

	public static void Ads () {
		Make("VRadsTest").AddComponent<VRadsTestSceneScript>();
	}

	public static void Ride () {
		GameObject vrCamera = Make("VRCamera");
		vrCamera.AddComponent<Camera>();
		vrCamera.AddComponent<SyranexController>();
		GameObject eventSystem = Make("EventSystem");
		eventSystem.AddComponent<EventSystem>();
		eventSystem.AddComponent<StandaloneInputModule>().enabled = false;
		eventSystem.AddComponent<VRInputModule>();
		Make("Pointer").AddComponent<VR_UIpointer>();

		GameObject syranex = Make("Syranex");
		SyranexTrial2 trial = syranex.AddComponent<SyranexTrial2>();
		trial.serverName = server;
		trial.payServerName = server + "receipt/";
		trial.appName = "Ride";
		trial.lineTex = Blank();
		trial.setupTex = Blank();
		trial.animationPanel = Enumerable.Range(0, 20).Select(i => Blank()).ToArray();
		GameObject panel = Make("Panel", syranex);
		trial.mainUIgo = panel.AddComponent<RawImage>();
		GameObject content = Make("Content", panel);
		trial.alphaPanel = content.AddComponent<CanvasGroup>();
		trial.settingsUI = Make("Settings", content);
		trial.buyUI = Make("Buy", content);
		trial.gameCenterUI = Make("GameCenter", content);
		trial.syranexCenterPanelScript = trial.gameCenterUI.AddComponent<SyranexCenterPanelScript>();
		trial.syranexCenterPanelScript.needInternet = Make("NeedInternet", trial.gameCenterUI);
		trial.syranexCenterPanelScript.needInternet.SetActive(false);
		trial.settingsUIt = Make("SettingsToggle", content).AddComponent<Toggle>();
		trial.buyUIt = Make("BuyToggle", content).AddComponent<Toggle>();
		trial.gameCenterUIt = Make("GameCenterToggle", content).AddComponent<Toggle>();
		trial.backButton = Make("Back", content);

		Make("Events").AddComponent<SyranexAPIEvents>().serverName = server;
		Make("Ads").AddComponent<ImmersvAds>();

		GameObject cabin = Make("Cabin");
		cabin.AddComponent<Cabin>();
		cabin.AddComponent<CabineSoundController>();
		cabin.AddComponent<BoxCollider>();
		GameObject door = Make("Door");
		door.AddComponent<Animation>();
		AnimTrigger doorTrigger = Make("DoorTrigger").AddComponent<AnimTrigger>();
		doorTrigger.TargetObject = door;
		doorTrigger.AnimationName = "Open";
		GameObject wind = Make("Wind");
		wind.AddComponent<AudioSource>();
		Make("WindOn").AddComponent<SoundCabineTrigger>().TargetObject = wind;
		Make("WindOff").AddComponent<SoundDisabler>().TargetObject = wind;
		GameObject lights = Make("Lights");
		Make("Lamp", lights);
		Make("Sparks", lights).AddComponent<ParticleSystem>();
		Make("LightsOn").AddComponent<myActivator>().TargetObject = lights;
		myActivator lightsOff = Make("LightsOff").AddComponent<myActivator>();
		lightsOff.TargetObject = lights;
		lightsOff.ShouldDeactivate = true;

		GameObject effects = Make("Effects");
		EffectOnOffController controller = effects.AddComponent<EffectOnOffController>();
		controller.destroyOnFinish = false;
		controller.AnimationItems = new List<AnimationControllerItem> {
			new AnimationControllerItem { animation = Make("Fan", effects).AddComponent<Animation>(), animationName = "Spin", delay = 1, duration = 3 }
		};
		GameObject smoke = Make("Smoke", effects);
		smoke.SetActive(false);
		controller.ObjectsOnOff = new List<ObjectOnOff> { new ObjectOnOff { obj = smoke, delay = 2, duration = 3 } };
		controller.AudioItem = new List<AudioOnOff> { new AudioOnOff { audio = Make("Music", effects).AddComponent<AudioSource>(), duration = 6 } };
		effects.SetActive(false);

		GameObject leverObject = Make("Lever");
		TriggerLever lever = leverObject.AddComponent<TriggerLever>();
		lever.lever = Make("LeverArm", leverObject).transform;
		lever.time = 2;
		lever.endTime = 1;
		lever.backTime = 1;
		lever.upAngle = 60;
		lever.endAngle = 90;
		lever.soundOn = leverObject.AddComponent<AudioSource>();
		lever.soundWork = leverObject.AddComponent<AudioSource>();
		lever.levertrigger = leverObject.AddComponent<BoxCollider>();
		lever.startTrigger = effects;

		GameObject timer = Make("Timer");
		timer.AddComponent<GUIText>();
		timer.AddComponent<LabelTimer>().startime = true;
		GameObject progress = Make("Progress");
		progress.AddComponent<RawImage>();
		UIprogressBarAnimation bar = progress.AddComponent<UIprogressBarAnimation>();
		bar.animationTex = new[] { Blank(), Blank(), Blank() };
		bar.fps = 5;
		Make("TestGame").AddComponent<TestGame>();
	}
}
