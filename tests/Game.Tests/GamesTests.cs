/*
 * Plays zen and time trial through host mouse commands: swipe counting and the board shift, which
 * neighbours a swipe may take, the timed shift, exploding barrels and uranium, game over with
 * per-mode high scores, and the pause menu. Hexes are found by cell and recoloured before each
 * swipe, so the tests do not depend on the random board. settle follows each swipe so that the
 * board is still before the next step.
 */
using System.Collections.Generic;
using System.Linq;
using Assets;
using UnityEngine;
using Xunit;

public class GamesTests : GameTest {

	[Fact]
	public void zenCountsSwipesDownAndTheSeventhShiftsTheBoardUpOverANewRowOfRubble () {
		startZen ();
		List<string> counts = new List<string> ();
		Hex marker = null;
		int markerColumn = 0;
		// The board changes with every swipe, so each pass picks a fresh plain column.
		for (int i = 0; i < 7; i++) {
			int x = plainColumn (3);
			// (x + 5) % 10 keeps the marker clear of the swiped column; for example, x = 7 gives
			// column 2.
			markerColumn = (x + 5) % 10;
			marker = hexAt (markerColumn, 8);
			swipe (redThree (x, 3));
			settle ();
			counts.Add (text ("ShiftsLeft"));
		}
		settle ();

		// The counter drops by one per swipe down to 1, and the seventh swipe's shift resets it to
		// 7.
		Assert.Equal (new List<string> { "6", "5", "4", "3", "2", "1", "7" }, counts);
		// The last marker, taken at row 8 before the seventh swipe, now sits at row 9: the board
		// rose one row.
		Assert.Same (marker, hexAt (markerColumn, 9));
		Assert.All (Enumerable.Range (0, 10), x => Assert.True (hexAt (x, 0).isRubble () || hexAt (x, 0).getSpriteType () == SpriteType.URANIUM));
	}

	[Fact]
	public void aSwipeTakesOnlyNeighboursOfItsColourShortensWhenItBacktracksAndUnderThreeIsCancelled () {
		startZen ();
		int x = plainColumn (3);
		Hex[] chain = redThree (x, 3);
		// A hex of another colour directly above the chain must be refused.
		Hex green = hexAt (x, 6);
		green.setHexType (HexType.GREEN);

		touch ("down", chain [0]);
		touch ("move", chain [1]);
		touch ("move", chain [2]);
		touch ("move", green);
		Assert.Equal (new[] { true, true, true, false }, new[] { chain [0], chain [1], chain [2], green }.Select (h => h.isSelected ()));
		// Moving back onto the second hex drops the third from the selection.
		touch ("move", chain [1]);
		Assert.Equal (new[] { true, true, false }, chain.Select (h => h.isSelected ()));
		// Releasing only two hexes cancels the swipe. They stay in rows 3 and 4 and no swipe is
		// counted, so ShiftsLeft stays at 7.
		run ("up");
		settle ();

		Assert.DoesNotContain (chain, h => h.isSelected ());
		Assert.Equal (new[] { chain [0], chain [1] }, new[] { hexAt (x, 3), hexAt (x, 4) });
		Assert.Equal ("7", text ("ShiftsLeft"));
	}

	[Fact]
	public void timedShiftsEveryTenSecondsKeepingASwipeUnlessItUsesTheRemovedRow () {
		startZen ();
		run ("click MenuButton", "click MainMenuButton", "click TimeTrialModeButton");
		Assert.Equal (("10", "0:00"), (text ("ShiftsLeft"), text ("TimerText")));
		int x = plainColumn (3);
		Hex[] chain = redThree (x, 3);
		Hex above = hexAt (x, 6);
		touch ("down", chain [0]);
		touch ("move", chain [1]);
		// A two-hex selection is held while frames run, at most 500, until the hex above has risen
		// a row. ShiftsLeft counts seconds down within 0 to 10 during the wait.
		for (int i = 0; i < 500 && hexAt (x, 7) != above; i++) {
			run ("wait 1");
			Assert.InRange (int.Parse (text ("ShiftsLeft")), 0, 10);
		}
		Assert.Same (above, hexAt (x, 7));
		// The clock itself: TimerText is only written every tenth frame.
		Assert.Equal (10, board ().getGameTime ());
		// The held selection survives the shift. Continuing it over the third hex removes all
		// three, so the hex above falls from row 7 to row 4.
		swipe (chain [1], chain [2]);
		settle ();
		Assert.Same (above, hexAt (x, 4));

		// Rows 11 to 13 are swiped from the top down. The shift removes the top row, so a
		// selection using it is dropped.
		int top = plainColumn (11, 3);
		Hex[] removed = redThree (top, 11);
		touch ("down", removed [2]);
		touch ("move", removed [1]);
		// Putting lastShift back 10 seconds makes the next frame shift.
		setField (board (), "lastShift", (long)field (board (), "lastShift") - 10000);
		run ("wait 1");
		Assert.DoesNotContain (removed, h => h.isSelected ());
	}

