using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Drives the example's scene; the stand-ins' state is static, so each test builds a fresh one.
public class GameTests {
	/// <summary>
	/// The constructor's own printout goes to the previous Console.Out, so output starts empty and
	/// a frame must run before Click can find anything.
	/// </summary>
	Scene scene = new Scene();
	string output = "";

	/// <summary>
	/// Keeps only this call's printout, which the next Click searches.
	/// </summary>
	string Run(params string[] lines) {
		StringWriter writer = new StringWriter();
		Console.SetOut(writer);
		foreach(string line in lines) {
			scene.Run(line);
		}
		return output = writer.ToString();
	}

	// Clicks the middle of the last printed button or texture with that label, in the next frame.
	string Click(string label) {
		// The optional quote matches both buttons, printed as 'text', and textures, printed by
		// name; Last throws if the label was never printed, and rects with negative numbers are
		// not matched.
		Match m = Regex.Matches(output, Regex.Escape(label) + @"'? \(([\d.]+), ([\d.]+), ([\d.]+), ([\d.]+)\)").Last();
		float[] r = Enumerable.Range(1, 4).Select(i => float.Parse(m.Groups[i].Value, CultureInfo.InvariantCulture)).ToArray();
		// A rect printed as (896.0, 640.0, 128.0, 120.0) gives "click 960 700".
		return Run(FormattableString.Invariant($"click {r[0] + r[2] / 2} {r[1] + r[3] / 2}"), "frame");
	}

	string Play() {
		Run("frame");
		return Click("Play!");
	}

	/// <summary>
	/// Two-decimal text, so positions and angles compare as strings.
	/// </summary>
	string Car => scene.car.transform.position + " " + scene.car.transform.eulerAngles;
	Rigidbody Body => scene.car.GetComponent<Rigidbody>();
	CarDamage Damage => scene.car.GetComponent<CarDamage>();
	/// <summary>
	/// True if any CarController on the car or its children is enabled.
	/// </summary>
	bool ControlsOn => scene.car.GetComponentsInChildren<CarController>().Any(c => c.enabled);

	[Fact]
	public void StartUpHidesAndDisablesAndOutsideAGameTheCarIsFrozen() {
		Assert.All(scene.scenery.GetComponentsInChildren<Renderer>(), r => Assert.False(r.enabled));
		Assert.False(ControlsOn);
		Assert.False(scene.dashboard.activeSelf);
		Assert.False(scene.mapCamera.activeSelf);
		Assert.Contains("GUI control says InHouseReceived", Run("frame"));
		Assert.True(Body.isKinematic);
		Assert.Equal(0, AudioListener.volume);
	}

	[Fact]
	public void PlayStartsAGameAndFillsTheBillboards() {
		Run("frame", "car 5 1 3 0 45 0");
		Assert.Contains("'More Games'", output);
		Assert.Contains("GUI Texture inhouse1", output);
		Assert.Contains("Interstitial shown", Click("Play!"));
		Assert.Equal("(0.00, 1.00, 0.00) (0.00, 0.00, 0.00)", Car);
		Assert.True(Damage.repair);
		Assert.True(scene.car.GetComponent<MobileCarController>().enabled);
		Assert.False(scene.car.GetComponent<AxisCarController>().enabled);
		Assert.Equal(7, Regex.Matches(Run("frame"), "InHouseReceived").Count);
		// Texture names are "inhouse" followed by an id; Substring(7) keeps the id, and the three
		// billboards must hold consecutive ids modulo 8.
		int[] ids = scene.gui.ads.Select(m => int.Parse(m.mainTexture.name.Substring(7)) % 8).ToArray();
		Assert.Equal(new[] { ids[0], (ids[0] + 1) % 8, (ids[0] + 2) % 8 }, ids);
		Assert.Contains("Interstitial loaded", Run("frame"));
		Assert.False(Body.isKinematic);
		Assert.Equal(1, AudioListener.volume);
		Assert.True(scene.mapCamera.activeInHierarchy);
	}

	[Fact]
	public void GameScreenCountsDownSwitchesCamerasAndRetries() {
		Play();
		Assert.Contains("'169 seconds remaining'", Run("frame 30.5"));
		Assert.Contains("Current camera: 1", Click("camera"));
		Assert.Contains("Current camera: 2", Click("camera"));
		Assert.Contains("Current camera: 0", Click("camera"));
		// Cleared so the retry's effect on repair shows.
		Damage.repair = false;
		Run("car 5 1 3 0 45 0", "frame");
		Click("retry");
		Assert.Equal("(0.00, 1.00, 0.00) (0.00, 0.00, 0.00)", Car);
		Assert.True(Damage.repair);
	}

	[Fact]
	public void TimeUpWithNoInterstitialIsOverAndPlayAgainResets() {
		Play();
		Run("frame", "frame");
		// Two frames let the interstitial load, as the Play test shows; clearing the flag then
		// makes time-up find none.
		Global.hasInterstitial = false;
		// 201 seconds in one frame passes the 200-second TimeToPlay.
		Run("car 5 1 3", "frame 201");
		Assert.DoesNotContain("Interstitial shown", output);
		Assert.Contains("'Play Again!'", output);
		Assert.True(Body.isKinematic);
		// Run calls the scene directly rather than Main's loop, so the scene still takes clicks
		// after Quit.
		Click("Quit");
		Assert.True(Application.quit);
		Click("Play Again!");
		Assert.Equal("(0.00, 1.00, 0.00) (0.00, 0.00, 0.00)", Car);
	}

