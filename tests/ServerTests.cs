using System.IO;
using UnityEngine;
using Xunit;

// The jobs that talk to the stand-in server: the intro and the ad scene.
public class ServerTests {
	[Fact]
	public void IntroSendsDeviceInfoFadesTheLogoInAndLoadsTheNextLevel () {
		Scene.Load(0);
		Material logo = Scene.Get<Renderer>("Logo").material;
		Player.Run(3.5f);
		Assert.True(Scene.Received("POST /deviceinfo", "\"device_id\":\"" + SystemInfo.deviceUniqueIdentifier + "\"", "\"resolution\":\"1920x1080\""));
		// 0.25 at 3.5 s and 0.75 at 4.5 s fit a linear fade of 0.5 per second that starts at 3 s.
		Assert.Equal(0.25f, logo.color.a, 2);
		Player.Run(1);
		Assert.Equal(0.75f, logo.color.a, 2);
		Assert.Equal(0, Application.loadedLevel);
		Player.Run(0.6f);
		Assert.Equal(1, Application.loadedLevel);
	}

	[Fact]
	public void AdBannerIsShownAndClosedAfterThreeSeconds () {
		Scene.Load(1);
		Player.Run(0.2f);
		Assert.True(Scene.Received("POST /ad/ride-banner"));
		Assert.True(Scene.Received("GET /banner.png"));
		Assert.True(Scene.Received("event=received"));
		Assert.True(Scene.Received("event=shown"));
		Assert.NotNull(VRadsManager.closeButtonTexture);
		Player.Run(3);
		// 3.2 s in, the click at (1800, 100) is expected to hit the close button.
		string output = Scene.Output(() => { Player.Click(1800, 100); Player.Run(0.1f); });
		Assert.Contains("Closed", output);
		Assert.True(Scene.Received("event=closed"));
		Assert.Equal(2, Application.loadedLevel);
	}

	[Fact]
	public void AdBannerClickedOpensItsAddress () {
		Scene.Load(1);
		Player.Run(0.2f);
		string output = Scene.Output(() => { Player.Click(500, 500); Player.Run(0.1f); });
		Assert.Contains("Clicked", output);
		Assert.Contains("OpenURL: " + Scene.url, output);
		Assert.True(Scene.Received("event=clicked"));
		Assert.Equal(2, Application.loadedLevel);
	}

	[Fact]
	public void PaidUserGoesOnAtOnce () {
		Scene.Load(1);
		PlayerPrefs.SetString("FibT_accStatus", "12345");
		Player.Run(0.02f);
		Assert.Equal(2, Application.loadedLevel);
	}

	[Fact]
	public void NoAdServerOrNoBannerIdGoesOnToTheRide () {
		// A free port with nothing listening makes the ad request fail, and the finally restores
		// the proxy for later tests.
		Scene.Proxy("http://127.0.0.1:" + Scene.FreePort() + "/");
		try {
			Scene.Load(1);
			Assert.Contains("BadRequest", Scene.Output(() => Player.Run(0.2f)));
			Assert.Equal(2, Application.loadedLevel);
		} finally {
			Scene.Proxy(Scene.url);
		}

		string settings = Application.streamingAssetsPath + "/Syranex/VRads/VRadsSettings.dat", saved = File.ReadAllText(settings);
		// An empty JSON object gives no banner id, which is expected to print error: NoID and
		// still go on to level 2.
		File.WriteAllText(settings, "{}");
		try {
			Scene.Load(1);
			Assert.Contains("error: NoID", Scene.Output(() => Player.Run(0.2f)));
			Assert.Equal(2, Application.loadedLevel);
		} finally {
			File.WriteAllText(settings, saved);
		}
	}
}
