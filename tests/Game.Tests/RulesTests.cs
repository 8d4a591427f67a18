/*
 * Unit tests that call the game rules directly, with no start screen: how level parameters change
 * with the level number, how campaign goals pass or fail, which hexes count as neighbours in the
 * grid, and which action flags the event manager raises after a settled swipe. Each test builds
 * its own objects and checks values from their getters.
 */
using System.Collections.Generic;
using Assets;
using UnityEngine;
using Xunit;

// The engine stand-in's state is static, so tests run one at a time.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

public class RulesTests {

	[Fact]
	public void levelParametersAlternateModesShrinkShiftsToAFloorAndCycleGoals () {
		// Odd levels are zen and even levels are timed. Level 1 gets 8 swipes per shift and a
		// depth goal of 6 floors.
		LevelParameters level1 = new LevelParameters (1);
		Assert.Equal ((GameMode.ZEN, 8, GoalType.DEPTH, 6), (level1.getLevelMode (), level1.getSwipesPerShift (), level1.getGoalType (), level1.getTargetDepth ()));
		// Level 2 gets 11 seconds per shift and must reach 7 floors within 296 seconds.
		LevelParameters level2 = new LevelParameters (2);
		Assert.Equal ((GameMode.TIMED, 11, GoalType.TIMEDDEPTH, 7, 296), (level2.getLevelMode (), level2.getSecondsPerShift (), level2.getGoalType (), level2.getTargetDepth (), level2.getTargetTime ()));
		// Zen levels drop one swipe every two levels (8 at level 1, 7 at level 3), and the goal
		// goes back to plain depth.
		LevelParameters level3 = new LevelParameters (3);
		Assert.Equal ((7, GoalType.DEPTH, 8), (level3.getSwipesPerShift (), level3.getGoalType (), level3.getTargetDepth ()));
		LevelParameters level4 = new LevelParameters (4);
		Assert.Equal ((10, GoalType.TIME, 128), (level4.getSecondsPerShift (), level4.getGoalType (), level4.getTargetTime ()));
		// Going on dropping one per zen level would give 8 - 9 = -1 at level 19, and timed levels
		// would give 11 - 9 = 2 at level 20, yet both give 3, so the counts stop at that floor.
		Assert.Equal (3, new LevelParameters (19).getSwipesPerShift ());
		Assert.Equal (3, new LevelParameters (20).getSecondsPerShift ());
	}

	[Fact]
	public void campaignGoalsAreMetAndFailedByTheirType () {
		// A new campaign starts at level 1.
		CampaignManager campaign = new CampaignManager (new PersistenceManager ());
		// Level 1: reach 6 floors, with no time limit.
		Assert.True (campaign.meetsGoal (6, 1000));
		// Five floors is short of six even at 0 seconds. A depth goal is never failed by time,
		// even at 1000 seconds.
		Assert.False (campaign.meetsGoal (5, 0));
		Assert.False (campaign.failsGoal (1000));

		// Level 2: 7 floors in 296 seconds.
		campaign.completeLevel ();
		Assert.True (campaign.meetsGoal (7, 296));
		// A 297-second finish misses the 296-second target even with the floors reached, and the
		// same time makes failsGoal true.
		Assert.False (campaign.meetsGoal (7, 297));
		Assert.False (campaign.meetsGoal (6, 10));
		Assert.False (campaign.failsGoal (296));
		Assert.True (campaign.failsGoal (297));

		// Level 4: survive 128 seconds.
		campaign.completeLevel ();
		// Two more completions take the campaign from level 2 to level 4.
		campaign.completeLevel ();
		Assert.True (campaign.meetsGoal (0, 128));
		// Depth does not count toward a time goal: 100 floors at 127 seconds still misses it, and
		// a long run does not fail it.
		Assert.False (campaign.meetsGoal (100, 127));
		Assert.False (campaign.failsGoal (1000));
	}

