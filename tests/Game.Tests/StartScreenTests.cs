/*
 * End-to-end tests that drive the launched start screen through the GameTest helpers: run sends
 * text commands such as "click Name", screen returns the rendered lines, and text reads one label.
 * Values kept between launches go through PlayerPrefs, so tests that check persistence quit and
 * relaunch before looking again. The tests cover camera width, statistics, settings toggles with
 * their audio linkage, first-time instructions, credits, the launch count that shows the rate
 * button, and quitting.
 */
using System.IO;
using System.Linq;
using Assets;
using UnityEngine;
using Xunit;

public class StartScreenTests : GameTest {

	/// <summary>
	/// Quits as the app does, saving PlayerPrefs, and launches again.
	/// </summary>
	static void quitAndRelaunch () {
		// Host.play reads commands from a text reader, so the single command here is "quit".
		Host.play (new StringReader ("quit"));
		relaunch ();
	}

	/// <summary>
	/// Keeps the toggle lines in screen order, so comparisons also check the order of the toggles.
	/// </summary>
	static string[] toggles () {
		return screen ().Where (line => line.Contains ("Toggle=")).ToArray ();
	}

	[Fact]
	public void aLaunchWidensTheCameraShowsTheScoreAndPlaysTheMenuMusic () {
		Camera cam = Camera.main;
		// Visible world width is 2 * orthographicSize * aspect, and it must be at least 110 units.
		Assert.True (2f * cam.orthographicSize * cam.aspect >= 110f);
		Assert.Equal ("0 floors", text ("Score"));
		Assert.True (UnityEngine.Object.FindObjectsOfType<AudioSource> () [0].isPlaying);
	}

	[Fact]
	public void statisticsShowWhatIsStored () {
		// Stores the counts before a relaunch, so the new launch starts from them. The campaign
		// pair shows as "3 / 8" and the totals as "120 / 4 / 9".
		foreach ((string key, int value) in new[] { ("to_tsh", 120), ("to_tb", 4), ("to_td", 9), ("ze_dd", 5), ("ti_dd", 6), ("ca_hl", 3), ("ca_dd", 8) }) {
			PlayerPrefs.SetInt (key, value);
		}
		quitAndRelaunch ();
		run ("click StatisticsButton");
		Assert.Equal (new[] { "ZenValues: 5 floors", "TimedValues: 6 floors", "CampaignValues: 3 / 8 floors", "TotalsValues: 120 / 4 / 9 floors" },
			screen ().Where (line => line.Contains ("Values")));
		run ("click StatisticsCloseButton");
		Assert.DoesNotContain ("StatisticsPanel", screen ());
	}

	[Fact]
	public void settingsTogglesSetTheirSettingsWithTheAudioLinkageAndAreKeptForTheNextLaunch () {
		AudioSource menuMusic = UnityEngine.Object.FindObjectsOfType<AudioSource> () [0];
		run ("click SettingsButton");
		// These are the defaults on a first launch.
		Assert.Equal (new[] { "FullscreenToggle Toggle=on", "ColorblindModeToggle Toggle=off", "InterpolateMouseToggle Toggle=on", "AudioToggle Toggle=on",
			"MusicToggle Toggle=on", "SoundEffectsToggle Toggle=on", "ShowFPSToggle Toggle=off" }, toggles ());
		run ("click FullscreenToggle", "click ColorblindModeToggle", "click InterpolateMouseToggle", "click ShowFPSToggle");
		// The fullscreen toggle changes both Screen.fullScreen and the stored setting.
		Assert.Equal ((false, false, true, false, true), (Screen.fullScreen, SettingsManager.fullScreen, SettingsManager.colorblindMode,
			SettingsManager.interpolateMousePosition, SettingsManager.showFPS));
		// Turning on the FPS setting adds a FrameRate line to the screen.
		Assert.Contains (screen (), line => line.StartsWith ("FrameRate"));

		// Turning audio off clears music and sound effects and stops the menu music.
		run ("click AudioToggle");
		Assert.Equal ((false, false, false), (SettingsManager.music, SettingsManager.soundEffects, menuMusic.isPlaying));
		// Turning music back on turns audio on again, leaves sound effects off, and restarts the
		// menu music.
		run ("click MusicToggle");
		Assert.Equal ((true, true, false, true), (SettingsManager.sounds, SettingsManager.music, SettingsManager.soundEffects, menuMusic.isPlaying));
		// Audio stays on while either music or sound effects is on. Turning sound effects off when
		// music is already off turns audio off.
		run ("click SoundEffectsToggle", "click MusicToggle");
		Assert.True (SettingsManager.sounds);
		run ("click SoundEffectsToggle");
		Assert.False (SettingsManager.sounds);
		run ("click SoundEffectsToggle", "click SettingsCloseButton");

		quitAndRelaunch ();
		run ("click SettingsButton");
		// After the relaunch the saved choices come back, with music left off.
		Assert.Equal (new[] { "FullscreenToggle Toggle=off", "ColorblindModeToggle Toggle=on", "InterpolateMouseToggle Toggle=off", "AudioToggle Toggle=on",
			"MusicToggle Toggle=off", "SoundEffectsToggle Toggle=on", "ShowFPSToggle Toggle=on" }, toggles ());
		Assert.False (UnityEngine.Object.FindObjectsOfType<AudioSource> () [0].isPlaying);

		// The first game start shows three instruction pages, which must be paged through before
		// play.
		run ("click SettingsCloseButton", "click ZenModeButton", "click NextInstructionButton", "click NextInstructionButton", "click CloseInstructionsButton");
		AudioSource gameMusic = UnityEngine.Object.FindObjectsOfType<AudioSource> ().Single (source => source.name == "Music(Clone)");
		// The music toggle in the settings opened from the in-game menu starts and stops the game
		// music, not just the menu music.
		run ("click MenuButton", "click SettingsButton", "click MusicToggle");
		Assert.True (gameMusic.isPlaying);
		run ("click MusicToggle");
		Assert.False (gameMusic.isPlaying);
	}

