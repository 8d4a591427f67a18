/*
 * Tests the loop around a game: an interstitial ad every fourth game and at the campaign start,
 * pausing on focus loss and by debug keys, the frame-rate readout, and auto-test mode. Ads are
 * followed through InterstitialAd.last and its failLoads flag, and are closed with the host's
 * closead command. A showing ad, an open menu or an unclosed level intro keeps the board paused.
 */
using System.IO;
using System.Linq;
using Assets;
using GoogleMobileAds.Api;
using UnityEngine;
using Xunit;

public class PlayerTests : GameTest {

	/// <summary>
	/// Whether the board's clock stands still over a second of frames.
	/// </summary>
	static bool clockFrozen () {
		int before = board ().getGameTime ();
		run ("wait 20");
		// A paused flag alone is not enough: the game time must also stay unchanged over 20
		// frames.
		return board ().isPaused () && board ().getGameTime () == before;
	}

	[Fact]
	public void everyFourthGameShowsTheLoadedAdPausedUntilItIsClosedThenRequestsTheNext () {
		// At launch the ads SDK gets the game's app id and an interstitial is already requested.
		Assert.Equal ((AdManager.admobId, AdManager.gameTransitionAdId), (MobileAds.appId, InterstitialAd.last.adUnitId));
		startZen ();
		// Two restarts make games 2 and 3. The next restart, game 4, shows the ad.
		for (int game = 2; game <= 3; game++) {
			run ("click MenuButton", "click RestartButton");
		}
		Assert.DoesNotContain ("(ad showing)", screen ());
		InterstitialAd shown = InterstitialAd.last;
		run ("click MenuButton", "click RestartButton");
		Assert.Contains ("(ad showing)", screen ());
		Assert.True (clockFrozen ());
		Hex[] chain = redThree (plainColumn (3), 3);
		swipe (chain);
		// A swipe while the ad shows selects nothing.
		Assert.DoesNotContain (chain, h => h.isSelected ());

		run ("closead");
		Assert.False (board ().isPaused ());
		// Closing the ad resumes the board and requests a new ad.
		Assert.NotSame (shown, InterstitialAd.last);
		run ("wait 1", "click MenuButton", "click RestartButton");
		Assert.DoesNotContain ("(ad showing)", screen ());
	}

	[Fact]
	public void aCampaignTriesItsAdAtLevelOneAndStaysPausedUntilTheIntroClosesAndFailedLoadsAreRetried () {
		// With loads failing, each restart requests a fresh ad in place of the failed one.
		InterstitialAd.failLoads = true;
		startZen ();
		for (int game = 2; game <= 4; game++) {
			InterstitialAd failed = InterstitialAd.last;
			run ("click MenuButton", "click RestartButton");
			Assert.NotSame (failed, InterstitialAd.last);
		}
		Assert.DoesNotContain ("(ad showing)", screen ());

		InterstitialAd.failLoads = false;
		// Entering the campaign shows the ad at level 1. After it closes, the board stays paused
		// until StartLevelButton closes the intro.
		run ("click MenuButton", "click RestartButton", "click MenuButton", "click MainMenuButton", "click CampaignButton");
		Assert.Contains ("(ad showing)", screen ());
		run ("closead");
		Assert.True (clockFrozen ());
		run ("click StartLevelButton");
		Assert.False (board ().isPaused ());
	}

	[Fact]
	public void losingFocusPausesAGameThatRunsAndInDebugModeKeysDoTheSame () {
		startZen ();
		run ("focus off");
		Assert.True (clockFrozen ());
		run ("focus on");
		Assert.False (board ().isPaused ());
		// A game paused by the menu stays paused when focus returns.
		run ("click MenuButton", "focus off", "focus on");
		Assert.True (board ().isPaused ());

		// The value stored under this key takes effect at the next launch. The host quits and the
		// game relaunches with its preferences kept.
		PlayerPrefs.SetInt ("s_db_", 1);
		Host.play (new StringReader ("quit"));
		relaunch ();
		run ("click ZenModeButton", "key P");
		Assert.True (clockFrozen ());
		run ("key O");
		Assert.False (board ().isPaused ());
		// Key E prints the board's state.
		Assert.StartsWith ("GAMESTATE: READY deleting: 0 falling 0 bombs ", printed ("key E"));
	}

	[Fact]
	public void theFrameRateTextReadsTheRateTheGameAsksFor () {
		run ("click SettingsButton", "click ShowFPSToggle", "click SettingsCloseButton");
		startZen ();
		swipe (redThree (plainColumn (3), 3));
		settle ();
		run ("wait 20");
		// Once the board is settled, the game asks for 15 frames a second, and the readout lies
		// between 13 and 16.
		Assert.InRange (int.Parse (text ("FrameRate").Split (' ') [0]), 13, 16);
		// Holding a touch on a hex raises the readout to between 26 and 31.
		touch ("down", hexAt (plainColumn (3), 3));
		run ("wait 20");
		Assert.InRange (int.Parse (text ("FrameRate").Split (' ') [0]), 26, 31);
	}

	[Fact]
	public void autoTestStartsAZenGameAndSwipesByItself () {
		relaunch (true);
		// Random swipes chain three hexes now and then: wait for the first that counts.
		for (int i = 0; i < 1500 && text ("ShiftsLeft") != "6"; i++) {
			run ("wait 1");
		}
		// An auto-test launch starts zen by itself and sets initialBombOdds to 3.
		Assert.Equal (3, SettingsManager.initialBombOdds);
		Assert.NotNull (board ());
		Assert.Equal ("6", text ("ShiftsLeft"));
		// Every plain hex is red by the time its first swipe counts.
		Assert.All (UnityEngine.Object.FindObjectsOfType<Hex> ().Where (plain), h => Assert.Equal (HexType.RED, h.getHexType ()));
	}
}