	[Fact]
	public void gridNeighboursLeanUpOnOddColumnsDownOnEvenOnesAndStopAtTheEdges () {
		// Fills a 4 by 4 grid so that hexes[x, y] sits at cell (x, y).
		HexGrid grid = new HexGrid (4, 4);
		Hex[,] hexes = new Hex[4, 4];
		for (int x = 0; x < 4; x++) {
			for (int y = 0; y < 4; y++) {
				hexes [x, y] = new GameObject ("hex").AddComponent<Hex> ();
				grid.updateGrid (hexes [x, y], new GridPosition (x, y));
			}
		}
		// Odd column 1: above, below, left, right, then the two diagonals at y + 1, so (0, 2) and
		// (2, 2).
		Assert.Equal (new List<Hex> { hexes [1, 2], hexes [1, 0], hexes [0, 1], hexes [2, 1], hexes [0, 2], hexes [2, 2] }, grid.getNeighbors (1, 1));
		// Even column 2: the same order, but the diagonals sit at y - 1, so (1, 0) and (3, 0).
		Assert.Equal (new List<Hex> { hexes [2, 2], hexes [2, 0], hexes [1, 1], hexes [3, 1], hexes [1, 0], hexes [3, 0] }, grid.getNeighbors (2, 1));
		// Corner (0, 0) is in an even column, so every candidate with x or y at -1 is dropped,
		// leaving only (0, 1) and (1, 0).
		Assert.Equal (new List<Hex> { hexes [0, 1], hexes [1, 0] }, grid.getNeighbors (0, 0));
		// Corner (3, 3) is in an odd column, so candidates with x or y at 4 are dropped, leaving
		// (3, 2) and (2, 3).
		Assert.Equal (new List<Hex> { hexes [3, 2], hexes [2, 3] }, grid.getNeighbors (3, 3));

		// Removing a tile displaced by a move leaves the tile that moved into its cell.
		grid.updateGrid (hexes [0, 0], new GridPosition (1, 1));
		grid.removeHex (hexes [1, 1]);
		Assert.Same (hexes [0, 0], grid.getHex (1, 1));
	}

	[Fact]
	public void zenRaisesAShiftOnEveryNthSettledSwipeAndOtherModesCheckForGameOver () {
		foreach (GameMode mode in new[] { GameMode.ZEN, GameMode.TIMED }) {
			// Each mode runs the same three swipes with 3 swipes per shift.
			HexEventManager events = new HexEventManager (mode, null);
			events.setSwipesPerShift (3);
			List<ActionFlag> flags = new List<ActionFlag> ();
			// Each pass runs a full swipe with no hexes, ends the fall, and then records the flag
			// it leaves.
			for (int swipe = 0; swipe < 3; swipe++) {
				events.startSwipe ();
				events.endSwipe (new List<Hex> ());
				events.endFall (null);
				flags.Add (events.getActionFlag ());
			}
			// In zen the third settled swipe uses up the count and starts a shift. In timed mode
			// swipes never start a shift.
			ActionFlag third = mode == GameMode.ZEN ? ActionFlag.STARTSHIFT : ActionFlag.CHECKGAMEOVER;
			Assert.Equal (new List<ActionFlag> { ActionFlag.CHECKGAMEOVER, ActionFlag.CHECKGAMEOVER, third }, flags);
			// After every fall the state goes back to READY.
			Assert.Equal (GameState.READY, events.gameState);
		}

		// With no setSwipesPerShift call, reset gives 7 swipes until the next shift and clears the
		// flag left by the swipe.
		HexEventManager reset = new HexEventManager (GameMode.ZEN, null);
		reset.startSwipe ();
		reset.endSwipe (new List<Hex> ());
		reset.endFall (null);
		reset.reset ();
		Assert.Equal ((7, ActionFlag.NONE), (reset.getSwipesUntilShift (), reset.getActionFlag ()));
	}
}