	[Fact]
	public void aFirstTimePlayerGetsThreePagesOfInstructionsOnceAndThenOnlyOnAsking () {
		run ("click ZenModeButton");
		// Skips to the panel line and takes the panel, its current page and its button.
		Assert.Equal (new[] { "InstructionsPanel", "Instruction1", "NextInstructionButton [Button]" }, screen ().SkipWhile (line => line != "InstructionsPanel").Take (3));
		run ("click NextInstructionButton");
		Assert.Equal (new[] { "InstructionsPanel", "Instruction2", "NextInstructionButton [Button]" }, screen ().SkipWhile (line => line != "InstructionsPanel").Take (3));
		run ("click NextInstructionButton");
		// The last page shows a close button instead of a next button, followed by a blank line.
		Assert.Equal (new[] { "InstructionsPanel", "Instruction3", "CloseInstructionsButton [Button]", "" }, screen ().SkipWhile (line => line != "InstructionsPanel").Take (4));
		run ("click CloseInstructionsButton");
		Assert.DoesNotContain ("InstructionsPanel", screen ());

		// Once closed, the instructions stay hidden after a relaunch, even in another mode.
		quitAndRelaunch ();
		run ("click TimeTrialModeButton");
		Assert.DoesNotContain ("InstructionsPanel", screen ());
		run ("click MenuButton", "click MainMenuButton", "click InstructionsButton");
		Assert.Contains ("Instruction1", screen ());
	}

	[Fact]
	public void creditsOpenAndClose () {
		run ("click CreditsButton");
		Assert.Contains ("CloseCreditsButton [Button]", screen ());
		run ("click CloseCreditsButton");
		Assert.DoesNotContain ("CreditsPanel", screen ());
	}

	[Fact]
	public void launchesAreCountedAndFromTheFifthTheRateButtonOpensTheStorePage () {
		// Launches 1 to 4 show no rate button. Each pass relaunches, so the loop ends on launch 5.
		for (int launch = 2; launch <= 5; launch++) {
			Assert.DoesNotContain ("RateMeButton [Button]", screen ());
			quitAndRelaunch ();
		}
		Assert.Equal (5, PersistenceManager.getAppOpens ());
		// printed returns the output of a command, and the store link opens through it.
		Assert.StartsWith ("(open URL market://details?id=", printed ("click RateMeButton"));
	}

	[Fact]
	public void quitEndsTheGameWithItsPreferencesSaved () {
		// QuitButton ends the game, so the ZenModeButton click after it brings up no instructions
		// panel.
		Host.play (new StringReader ("click QuitButton\nclick ZenModeButton"));
		Assert.DoesNotContain ("InstructionsPanel", screen ());
		// The tab-separated entry in the prefs file shows that one app open was saved on quit.
		Assert.Contains ("int\tapp_opens\t1", File.ReadAllLines (PlayerPrefs.path));
	}
}
