/*
 * Runs a turn state machine over GameState, driven by swipe and tile callbacks, and publishes an
 * ActionFlag that callers read with getActionFlag and clear through the complete methods.
 * startSwipe moves READY to SWIPING, and endSwipe moves to UNSTABLE and queues the swiped tiles as
 * deleting. Tiles then report deleteHex, startFall and endFall. Once no tile is deleting or
 * falling, endFall checks the bombs, returns to READY or SWIPING, and sets either STARTSHIFT or
 * CHECKGAMEOVER. The frame rate is raised to 30 whenever the state leaves READY and dropped to 15
 * when it returns.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Assets{

    public class HexEventManager{
        public GameState gameState;
        public HexManager hexManager;

        private List<Hex> deletingHexes = new List<Hex>();
        private List<Hex> fallingHexes = new List<Hex>();
        private List<Hex> bombs = new List<Hex>();
        private static int BASE_SWIPES_PER_SHIFT = 7;
        
        private int swipeCount;
        private GameMode gameMode;

        private int swipesPerShift = BASE_SWIPES_PER_SHIFT;
        private ActionFlag actionFlag = ActionFlag.NONE;

        private bool midSwipe;
        private bool midShift;

        public HexEventManager(GameMode gameMode, HexManager hexManager){
            this.gameMode = gameMode;
            this.hexManager = hexManager;
        }

        public ActionFlag getActionFlag(){
            return actionFlag;
        }
        
        /// <summary>
        /// A transition happens only when the current state equals expected, and otherwise it is
        /// silently dropped. Leaving READY sets 30 fps, and entering READY (including READY to
        /// READY) sets 15 fps.
        /// </summary>
        private void advanceState(GameState expected, GameState next){
            if (gameState == expected){
                if (gameState == GameState.READY && next != GameState.READY){
                    Application.targetFrameRate = 30;
                }
                if (next == GameState.READY){
                    Application.targetFrameRate = 15;
                }
                gameState = next;
            }
        }

        /// <summary>
        /// Sets READY and 15 fps directly rather than through advanceState, so it works from any
        /// state, including GAMEOVER.
        /// </summary>
        public void reset(){
            deletingHexes = new List<Hex>();
            fallingHexes = new List<Hex>();
            bombs = new List<Hex>();
            swipesPerShift = BASE_SWIPES_PER_SHIFT;
            swipeCount = 0;
            midSwipe = false;
            actionFlag = ActionFlag.NONE;
            gameState = GameState.READY;
            Application.targetFrameRate = 15;
        }

        public void setGameMode(GameMode gameMode){
            this.gameMode = gameMode;
        }

        /// <summary>
        /// GAMEOVER is reachable only from READY, and the flag is cleared whether or not the
        /// transition took.
        /// </summary>
        public void completeGameOverCheck(bool gameOver){
            if (gameOver){
                advanceState(GameState.READY, GameState.GAMEOVER);
            }
            actionFlag = ActionFlag.NONE;
        }
        /// <summary>
        /// A shift that starts during a swipe sets midSwipe, so that endFall resumes SWIPING
        /// instead of READY once the board settles.
        /// </summary>
        public void completeStartShift(){
            actionFlag = ActionFlag.NONE;
            if (gameState == GameState.READY){
                advanceState(GameState.READY, GameState.UNSTABLE);
            } else if (gameState == GameState.SWIPING){
                advanceState(GameState.SWIPING, GameState.UNSTABLE);
                midSwipe = true;
            }
        }

        public void completeShift(){
            actionFlag = ActionFlag.NONE;
        }

        public int getSwipeCount(){
            return swipeCount;
        }

        public void startSwipe(){
            advanceState(GameState.READY, GameState.SWIPING);
        }

        public void updateSwipe(){

        }

        /// <summary>
        /// While UNSTABLE, clearing midSwipe makes the settled board return to READY rather than to
        /// SWIPING.
        /// </summary>
        public void cancelSwipe(){
            if (gameState == GameState.SWIPING){
                advanceState(GameState.SWIPING, GameState.READY);
            } else if (gameState == GameState.UNSTABLE){
                midSwipe = false;
            }
        }
        public void addDeletingHex(Hex h){
            deletingHexes.Add(h);
        }

        /// <summary>
        /// Skips the transition if a shift already made the state UNSTABLE. From READY the
        /// transition is ignored, but the swipe is still queued and counted.
        /// </summary>
        public void endSwipe(List<Hex> swipe){
            if (gameState != GameState.UNSTABLE){
                advanceState(GameState.SWIPING, GameState.UNSTABLE);
            }
            midSwipe = false;
            deletingHexes.AddRange(swipe);
            swipeCount += 1;
        }

        /// <summary>
        /// List.Remove drops only the first occurrence. The tile stays in fallingHexes.
        /// </summary>
        public void deleteHex(Hex h){
            deletingHexes.Remove(h);
            bombs.Remove(h);
        }

        public void addBomb(Hex h){
            bombs.Add(h);
        }

        public void removeBomb(Hex h){
            bombs.Remove(h);
        }

        public void startFall(Hex h){
            fallingHexes.Add(h);
        }

        /// <summary>
        /// The settle check runs only on the endFall call that empties both lists.
        /// </summary>
        public void endFall(Hex h){
            fallingHexes.Remove(h);
            if (deletingHexes.Count == 0 && fallingHexes.Count == 0){
                bool explodedBomb = false;
                // The |= operator does not short-circuit, so checkBomb runs on every bomb even
                // after one has returned true.
                foreach (Hex bomb in bombs){
                    explodedBomb |= bomb.checkBomb();
                }
                if (explodedBomb){
                    this.hexManager.cancelSwipe();
                }
                // Checked again because exploding bombs may have queued new deletions. If so,
                // settling waits for a later endFall.
                if (deletingHexes.Count == 0 && fallingHexes.Count == 0){
                    if (!midSwipe){
                        advanceState(GameState.UNSTABLE, GameState.READY);
                    } else {
                        advanceState(GameState.UNSTABLE, GameState.SWIPING);
                        midSwipe = false;
                    }
                    
            
                    // In ZEN mode, every swipesPerShift-th swipe starts a shift. With 7 per
                    // shift, the 7th swipe sets STARTSHIFT and restarts the count. A count of 0
                    // never triggers a shift.
                    if (gameMode == GameMode.ZEN && swipeCount != 0 && swipeCount % swipesPerShift == 0){
                        actionFlag = ActionFlag.STARTSHIFT;
                        swipeCount = 0;
                    } else {
                        actionFlag = ActionFlag.CHECKGAMEOVER;
                    }
                }
            }
        }

        /// <summary>
        /// With 7 per shift, a count of 3 gives 4 and a count of 0 gives 7.
        /// </summary>
        public int getSwipesUntilShift(){
            return swipesPerShift - (swipeCount  % swipesPerShift);
        }

        public int getSwipesPerShift(){
            return swipesPerShift;
        }

        /// <summary>
        /// reset restores the base value of 7.
        /// </summary>
        public void setSwipesPerShift(int s){
            swipesPerShift = s;
        }

        /// <summary>
        /// Unlike deleteHex, this also drops the tile from fallingHexes, but it never runs the
        /// settle check.
        /// </summary>
        public void remove(Hex h){
            bombs.Remove(h);
            deletingHexes.Remove(h);
            fallingHexes.Remove(h);
        }

        private void logGameState(){
        }

        public void printDebug(){
            Debug.Log("GAMESTATE: " + gameState + " deleting: " + deletingHexes.Count + " falling " + fallingHexes.Count + " bombs " + bombs.Count);
        }

    }

}
