/*
 * Tracks the current campaign level and the depth gathered across levels, starting at level 1 with
 * zero depth. completeLevel builds the parameters for the next level number. meetsGoal and
 * failsGoal check depth and elapsed seconds against the current level's goal type.
 */
using UnityEngine;

namespace Assets {
	public class CampaignManager {

		private PersistenceManager persistenceManager;
		private LevelParameters levelParams;
		private int totalDepth;

		public CampaignManager (PersistenceManager persistenceManager) {
			this.persistenceManager = persistenceManager;
			init ();
		}

		private void init() {
			levelParams = new LevelParameters (1);
			totalDepth = 0;
		}

		public void addTotalDepth (int d) {
			totalDepth += d;
		}

		public int getTotalDepth () {
			return totalDepth;
		}

		public void completeLevel () {
			levelParams = new LevelParameters (levelParams.getLevelNumber () + 1);
		}

		public LevelParameters getLevelParams() {
			return levelParams;
		}

		/// <summary>
		/// Example for TIMEDDEPTH with target depth 20 and time 60: depth 20 at 59 or 60 seconds
		/// meets the goal, but at 61 seconds it does not.
		/// </summary>
		public bool meetsGoal(int depth, int gameSeconds) {
			if (levelParams.getGoalType () == GoalType.DEPTH
				&& depth >= levelParams.getTargetDepth()) {

				return true;

			} else if (levelParams.getGoalType () == GoalType.TIME
				&& gameSeconds >= levelParams.getTargetTime()) {

				return true;

			}
			else if (levelParams.getGoalType () == GoalType.TIMEDDEPTH
				&& depth >= levelParams.getTargetDepth() && gameSeconds <= levelParams.getTargetTime()) {
				return true;

			}
			return false;
		}

		/// <summary>
		/// Only TIMEDDEPTH can fail; in the example above, failsGoal turns true from 61 seconds on.
		/// </summary>
		public bool failsGoal(int gameSeconds) {
			if (levelParams.getGoalType () == GoalType.TIMEDDEPTH
				&& gameSeconds > levelParams.getTargetTime()) {
				return true;

			} else {
				return false;
			}
		}
	}
}
