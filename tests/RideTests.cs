using Assets.SyranexAPI.Scripts;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The ride level, as the example builds it, driven by UnityEngine.Player.
public class RideTests {
	/// <summary>
	/// One 0.02 s frame is run so the level's first frame has already happened before a test acts
	/// on the returned Cabin.
	/// </summary>
	static GameObject Ride () {
		Scene.Load(2);
		Player.Run(0.02f);
		return GameObject.Find("Cabin");
	}

	[Fact]
	public void AnimTriggerPlaysTheTargetsClipForTheCabinOnly () {
		GameObject cabin = Ride(), doorTrigger = GameObject.Find("DoorTrigger");
		Animation door = Scene.Get<Animation>("Door");
		// The test expects the Lever entering the trigger to play nothing, and only the Cabin
		// entering it to start Open.
		Player.Enter(GameObject.Find("Lever"), doorTrigger);
		Assert.False(door.IsPlaying("Open"));
		Player.Enter(cabin, doorTrigger);
		Assert.True(door.IsPlaying("Open"));

		// Once the target is Wind, which is expected to have no Animation, entering prints an
		// error naming that object.
		doorTrigger.GetComponent<AnimTrigger>().TargetObject = GameObject.Find("Wind");
		Assert.Contains("No Animation component found on Wind", Scene.Output(() => Player.Enter(cabin, doorTrigger)));
	}

	[Fact]
	public void SoundTriggersTurnTheCabinSoundOnThenOff () {
		GameObject cabin = Ride();
		AudioSource wind = Scene.Get<AudioSource>("Wind");
		// WindOn and WindOff are two separate triggers acting on the same Wind source, entered in
		// this order.
		Player.Enter(cabin, GameObject.Find("WindOn"));
		Assert.True(wind.isPlaying);
		Player.Enter(cabin, GameObject.Find("WindOff"));
		Assert.False(wind.isPlaying);
	}

	[Fact]
	public void ActivatorSwitchesChildrenParticlesOrTheTargetItself () {
		GameObject cabin = Ride(), lamp = GameObject.Find("Lamp"), lightsOff = GameObject.Find("LightsOff");
		ParticleSystem sparks = Scene.Get<ParticleSystem>("Sparks");
		// Lights off is expected to deactivate Lamp, while Sparks only stops emitting and its
		// object stays active.
		Player.Enter(cabin, lightsOff);
		Assert.False(lamp.activeSelf);
		Assert.False(sparks.enableEmission);
		Assert.True(sparks.gameObject.activeSelf);
		Player.Enter(cabin, GameObject.Find("LightsOn"));
		Assert.True(lamp.activeSelf);
		Assert.True(sparks.enableEmission);

		// Aiming the trigger straight at the lamp covers the case where the target itself is
		// switched.
		lightsOff.GetComponent<myActivator>().TargetObject = lamp;
		Player.Enter(cabin, lightsOff);
		Assert.False(lamp.activeSelf);
	}

	/// <summary>
	/// With the stub Quaternion this angle reads back wrapped into [0, 360), so a lowered arm reads
	/// 0, not 360.
	/// </summary>
	static float Angle () {
		return GameObject.Find("LeverArm").transform.localRotation.eulerAngles.x;
	}

	[Fact]
	public void GazeHeldStartsTheRideAndTheLeverCycles () {
		Ride();
		TriggerLever lever = Scene.Get<TriggerLever>("Lever");
		// Read before gazing so the test can check that a manual start spends exactly one try.
		int tries = SyranexAPI.Instance.Trials["default"];
		Player.Gaze(lever.gameObject);
		// After 2.02 s of gaze the arm is expected near 60 degrees; the 59.9 to 60.7 range allows
		// for frame steps.
		Player.Run(2.02f);
		Assert.InRange(Angle(), 59.9f, 60.7f);
		Assert.True(lever.startTrigger.activeSelf);
		Assert.Equal(tries - 1, SyranexAPI.Instance.Trials["default"]);
		Assert.Null(Object.FindObjectOfType<VR_UIpointer>());
		// Received polls the server's output 100 times at 50 ms, so a line printed up to 5 s late
		// still counts.
		Assert.True(Scene.Received("POST /events", "AttractionStart", "Manual"));
		// The arm is expected at 90 after 1.2 s more, still at 90 after 2.5 s more, and back at 0
		// after a further 1.5 s.
		Player.Run(1.2f);
		Assert.Equal(90, Angle(), 3);
		Player.Run(2.5f);
		Assert.Equal(90, Angle(), 3);
		Player.Run(1.5f);
		Assert.Equal(0, Angle(), 3);
	}

	[Fact]
	public void WithoutGazeTheRideStartsAfterFourSeconds () {
		Ride();
		GameObject effects = Scene.Get<TriggerLever>("Lever").startTrigger;
		// 3.9 s is just under the four-second auto start and 4.1 s in total just over it, and the
		// start must then be logged as Auto.
		Player.Run(3.9f);
		Assert.False(effects.activeSelf);
		Player.Run(0.2f);
		Assert.True(effects.activeSelf);
		Assert.True(Scene.Received("POST /events", "AttractionStart", "Auto"));
	}