	[Fact]
	public void TimeUpWithAnInterstitialPausesAndContinueRestoresInPlace() {
		Play();
		Run("car 5 1 3", "frame 201");
		Assert.Contains("Interstitial shown", output);
		Assert.Contains("'Continue!'", output);
		Damage.repair = false;
		// A nonzero velocity lets the test see Continue stop the car while leaving it in place.
		Body.velocity = new Vector3(1, 0, 0);
		Click("Continue!");
		Assert.Equal("(5.00, 1.00, 3.00) (0.00, 0.00, 0.00)", Car);
		Assert.Equal(0, Body.velocity.magnitude);
		Assert.False(Damage.repair);
		Assert.Contains("'199 seconds remaining'", Run("frame"));
	}

	[Fact]
	public void UpsideDownAtRestIsResetAtTimeUp() {
		Play();
		// While the car moves, upside down is not reported; at rest it is.
		Body.velocity = new Vector3(1, 0, 0);
		Assert.DoesNotContain("Upside down!", Run("car 5 1 3 180 0 0", "frame"));
		Body.velocity = Vector3.zero;
		Assert.Contains("Upside down!", Run("frame"));
		Run("frame 201");
		Assert.Equal("(0.00, 1.00, 0.00) (0.00, 0.00, 0.00)", Car);
	}

	[Fact]
	public void OffACliffReportsOnceAndRetryPausesForTheInterstitial() {
		Play();
		Run("car 0 -5 0", "frame", "frame");
		// The message shows in both frames, but the failure is reported once.
		Assert.Equal(2, Regex.Matches(output, "Off a cliff!!").Count);
		Assert.Single(Regex.Matches(output, "Player failed"));
		Assert.False(scene.dashboard.activeSelf);
		Assert.False(ControlsOn);
		Assert.Contains("GUI Texture retry (640.0, 640.0", output);
		Assert.Contains("Interstitial shown", Click("retry"));
		Assert.Equal("(0.00, 1.00, 0.00) (0.00, 0.00, 0.00)", Car);
		Assert.Contains("'Continue!'", Run("frame"));
		Click("Continue!");
		Assert.Contains("Player failed", Run("car 0 -5 0", "frame"));
	}

	[Fact]
	public void KeysResetReturnToTheMenuAndQuit() {
		Play();
		Run("car 5 1 3", "key R", "frame");
		Assert.Equal("(0.00, 1.00, 0.00) (0.00, 0.00, 0.00)", Car);
		Run("car 5 1 3", "key Escape", "frame");
		Assert.Equal("(0.00, 1.00, 0.00) (0.00, 0.00, 0.00)", Car);
		Assert.Contains("'Play!'", output);
		Assert.Contains("InHouseReceived", output);
		Assert.Equal(0, AudioListener.volume);
		Assert.Contains("Interstitial loaded", Run("frame"));
		Assert.False(Application.quit);
		// Each key lasts one frame, so this Escape acts on the menu and quits.
		Run("key Escape", "frame");
		Assert.True(Application.quit);
	}

	[Fact]
	public void MoreGamesOpensThePage() {
		Run("frame");
		Assert.Contains("More games page opens", Click("More Games"));
	}

	[Fact]
	public void FollowerKeepsItsOffsetsAndTurnsItsMesh() {
		Assert.False(scene.car.GetComponent<MeshRenderer>().enabled);
		Assert.Equal("(0.00, 0.00, -1.00) (0.00, 1.00, 0.00) (1.00, 0.00, 0.00)", string.Join(" ", scene.body.GetComponent<MeshFilter>().mesh.vertices));
		CopyMovement follow = scene.body.GetComponent<CopyMovement>();
		Run("car 5 1 3 0 45 0", "frame");
		// The body keeps its starting offset of one unit above the car and turns 90 degrees
		// further: a yaw of 45 gives 135.
		Assert.Equal("(5.00, 2.00, 3.00) (0.00, 135.00, 0.00)", scene.body.transform.position + " " + scene.body.transform.eulerAngles);
		Run("car 5 1 3 30 45 0", "frame");
		// The car's pitch of 30 shows up as the body's roll.
		Assert.Equal("(0.00, 135.00, 30.00)", scene.body.transform.eulerAngles.ToString());
		follow.offsetRotation = false;
		follow.position = false;
		Run("car 0 1 0 0 30 0", "frame");
		// With position and the rotation offset off, the body stays put and copies the car's yaw
		// of 30 directly.
		Assert.Equal("(5.00, 2.00, 3.00) (0.00, 30.00, 0.00)", scene.body.transform.position + " " + scene.body.transform.eulerAngles);
		follow.from = null;
		Run("car 0 1 0 0 60 0", "frame");
		// With no source, the body keeps its last rotation.
		Assert.Equal("(0.00, 30.00, 0.00)", scene.body.transform.eulerAngles.ToString());
	}
}
