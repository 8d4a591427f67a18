/*
 * Derives all the rules of a level from its number inside the constructor. The getters only return
 * those fields, and fields that the chosen mode or goal does not set stay 0.
 */
using System;

namespace Assets {
    public class LevelParameters {
        GoalType goalType;
        GameMode levelMode;
        int swipesPerShift;
        int secondsPerShift;
        int targetDepth;
        int targetTime;
        int levelNum;
        public LevelParameters(int level) {
            levelNum = level;
            // Even levels are TIMED and odd levels are ZEN. Integer division lowers the rate every
            // two levels, with a floor of 3. For example, level 10 gives 12 - 5 = 7 seconds, and
            // level 15 gives 8 - 7 = 1, which is raised to 3 swipes.
            if (level % 2 == 0) {
                levelMode = GameMode.TIMED;
                secondsPerShift = Math.Max(3, 12 - (level / 2));
            } else {
                levelMode = GameMode.ZEN;
                swipesPerShift = Math.Max(3, 8 - (level / 2));
            }
            int alg = level % 3;

            // Remainder 0, or remainder 1 on a ZEN level, gives a depth goal. Remainder 1 on a
            // TIMED level gives a time goal, and remainder 2 gives both. For example, level 8 gets
            // 284 seconds and depth 13.
            if (alg == 0 || (alg == 1 && levelMode == GameMode.ZEN)) {
                goalType = GoalType.DEPTH;
                targetDepth = 5 + level;
            } else if (alg == 1) {
                goalType = GoalType.TIME;
                targetTime = 120 + level * 2;
            } else {
                goalType = GoalType.TIMEDDEPTH;
                targetTime = 300 - level * 2;
                targetDepth = 5 + level;
            }
        }

        public int getTargetDepth() {
            return targetDepth;
        }
        public int getTargetTime() {
            return targetTime;
        }
        public GoalType getGoalType() {
            return goalType;
        }
        public GameMode getLevelMode() {
            return levelMode;
        }
        public int getSecondsPerShift() {
            return secondsPerShift;
        }
        public int getSwipesPerShift() {
            return swipesPerShift;
        }
        public int getLevelNumber() {
            return levelNum;
        }
    }
}