	[Fact]
	public void GazeLeftHalfwayEasesTheLeverBackAndStartsNothing () {
		Ride();
		TriggerLever lever = Scene.Get<TriggerLever>("Lever");
		Player.Gaze(lever.gameObject);
		Player.Run(1);
		float up = Angle();
		Player.Gaze(null);
		Player.Run(0.5f);
		// Half a second after the gaze leaves, the arm must have dropped at least 1 degree but not
		// reached 1, so it eases down rather than snapping back.
		Assert.InRange(Angle(), 1, up - 1);
		Player.Run(1);
		Assert.Equal(0, Angle(), 3);
		Assert.False(lever.startTrigger.activeSelf);
	}

	[Fact]
	public void EffectsRunFinishShowTheAdThenResetOrDestroy () {
		Ride();
		GameObject effects = Scene.Get<TriggerLever>("Lever").startTrigger;
		EffectOnOffController controller = effects.GetComponent<EffectOnOffController>();
		AudioSource music = controller.AudioItem[0].audio;
		GameObject smoke = controller.ObjectsOnOff[0].obj;
		// Activating startTrigger directly starts the effects without going through the lever.
		effects.SetActive(true);
		Player.Run(2.5f);
		Assert.True(music.isPlaying);
		Assert.True(controller.AnimationItems[0].animation.IsPlaying("Spin"));
		Assert.True(smoke.activeSelf);
		// The 4 s captured here end 6.5 s after activation, by which point the test expects
		// Finish, the ad message and an AttractionEnd event.
		string output = Scene.Output(() => Player.Run(4));
		Assert.Contains("Finish", output);
		Assert.Contains("Immersv ad shown", output);
		Assert.True(Scene.Received("POST /events", "AttractionEnd", "Complete"));
		Assert.False(effects.activeSelf);
		Assert.False(music.isPlaying);
		Assert.False(smoke.activeSelf);

		// With destroyOnFinish set, the same 6.5 s run is expected to leave the object destroyed,
		// so it compares equal to null.
		controller.destroyOnFinish = true;
		effects.SetActive(true);
		Player.Run(6.5f);
		Assert.True(effects == null);
	}

	[Fact]
	public void LoopedAudioNeverFinishesUntilAHardReset () {
		Ride();
		GameObject effects = Scene.Get<TriggerLever>("Lever").startTrigger;
		EffectOnOffController controller = effects.GetComponent<EffectOnOffController>();
		// With looping on, 8 s, longer than the 6.5 s that ends a normal run, still leaves
		// everything on. Setting hardReset then stops it within one frame.
		controller.LoopAllAudios = true;
		effects.SetActive(true);
		Player.Run(8);
		Assert.True(effects.activeSelf);
		Assert.True(controller.AudioItem[0].audio.isPlaying);
		controller.hardReset = true;
		Player.Run(0.02f);
		Assert.False(effects.activeSelf);
		Assert.False(controller.AudioItem[0].audio.isPlaying);
	}

	[Fact]
	public void FirstStartWithTheServerRefusingAsksForInternet () {
		Ride();
		Player.Run(0.5f);
		SyranexTrial2 trial = SyranexTrial2.instance;
		// The server answers 403 to signup_silent, so a first-time user is expected to get the
		// Game Center panel with the need-internet notice and no back button.
		Assert.True(Scene.Received("POST /signup_silent"));
		Assert.True(trial.mainUIgo.gameObject.activeSelf);
		Assert.Equal(SyranexTrial2.PanelType.GameCenter, trial.panelType);
		Assert.True(trial.gameCenterUI.activeSelf);
		Assert.True(trial.syranexCenterPanelScript.needInternet.activeSelf);
		Assert.False(trial.backButton.activeSelf);
	}

	// A user signed up before, with a valid offline sign, checked at the level's first frame.
	static SyranexTrial2 OldUser (int tries) {
		Scene.Load(2);
		SyranexTrial2 trial = SyranexTrial2.instance;
		PlayerPrefs.SetString("FibT_keyT", "1");
		PlayerPrefs.SetString("FibT_version", "2");
		// The count goes through the game's own TriCode, so the test writes whatever encoding the
		// game reads back.
		PlayerPrefs.SetInt("FibT_tri", trial.TriCode(tries));
		trial.SetOfflineSign();
		Player.Run(0.5f);
		return trial;
	}

	[Fact]
	public void OldUserWithoutTriesIsBlocked () {
		SyranexTrial2 trial = OldUser(0);
		// Even with a valid sign the game asks /ispaid, and after the 403 a user with 0 tries is
		// left on the Buy panel with no way back.
		Assert.True(Scene.Received("POST /ispaid"));
		Assert.True(trial.mainUIgo.gameObject.activeSelf);
		Assert.Equal(SyranexTrial2.PanelType.Buy, trial.panelType);
		Assert.True(trial.buyUI.activeSelf);
		Assert.False(trial.backButton.activeSelf);
	}

