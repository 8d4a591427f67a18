/*
 * Drives the campaign through host commands: level 1 is dug to its goal row, a timed depth level
 * is lost before a campaign game over, and a survival level is played out by its clock. Private
 * state such as depth, swipe count and start time is set by reflection, so each case reaches its
 * edge in a few frames.
 */
using System.Linq;
using Assets;
using UnityEngine;
using Xunit;

public class CampaignTests : GameTest {

	static CampaignManager campaign () {
		return (CampaignManager)field (gameMaster (), "campaignManager");
	}

	/// <summary>
	/// Moves the game's clock on by the given seconds.
	/// </summary>
	static void passTime (int seconds) {
		// Moving startTime back in milliseconds ages the board's clock without running frames:
		// passTime (297) subtracts 297000 ms.
		setField (board (), "startTime", (long)field (board (), "startTime") - seconds * 1000L);
	}

	[Fact]
	public void levelOneDigsToItsGoalRowThenTheEndingClearsTheBoardAndLevelTwoOpens () {
		run ("click CampaignButton");
		Assert.Contains ("LevelTitle: Level 1", screen ());
		Assert.Contains ("LevelDescription: The game will shift upwards every 8 swipes. Reach a depth of 6 floors to proceed.", screen ());
		run ("click StartLevelButton", "wait 10");
		Assert.Equal (("Level 1", "0/6 floors", null), (text ("LevelText"), text ("Score"), text ("TimerText")));

		// Two shifts on, the eighth swipe's shift brings the depth to one short of the goal.
		setField (board (), "effectiveDepth", -9);
		// With seven swipes already counted, the next swipe is the eighth, which brings the shift
		// that sets the depth one short of the goal.
		setField (field (board (), "eventManager"), "swipeCount", 7);
		swipe (redThree (plainColumn (3), 3));
		// A settle, two frames and a second settle let the shift and the new row finish before the
		// goal row is checked.
		settle ();
		run ("wait 2");
		settle ();
		// All ten hexes of row 0 must carry the yellow goal sprite and tint.
		Assert.All (Enumerable.Range (0, 10).Select (x => hexAt (x, 0).GetComponent<SpriteRenderer> ()), goal =>
			Assert.Equal (("hex_yellow", new Color (1f, 0.7647059f, 0f, 1f)), (goal.sprite.texture.name, goal.color)));

		// Swiping the goal row itself completes the level.
		swipe (redRow (3, 0));
		bool success = false;
		// At most 300 frames, until a LevelTitle exists again. The Success effect is sampled every
		// frame because it may come and go within that span.
		for (int i = 0; i < 300 && text ("LevelTitle") == null; i++) {
			run ("wait 1");
			success |= Object.FindObjectsOfType<ParticleSystemManager> ().Any (effect => effect.name == "Success(Clone)");
		}
		Assert.True (success);
		Assert.Contains ("LevelTitle: Level 2", screen ());
		Assert.Contains ("LevelDescription: The game will shift upwards every 11 seconds. Reach a depth of 7 floors in under 296 seconds to proceed.", screen ());
		// The campaign's depth keeps level 1's six floors.
		Assert.Equal (6, campaign ().getTotalDepth ());
		run ("click StartLevelButton", "wait 10");
		// The 296-second limit shows as 4:56, since 4 × 60 + 56 = 296.
		Assert.Equal (("Level 2", "4:56"), (text ("LevelText"), text ("TimerText")));
	}

	[Fact]
	public void aLostTimedDepthLevelAndACampaignGameOverStoreTheBestAndRestartAtLevelOne () {
		run ("click CampaignButton", "click StartLevelButton");
		// Skips straight to level 2, the timed depth level.
		gameMaster ().startNextLevel ();
		run ("click StartLevelButton");
		// 297 seconds passes the 296-second limit with no floors dug.
		passTime (297);
		run ("wait 10");
		Assert.Contains ("GameOverPanel", screen ());

		run ("click RestartButton", "click StartLevelButton");
		// Restarting after the loss puts the campaign back at level 1 with depth 0.
		Assert.Equal ((1, 0), (campaign ().getLevelParams ().getLevelNumber (), campaign ().getTotalDepth ()));
		gameMaster ().startNextLevel ();
		run ("click StartLevelButton");
		swipe (redRow (3, 2));
		settle ();
		colourWithoutChains ();
		run ("wait 1");
		// Level 2 with 1 floor beats an empty record.
		Assert.Contains ("GameOverScore: NEW HIGH SCORE / Level 2, 1 floors", screen ());
		PersistenceManager stored = new PersistenceManager ();
		Assert.Equal ((2, 1), (stored.getHighestLevelReached (), stored.getDeepestDug (GameMode.CAMPAIGN)));
	}

	[Fact]
	public void aSurvivalLevelIsMetOnceItsTimeHasPassed () {
		run ("click CampaignButton", "click StartLevelButton");
		for (int level = 2; level <= 4; level++) {
			gameMaster ().startNextLevel ();
		}
		run ("click StartLevelButton");
		Assert.Equal (GoalType.TIME, campaign ().getLevelParams ().getGoalType ());
		// The survival time runs out after 127 seconds and by 128.
		passTime (127);
		run ("wait 10");
		Assert.False (board ().endingAnimation);
		passTime (1);
		run ("wait 10");
		Assert.True (board ().endingAnimation);
	}
}