	[Fact]
	public void barrelsTouchingRubbleAndUraniumTouchingColourExplodeAndDigDeeper () {
		// The odds are set before zen starts so that the new board is built with them.
		SettingsManager.initialBombOdds = 1;
		startZen ();
		swipe (redRow (0, 3));
		bool exploded = false;
		// The loop runs at least two frames, then runs until the rate drops to 15. Effects are
		// sampled every frame because they do not last.
		for (int i = 0; i < 300 && (i < 2 || Application.targetFrameRate != 15); i++) {
			run ("wait 1");
			exploded |= Object.FindObjectsOfType<ParticleSystemManager> ().Length > 0;
		}
		Assert.True (exploded);
		Assert.NotEqual ("0 floors", text ("Score"));
		run ("click MenuButton", "click MainMenuButton");
		// Leaving to the main menu stores the statistics, and a new PersistenceManager reads them
		// back.
		Assert.True (new PersistenceManager ().getTotalBombsExploded () > 0);

		SettingsManager.initialBombOdds = 20;
		SettingsManager.uraniumOdds = 1;
		run ("click TimeTrialModeButton");
		hexAt (4, 0).setHexType (HexType.RED);
		setField (board (), "lastShift", (long)field (board (), "lastShift") - 10000);
		settle ();
		// Row 0 is coloured before the forced shift. Afterwards the test expects that cell not to
		// be uranium and row 3 not to be empty.
		Assert.True (hexAt (4, 0).getSpriteType () != SpriteType.URANIUM && hexAt (4, 3) != null);
		run ("wait 10");
		Assert.Equal ("4 floors", text ("Score"));

		// Uranium clears what lies within two steps: itself, its 6 neighbours and the 12 beyond.
		settle ();
		Hex uranium = hexAt (4, 7);
		uranium.initializeUranium (board (), null);
		// checkBomb reports the blast and marks its hexes as deleting at once, before any frame
		// runs.
		Assert.True (board ().checkBomb (uranium));
		Assert.Equal (19, Object.FindObjectsOfType<Hex> ().Count (h => h.isDeleting ()));
	}

	/// <summary>
	/// A swipe that settles into a board with no chain of three; rubble blown away digs a floor.
	/// </summary>
	static void playToGameOver (bool digAFloor) {
		// A true value swipes row 2 through redRow, which makes even rubble selectable. A false
		// value swipes a plain column, which digs nothing.
		swipe (digAFloor ? redRow (3, 2) : redThree (plainColumn (3), 3));
		settle ();
		colourWithoutChains ();
		run ("wait 1");
	}

	[Fact]
	public void gameOverShowsANewHighScoreOnlyWhenItBeatsTheBestOfItsModeAndRestartsTheSameMode () {
		startZen ();
		playToGameOver (true);
		// The first game over in a mode sets the best.
		Assert.Contains ("GameOverScore: NEW HIGH SCORE / 1 floor", screen ());

		run ("click RestartButton");
		// Restart keeps the mode: zen's counter is back at 7 and the game-over text is gone.
		Assert.Equal (("7", null), (text ("ShiftsLeft"), text ("GameOverScore")));
		playToGameOver (false);
		// Zero floors does not beat 1, so only SCORE is shown.
		Assert.Contains ("GameOverScore: SCORE / 0 floors", screen ());

		run ("click MainMenuButton", "click TimeTrialModeButton");
		playToGameOver (true);
		// Time trial keeps its own best, so 1 floor is new there.
		Assert.Contains ("GameOverScore: NEW HIGH SCORE / 1 floor", screen ());
		run ("click RestartButton");
		Assert.Equal ("10", text ("ShiftsLeft"));
	}

	[Fact]
	public void theMenuPausesAndResumesRestartsAndReturnsToTheStartScreenWithItsMusic () {
		startZen ();
		AudioSource menuMusic = Object.FindObjectsOfType<AudioSource> () [0];
		HexManager board = (HexManager)field (gameMaster (), "hexManager");
		run ("click MenuButton");
		// The clock read when the menu opens must stay unchanged over 20 paused frames.
		int pausedAt = board.getGameTime ();
		run ("wait 20");
		Assert.Contains ("MenuPanel", screen ());
		Assert.True (board.isPaused () && board.getGameTime () == pausedAt);
		// A second press on the menu button closes it and resumes, as ResumeButton does.
		run ("click MenuButton");
		Assert.False (board.isPaused ());
		run ("click MenuButton", "click ResumeButton");
		Assert.False (board.isPaused ());

		run ("click MenuButton", "click RestartButton");
		// Restart builds a new board object.
		Assert.NotSame (board, field (gameMaster (), "hexManager"));
		swipe (redThree (plainColumn (3), 3));
		run ("click MenuButton", "click MainMenuButton");
		Assert.Contains ("StartScreen", screen ());
		Assert.True (menuMusic.isPlaying);
		// The quit game's three swiped hexes are stored on the way to the menu.
		Assert.Equal (3, new PersistenceManager ().getTotalSwipedHexes ());

		// The quit board is gone: closing a panel resumes nothing, and music reaches the menu.
		run ("click StatisticsButton", "click StatisticsCloseButton", "click SettingsButton", "click MusicToggle");
		Assert.False (menuMusic.isPlaying);
	}
}