	[Fact]
	public void OldUserWithTriesPlaysUntilTheLastTryIsSpent () {
		SyranexTrial2 trial = OldUser(2);
		Assert.False(trial.mainUIgo.gameObject.activeSelf);
		// With two tries, the first TriLast leaves 1 and no panel, and the second spends the last,
		// after which the Buy panel opens within 0.5 s.
		trial.TriLast();
		Assert.Equal(1, SyranexAPI.Instance.Trials["default"]);
		Assert.False(trial.mainUIgo.gameObject.activeSelf);
		trial.TriLast();
		Player.Run(0.5f);
		Assert.True(trial.mainUIgo.gameObject.activeSelf);
		Assert.Equal(SyranexTrial2.PanelType.Buy, trial.panelType);
	}

	[Fact]
	public void SetupButtonTogglesAndF5WorkThePanel () {
		SyranexTrial2 trial = OldUser(2);
		VRInputModule vrInput = Scene.Get<VRInputModule>("EventSystem");
		// The click at (960, 1000) is expected to hit the setup button, and while the panel is
		// open the VR input module is off.
		Player.Click(960, 1000);
		Player.Run(0.5f);
		Assert.True(trial.mainUIgo.gameObject.activeSelf);
		Assert.False(vrInput.enabled);

		// Each tab is switched by setting its toggle and calling its handler, and the other tabs'
		// panels and toggles are expected to turn off.
		trial.buyUIt.isOn = true;
		trial.BuyUIButton();
		Assert.True(trial.buyUI.activeSelf);
		Assert.False(trial.settingsUI.activeSelf || trial.settingsUIt.isOn);
		trial.gameCenterUIt.isOn = true;
		trial.GameCenterUIButton();
		Assert.True(trial.gameCenterUI.activeSelf);
		Assert.False(trial.buyUI.activeSelf || trial.buyUIt.isOn);
		trial.settingsUIt.isOn = true;
		trial.SettingsUIButton();
		Assert.True(trial.settingsUI.activeSelf);
		Assert.False(trial.gameCenterUI.activeSelf);

		// The panel takes 0.5 s of frames to close before VR input is back on.
		trial.CLoseUIPanel();
		Player.Run(0.5f);
		Assert.False(trial.mainUIgo.gameObject.activeSelf);
		Assert.True(vrInput.enabled);

		// F5 is expected to delete the stored try count within one frame.
		Player.Press(KeyCode.F5);
		Player.Run(0.02f);
		Assert.False(PlayerPrefs.HasKey("FibT_tri"));
	}

	[Fact]
	public void PanelBringsItsOwnEventSystemWhereTheSceneHasNone () {
		SyranexTrial2 trial = OldUser(2);
		// Without the scene's EventSystem, opening the panel is expected to add a
		// StandaloneInputModule, and closing it to leave no EventSystem at all.
		Object.Destroy(GameObject.Find("EventSystem"));
		Player.Click(960, 1000);
		Player.Run(0.5f);
		Assert.NotNull(Object.FindObjectOfType<StandaloneInputModule>());
		trial.CLoseUIPanel();
		Player.Run(0.5f);
		Assert.Null(Object.FindObjectOfType<EventSystem>());
	}

	[Fact]
	public void LabelTimerShowsHoursMinutesSeconds () {
		Ride();
		// 65.5 s is 0 h 1 min 5 s, and the label has no zero padding, so it reads 0:1:5.
		Player.Run(65.5f);
		Assert.Equal("0:1:5", Scene.Get<GUIText>("Timer").text);
	}

	[Fact]
	public void ProgressBarShowsTheNextTextureAtItsRateAndWraps () {
		Scene.Load(2);
		UIprogressBarAnimation bar = Scene.Get<UIprogressBarAnimation>("Progress");
		RawImage image = Scene.Get<RawImage>("Progress");
		// At totals of 0.02, 0.32 and 0.52 s the textures are expected to be 1, 2 and then 0, one
		// step per rate interval, wrapping back to the first.
		Player.Run(0.02f);
		Assert.Same(bar.animationTex[1], image.texture);
		Player.Run(0.3f);
		Assert.Same(bar.animationTex[2], image.texture);
		Player.Run(0.2f);
		Assert.Same(bar.animationTex[0], image.texture);
	}

	[Fact]
	public void ResetButtonLoadsTheFirstLevel () {
		Ride();
		// (150, 50) is expected to hit the reset button, and level 0 is the intro whose Logo is
		// then found.
		Player.Click(150, 50);
		Player.Run(0.02f);
		Assert.Equal(0, Application.loadedLevel);
		Assert.NotNull(GameObject.Find("Logo"));
	}
}
