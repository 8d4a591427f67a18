/*
 * Runs the hex board. It keeps an active grid of settled hexes and a falling grid of moving hexes,
 * turns pointer positions into swipes, and hands deletions and falls to a HexEventManager, whose
 * gameState and action flags drive processFlags each frame. A swipe goes through startSwipe,
 * updateSwipe and endSwipe. deleteHex removes a cleared hex, refills its column through dropColumn
 * and raises the recorded depth, and completeDrop moves a landed hex from the falling grid back
 * into the active one. shiftScreenUp moves every hex to the next row index and adds a new row at
 * index 0, on a timer in TIMED mode or when the event manager raises the flag. pause and resume
 * move startTime forward so that game time leaves out paused spans.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets {
    public class HexManager {
        /// <summary>
        /// Wall-clock milliseconds of the last timed shift. processFlags compares the time since
        /// then against msPerShift, and pushes this value forward by the frame time while a UI
        /// panel is open.
        /// </summary>
        long lastShift = System.DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
        /// <summary>
        /// Gap between timed shifts in milliseconds. It defaults to 10 seconds until
        /// setSecondsPerShift replaces it.
        /// </summary>
        int msPerShift = 10000;

        /// <summary>
        /// Incremented by checkBomb for each bomb that goes off. quit adds it to the persisted
        /// total and resets it to zero.
        /// </summary>
        int totalBombsExploded;

        /// <summary>
        /// Both prefabs are loaded once for the class through Resources.Load. The "as GameObject"
        /// cast gives null if the asset is missing or is not a GameObject.
        /// </summary>
        public static GameObject musicPrefab = Resources.Load("prefabs/Music") as GameObject;
        public static GameObject explodePS = Resources.Load("prefabs/ExplodePS") as GameObject;


        //the depth of the top of the screen in terms of score
        //starts negative and slowly rises to zero
        int effectiveDepth = -11;

        //used in score calc
        ScoreCalc scoreCalc;

        /// <summary>
        /// Reference point for getGameTime. initialize resets it, and resume adds the paused span
        /// to it.
        /// </summary>
        long startTime = System.DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;

        /// <summary>
        /// Null before the first swipe and an empty list after a finished one. isSwiping treats
        /// both cases as not swiping.
        /// </summary>
        List<Hex> swipe;

        /// <summary>
        /// Subtracted from the pointer position in getHexByPos only. getGridPosByWorldPos does not
        /// use it.
        /// </summary>
        public static Vector2 HEX_WORLD_OFFSET = new Vector2(0, 0);

        /// <summary>
        /// Settled hexes indexed by cell. A hex that starts moving is taken out of this grid and
        /// put into fallingGrid, and it comes back through completeDrop.
        /// </summary>
        private HexGrid activeGrid;
        /// <summary>
        /// Moving hexes, each indexed by the cell it is heading to. deleteHex logs an error if a
        /// hex it deletes is still listed here.
        /// </summary>
        private HexGrid fallingGrid;

        private HexBuilder hexBuilder;
        private HexEventManager eventManager;


        private PersistenceManager persistenceManager;

        private GameMode gameMode;

        /// <summary>
        /// UI stuff
        /// </summary>
        private UIManager uiManager;

        /// <summary>
        /// Pause/resume
        /// </summary>
        private bool paused;
        long pauseTime;
        private GameObject music;

        /// <summary>
        /// For each column, the most recent hex spawned above the grid that has not landed yet.
        /// dropColumn stacks the next spawn one row above it, and completeDrop clears the entry
        /// when that hex lands.
        /// </summary>
        Dictionary<int, Hex> highestOffscreenHex = new Dictionary<int, Hex>();

        /// <summary>
        /// Zero means the level has no goal row. Otherwise shiftScreenUp creates a row of goal
        /// hexes on the one shift where the height plus effectiveDepth equals goalDepth - 1.
        /// </summary>
        public int goalDepth;

        GameMaster gameMaster;

        public bool endingAnimation = false;
        public bool endingAnimationComplete = false;
        private float endingAnimationCurrentTime = 0f;
        /// <summary>
        /// Upper limit in seconds. If the clear-out has not passed every cell by then, processFlags
        /// starts the next level anyway.
        /// </summary>
        private float endingAnimationTotalTime = 5f;
        /// <summary>
        /// Row-major cell index for the ending clear-out: x is the index modulo the width and y is
        /// the index divided by the width.
        /// </summary>
        private int curHexToDelete = 0;

        /// <summary>
        /// The music object is always created, but it only plays when the music setting is on.
        /// initialize hands the gameMode field to the new HexEventManager while the field still has
        /// its default value, so callers set the real mode afterwards through setGameMode.
        /// </summary>
        public HexManager(GameMaster gameMaster, ScoreCalc scoreCalc, PersistenceManager persistenceManager, UIManager uiManager, int width, int height) {

            this.scoreCalc = scoreCalc;
            this.persistenceManager = persistenceManager;
            this.uiManager = uiManager;
            this.gameMaster = gameMaster;
            this.music = GameObject.Instantiate(musicPrefab);

            if (SettingsManager.music) {
                setMusicState(true);
            }

            initialize(width, height);
        }

        /// <summary>
        /// Pausing freezes game time and the music. The ending branch of processFlags does not
        /// check paused, so the clear-out still runs.
        /// </summary>
        public void startEndingAnimation() {
            endingAnimation = true;
            pause();
        }

        /// <summary>
        /// Does nothing when there is no music object.
        /// </summary>
        public void setMusicState(bool enabled) {
            if (music != null) {
                if (enabled) {
                    music.GetComponent<AudioSource>().Play();
                } else {
                    music.GetComponent<AudioSource>().Stop();
                }
            }
        }

        public void setGameMode(GameMode gm) {
            this.gameMode = gm;
            eventManager.setGameMode(gm);
        }

        public void setSwipesPerShift(int s) {
            eventManager.setSwipesPerShift(s);
        }

        public void setSecondsPerShift(int s) {
            // For example, 7 seconds becomes 7000 ms.
            msPerShift = s * 1000;
        }

        /// <summary>
        /// Whole seconds since startTime, truncated. While paused, the value stays frozen at
        /// pauseTime. For example, startTime 1000 and now 62500 give 61500 ms, which is 61 seconds.
        /// </summary>
        public int getGameTime() {
            if (paused) {
                return (int)((pauseTime - startTime) / 1000);
            }
            long now = GameMaster.getCurrentTimeMillis();
            long msDif = (now - startTime);
            return ((int)msDif) / 1000;
        }

        /// <summary>
        /// The order matters. Both grids and the event manager must exist before the HexBuilder
        /// that is given them, and initializeGrid needs that builder for createHex.
        /// </summary>
        private void initialize(int width, int height) {
            startTime = GameMaster.getCurrentTimeMillis();
            activeGrid = new HexGrid(width, height);
            fallingGrid = new HexGrid(width, height);
            eventManager = new HexEventManager(this.gameMode, this);

            hexBuilder = new HexBuilder(activeGrid, fallingGrid, eventManager, this);

            this.effectiveDepth = -11;
            this.initializeGrid();
        }

        /// <summary>
        /// Fills every cell. Rows 0 to 2 become rubble, row 3 is always a plain hex, and rows 4 and
        /// up turn into a bomb with chance 1 in initialBombOdds, because the integer Random.Range
        /// excludes its upper bound.
        /// </summary>
        public void initializeGrid() {
            for (int i = 0; i < this.activeGrid.getWidth(); i++) {
                for (int j = 0; j < this.activeGrid.getHeight(); j++) {
                    SpriteType newType = SpriteType.HEX;
                    if (j > 3)
                        if (UnityEngine.Random.Range(0, SettingsManager.initialBombOdds) == 0) {
                            newType = SpriteType.BOMB;
                        }
                    Hex newHex = hexBuilder.createHex(null, new GridPosition(i, j), newType);
                    if (j < 3) {
                        newHex.setToRubble();
                    }
                }
            }
        }

        public int getSwipesUntilShift() {
            return eventManager.getSwipesUntilShift();
        }

        /// <summary>
        /// A swipe can only start in the READY state, on a hex that is both ACTIVE and SELECTABLE.
        /// Any earlier swipe list is replaced, not merged.
        /// </summary>
        public void startSwipe(Vector2 position) {
            if (eventManager.gameState != GameState.READY)
                return;

            Hex newHex = getHexByPos(position);
            if (newHex == null)
                return;
            if (!newHex.getState(HexState.ACTIVE) ||
                !newHex.getState(HexState.SELECTABLE))
                return;
            newHex.select();
            List<Hex> newSwipe = new List<Hex>();
            newSwipe.Add(newHex);
            this.swipe = newSwipe;
            eventManager.startSwipe();
        }

        /// <summary>
        /// Also works when no swipe was ever started.
        /// </summary>
        public void cancelSwipe() {
            if (this.swipe != null) {
                foreach (Hex h in this.swipe) {
                    h.deselect();
                }
            }
            eventManager.cancelSwipe();
            this.swipe = null;
        }

        /// <summary>
        /// Ends a swipe if there is one. Checks if it actually lead to anything 
        /// </summary>
        public int endSwipe() {
            if (this.swipe == null) {
                return 0;
            }
            if (this.swipe.Count < 3) {
                foreach (Hex h in this.swipe) {
                    h.deselect();
                }
                eventManager.cancelSwipe();
                this.swipe = new List<Hex>();
            }

            if (eventManager.gameState != GameState.SWIPING) {
                foreach (Hex h in swipe) {
                    h.deselect();
                }
                eventManager.cancelSwipe();
                this.swipe = new List<Hex>();
            } else {
                // Each hex waits one frame more than the one before it, so a four-hex swipe gets
                // delays 0, 1, 2 and 3 and is cleared in the order it was drawn.
                int delayFrame = 0;
                foreach(Hex h in swipe) {
                    h.setState(HexState.DELETING, true);
                    h.delayFrames = delayFrame;
                    delayFrame++;
                }
                eventManager.endSwipe(swipe);
                // In ZEN mode, shifts are counted in swipes, so the counter text is refreshed
                // after each swipe that clears hexes.
                if (this.gameMode == GameMode.ZEN) {
                    uiManager.setScoreLeftText(getSwipesUntilShift() + "");
                }
                int toReturn = swipe.Count;
                this.swipe = new List<Hex>();
                return toReturn;
            }
            return 0;
        }


        /// <summary>
        /// h1 must be in the active grid, because its position is read from there without a null
        /// check.
        /// </summary>
        public bool areNeighbors(Hex h1, Hex h2) {
            GridPosition pos = activeGrid.getPosition(h1);
            return activeGrid.getNeighbors(pos.x, pos.y).Contains(h2);
        }

        /// <summary>
        /// Only hexes of the same type as the first one can join. A hex next to the tip that is not
        /// yet selected extends the swipe. Moving back onto an earlier hex cuts the swipe back to
        /// that hex. Any other matching hex reattaches to the latest swipe hex that touches it.
        /// </summary>
        public void updateSwipe(Vector2 position) {
            if (this.eventManager.gameState != GameState.SWIPING)
                return;
            Hex newHex = this.getHexByPos(position);
            if (newHex == null)
                return;

            if (newHex == this.swipe[this.swipe.Count - 1])
                return;
            if (newHex.getHexType() != this.swipe[0].getHexType())
                return;
            if (!newHex.getState(HexState.ACTIVE) ||
                !newHex.getState(HexState.SELECTABLE))
                return;
            Hex lastHex = this.swipe[this.swipe.Count - 1];

            //Neighbor to a new hex
            if (this.areNeighbors(lastHex, newHex) && !newHex.isSelected()) {
                this.swipe.Add(newHex);
                newHex.select();
                return;
            }

            //backtrack
            if (this.swipe.Contains(newHex)) {
                int backTo = this.swipe.IndexOf(newHex);
                this.deselectAfter(backTo);
                // For example, going back to index 1 keeps the first two hexes.
                this.swipe = this.swipe.GetRange(0, backTo + 1);
                return;
            }

            //new hex near old hex away from the tip.
            Hex neighborToReturnTo = null;
            // Starts below any real index, so the first neighbour found in the swipe always wins.
            int indexOfNeighbor = int.MinValue;
            // For example, with swipe A,B,C,D and a new hex E that touches B and C but not D, C
            // wins. The swipe becomes A,B,C,E and D is deselected.
            List<Hex> neighbors = this.activeGrid.getNeighbors(newHex);
            foreach (Hex h in neighbors) {
                if (this.swipe.Contains(h)) {
                    int ind = this.swipe.IndexOf(h);
                    if (ind > indexOfNeighbor) {
                        indexOfNeighbor = ind;
                        neighborToReturnTo = h;
                    }
                }
            }
            if (neighborToReturnTo != null) {
                this.deselectAfter(indexOfNeighbor);
                this.swipe = this.swipe.GetRange(0, indexOfNeighbor + 1);
                this.swipe.Add(newHex);
                newHex.select();
                return;
            }
            
        }

        /// <summary>
        /// Deselects only the entries after index p. Callers cut the list down with GetRange
        /// afterwards.
        /// </summary>
        private void deselectAfter(int p) {
            for (int i = p + 1; i < this.swipe.Count; i++) {
                this.swipe[i].deselect();
            }
        }

        public bool isSwiping() {
            return this.swipe != null && this.swipe.Count > 0;
        }

        /// <summary>
        /// Dividing by the hex spacing and adding the grid centre gives an estimated column and
        /// row. The estimate is moved back by one and widened to a 3×3 block, and the block cell
        /// whose centre is nearest wins. The result can lie outside the grid.
        /// </summary>
        public GridPosition getGridPosByWorldPos(Vector2 worldPos) {
            Vector2 gridCenter = this.activeGrid.getCenter();

            // For example, if the estimate is 4.7, the cast gives 4, so columns 3 to 5 are
            // checked.
            int minXGuess = (int)(worldPos.x / HexBuilder.HEX_OFFSET_DIAGONAL.x + gridCenter.x) - 1;
            int maxXGuess = minXGuess + 2;

            int minYGuess = (int)(worldPos.y / HexBuilder.HEX_OFFSET_VERTICAL.y + gridCenter.y) - 1;
            int maxYGuess = minYGuess + 2;

            float closestDist = float.MaxValue;
            GridPosition closestHex = null;

            for (int y = minYGuess; y <= maxYGuess; y++) {
                for (int x = minXGuess; x <= maxXGuess; x++) {
                    Vector2 currentCenter = this.hexBuilder.getHexCenter(x, y);
                    float dist = (worldPos - currentCenter).magnitude;
                    if (dist < closestDist) {
                        closestDist = dist;
                        closestHex = new GridPosition(x, y);
                    }
                }
            }
            return closestHex;
        }

        /// <summary>
        /// Uses the same 3×3 nearest-centre search as getGridPosByWorldPos, after subtracting
        /// HEX_WORLD_OFFSET. It returns whatever the active grid holds at the winning cell, and
        /// callers treat null as "no hex here".
        /// </summary>
        public Hex getHexByPos(Vector2 position) {
            Vector2 gridCenter = this.activeGrid.getCenter();

            int minXGuess = (int)((position.x - HEX_WORLD_OFFSET.x) / HexBuilder.HEX_OFFSET_DIAGONAL.x + gridCenter.x) - 1;
            int maxXGuess = minXGuess + 2;

            int minYGuess = (int)((position.y - HEX_WORLD_OFFSET.y) / HexBuilder.HEX_OFFSET_VERTICAL.y + gridCenter.y) - 1;
            int maxYGuess = minYGuess + 2;

            float closestDist = float.MaxValue;
            Hex closestHex = null;

            for (int y = minYGuess; y <= maxYGuess; y++) {
                for (int x = minXGuess; x <= maxXGuess; x++) {
                    Vector2 currentCenter = this.hexBuilder.getHexCenter(x, y);
                    float dist = (position - currentCenter).magnitude;
                    if (dist < closestDist) {
                        closestDist = dist;
                        closestHex = this.activeGrid.getHex(x, y);
                    }
                }
            }
            return closestHex;
        }

        /// <summary>
        /// Assumed to already have a hole in the deepest index
        /// go down the column until we find space.
        /// </summary>
        public void dropColumn(int x, int updatedY) {
            //Look for a hex to take its place
            for (int yPos = 0; yPos < this.activeGrid.getHeight(); yPos++) {
                // Scans the column from row 0 upward. A cell counts as empty only when neither
                // grid has a hex there, so a cell that a falling hex is heading to is left alone.
                GridPosition newPos = new GridPosition(x, yPos);


                Hex currentHexAtPos = this.activeGrid.getHex(x, yPos);
                if (currentHexAtPos == null) {
                    currentHexAtPos = this.fallingGrid.getHex(x, yPos);
                    if (currentHexAtPos == null) {
                        Hex hexToDrop = getNearestAbove(x, yPos);

                        Hex hexToDropActive = null;
                        Hex hexToDropFalling = null;
                        if (this.activeGrid.getPosition(hexToDrop) != null) {
                            hexToDropActive = hexToDrop;
                        }
                        if (this.fallingGrid.getPosition(hexToDrop) != null) {
                            hexToDropFalling = hexToDrop;
                        }

                        // Nothing is left above in the column, so a new hex is spawned past the
                        // last row and sent to this cell. With a height of 8 it starts at row 8.
                        // If an earlier spawn for this column is still falling at world row 8, the
                        // new one starts at row 9 instead.
                        if (hexToDropActive == null && hexToDropFalling == null) {
                            Hex oldHighest = highestOffscreenHex.ContainsKey(x) ? highestOffscreenHex[x] : null;

                            int nextYPos = activeGrid.getHeight();
                            if (oldHighest != null) {
                                nextYPos = this.getGridPosByWorldPos(oldHighest.getWorldPos()).y + 1;
                            }
                            SpriteType newType = SpriteType.HEX;
                            // Chance 1 in fallingBombOdds.
                            if (UnityEngine.Random.Range(0, SettingsManager.fallingBombOdds) == 0) {
                                newType = SpriteType.BOMB;
                            }
                            Hex newHex = hexBuilder.createHex(new GridPosition(x, nextYPos), newPos, newType);
                            highestOffscreenHex[x] = newHex;
                            eventManager.startFall(newHex);
                            //drop from offscreen;
                        } else if (hexToDropActive == null && hexToDropFalling != null) {
                            hexToDropFalling.drop(hexBuilder.getHexCenter(x, yPos));
                            fallingGrid.updateGrid(hexToDropFalling, newPos);
                        } else if (hexToDropActive != null && hexToDropFalling == null) {
                            // A selected or deleting hex must not be pulled out of its swipe or
                            // deletion, so the whole refill stops here.
                            if (hexToDropActive.isSelected() || hexToDropActive.isDeleting())
                                return;
                            hexToDropActive.drop(hexBuilder.getHexCenter(x, yPos));
                            this.activeGrid.removeHex(hexToDropActive);
                            fallingGrid.updateGrid(hexToDropActive, newPos);
                            eventManager.startFall(hexToDropActive);
                        } else if (hexToDropActive != null && hexToDropFalling != null) {
                            // getNearestAbove returns a single hex, so in this case both grids
                            // list the same hex. The grid that places it at the lower row decides
                            // how it is moved, and nothing happens when both rows are equal.
                            GridPosition activePos = activeGrid.getPosition(hexToDropActive);
                            GridPosition fallingPos = fallingGrid.getPosition(hexToDropFalling);
                            if (activePos.y < fallingPos.y) {
                                if (hexToDropActive.isSelected())
                                    return;
                                hexToDropActive.drop(hexBuilder.getHexCenter(x, yPos));
                                this.activeGrid.removeHex(hexToDropActive);
                                fallingGrid.updateGrid(hexToDropActive, newPos);
                                eventManager.startFall(hexToDropActive);
                            } else if (fallingPos.y < activePos.y) {
                                hexToDropFalling.drop(hexBuilder.getHexCenter(x, yPos));
                                fallingGrid.updateGrid(hexToDropFalling, newPos);
                            }
                        }
                    }
                } else {
                    // An occupied active cell at or past updatedY ends the refill. Occupied
                    // falling cells never end it.
                    if (yPos >= updatedY) {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first hex at a row index higher than y, checking the active grid before the
        /// falling grid at each row, or null if there is none below the height.
        /// </summary>
        public Hex getNearestAbove(int x, int y) {
            for (int i = y + 1; i < activeGrid.getHeight(); i++) {
                Hex search = activeGrid.getHex(x, i);
                if (search == null) {
                    search = fallingGrid.getHex(x, i);
                }
                if (search != null) {
                    return search;
                }
            }
            return null;
        }

        public void deselectHex(Hex h) {

        }

        public void deleteHex(Hex h) {
            // During the ending animation, only the game object is destroyed, and no grid or score
            // bookkeeping is done.
            if (endingAnimation) {
                GameObject.Destroy(h.gameObject);
                return;
            }
            if (this.fallingGrid.getPosition(h) != null) {
                Debug.LogError("WTF");
            }
            // The position is read before removal, because removing the hex loses it.
            GridPosition gridPos = this.activeGrid.getPosition(h);
            this.activeGrid.removeHex(h);


            // The game-object manager may keep the object for reuse. Only objects it does not keep
            // are destroyed here.
            bool retained = hexBuilder.hexGameObjectManager.retainHex(h);
            if (!retained) {
                GameObject.Destroy(h.gameObject);
            }

            if (eventManager.gameState == GameState.UNSTABLE) {
                if (gridPos == null) {
                    Debug.LogError("null active gridPos");
                    gridPos = fallingGrid.getPosition(h);
                    if (gridPos != null) {
                        Debug.LogError("Hex is in falling grid: " + h);
                    }
                }
                // shiftScreenUp sets ignoreDelete on the last row it clears, because the shift
                // itself replaces that row, so no column refill happens. The flag is reset so the
                // hex does not carry it afterwards.
                if (h.ignoreDelete) {
                    h.ignoreDelete = false;
                } else {
                    this.dropColumn(gridPos.x, gridPos.y);
                }
            }
            eventManager.deleteHex(h);

            // Depth counts from the bottom row upward, offset by effectiveDepth. With a height of
            // 10, y = 4 and effectiveDepth = -11, this gives -5. Only a new maximum is stored, and
            // the gain is added to the total dig distance.
            int scoreY = this.activeGrid.getHeight() - gridPos.y + effectiveDepth;
            int oldDepth = scoreCalc.getDepth();
            if (scoreY > oldDepth) {
                scoreCalc.setDepth(scoreY);
                persistenceManager.addToTotalDigDistance(scoreY - oldDepth);
            }
        }

        /// <summary>
        /// A bomb touching rubble clears itself and its neighbors.
        /// Uranium touching a plain hex clears everything within two steps.
        /// </summary>
        public bool checkBomb(Hex h) {
            if (h.getIsBomb()) {
                List<Hex> neighbors = this.activeGrid.getNeighbors(h);
                bool touchesRubble = false;
                foreach (Hex neighbor in neighbors) {
                    if (neighbor.isRubble()) {
                        touchesRubble = true;
                        break;
                    }
                }
                if (touchesRubble) {
                    // The bomb is added to its own neighbour list so that it is cleared along with
                    // the neighbours.
                    neighbors.Add(h);
                    foreach (Hex toDelete in neighbors) {
                        if (toDelete.getState(HexState.FALLING)) {
                            Debug.LogError("OH FUCK ME");
                        }
                        if (!toDelete.isDeleting()) {
                            toDelete.setState(HexState.DELETING, true);
                            eventManager.addDeletingHex(toDelete);
                        }
                    }
                    totalBombsExploded++;
                    return true;
                }
            } else if (h.getSpriteType() == SpriteType.URANIUM) {
                List<Hex> neighbors = this.activeGrid.getNeighbors(h);
                bool touchesHex = false;
                foreach (Hex neighbor in neighbors) {
                    // Uranium goes off only next to a hex that is neither rubble nor uranium.
                    if (!neighbor.isRubble() && neighbor.getSpriteType() != SpriteType.URANIUM) {
                        touchesHex = true;
                        break;
                    }
                }
                if (touchesHex) {
                    HashSet<Hex> area = new HashSet<Hex>();
                    area.Add(h);
                    // Each new ring goes into a separate set before it is merged, because changing
                    // a HashSet while enumerating it throws. After two merges, the area holds
                    // every hex within two steps of h, with no duplicates.
                    HashSet<Hex> ring = new HashSet<Hex>();
                    foreach (Hex inner in area) {
                        ring.UnionWith(this.activeGrid.getNeighbors(inner));
                    }
                    area.UnionWith(ring);
                    ring = new HashSet<Hex>();
                    foreach (Hex inner in area) {
                        ring.UnionWith(this.activeGrid.getNeighbors(inner));
                    }
                    area.UnionWith(ring);
                    foreach (Hex toDelete in area) {
                        if (!toDelete.isDeleting()) {
                            toDelete.setState(HexState.DELETING, true);
                            eventManager.addDeletingHex(toDelete);
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The falling position is read first, and the hex lands in the same cell of the active
        /// grid. If this was the pending spawn of its column, the record is cleared so the next
        /// spawn starts at the grid height again.
        /// </summary>
        public void completeDrop(Hex h) {
            GridPosition gridPos = this.fallingGrid.getPosition(h);
            this.activeGrid.updateGrid(h, gridPos);
            this.fallingGrid.removeHex(h);
            eventManager.endFall(h);
            if (highestOffscreenHex.ContainsKey(gridPos.x) && highestOffscreenHex[gridPos.x] == h) {
                highestOffscreenHex[gridPos.x] = null;
            }
        }

        /// <summary>
        /// Handles the flags raised by the event manager
        /// </summary>
        /// <param name="panelOpen">If a ui panel is open, skip checking for game over</param>
        public void processFlags(bool panelOpen) {
            // Shift and game-over requests from the event manager are carried out only while not
            // paused, with no panel open and the state READY.
            if (!this.paused && !panelOpen) {
                if (eventManager.gameState == GameState.READY) {
                    if (eventManager.getActionFlag() == ActionFlag.STARTSHIFT)
                        this.shiftScreenUp();
                    if (eventManager.getActionFlag() == ActionFlag.CHECKGAMEOVER)
                        eventManager.completeGameOverCheck(this.gameOver());
                }
            }

            if (!endingAnimation && gameMode == GameMode.TIMED) {
                GameState currentState = eventManager.gameState;
                long now = GameMaster.getCurrentTimeMillis();
                if (currentState == GameState.READY || currentState == GameState.SWIPING) {
                    if (now - this.lastShift > this.msPerShift) {
                        this.lastShift = now;
                        // A shift during a swipe cancels the swipe if it reaches the row the shift
                        // deletes.
                        if (currentState == GameState.SWIPING) {
                            adjustSwipeToShift();
                        }
                        this.shiftScreenUp();
                    }

                }
                // Shows the seconds left. For example, msPerShift 10000 and 3400 ms elapsed give
                // 6600 / 1000 = 6. Math.Abs turns overdue time into a positive number.
                uiManager.setScoreLeftText((Math.Max(Math.Abs(this.msPerShift - (now - this.lastShift)) / 1000, 0)) + "");
                if (uiManager.hasOpenPanel()) {
                    // While a panel is open, the last shift time moves forward by each frame's
                    // duration, so the countdown holds still.
                    this.lastShift += (long)(Time.deltaTime * 1000);
                }
            }
            if (endingAnimation && !endingAnimationComplete) {
                endingAnimationCurrentTime += Time.deltaTime;
                if (endingAnimationCurrentTime > endingAnimationTotalTime) {
                    endingAnimationComplete = true;
                    gameMaster.startNextLevel();
                    return;
                }
                // Clears up to three cells per frame in row-major order, exploding any bomb among
                // them. With a width of 8, index 10 is x = 2, y = 1. An 8×10 grid takes 27 frames
                // unless the 5-second limit ends it first.
                for (int i = 0; i < 3; i++) {
                    int x = curHexToDelete % activeGrid.getWidth();
                    int y = curHexToDelete / activeGrid.getWidth();
                    if (y >= activeGrid.getHeight()) {
                        gameMaster.startNextLevel();
                        return;
                    }
                    Hex delete = activeGrid.getHex(x, y);
                    if (delete==null) {
                        delete = fallingGrid.getHex(x, y);
                    }
                    if (delete != null) {
                        delete.setState(HexState.DELETING, true);
                        if (delete.getSpriteType() == SpriteType.BOMB) {
                            delete.explodeBomb();
                        }
                    }
                    
                    curHexToDelete++;
                }

            }
        }

        /// <summary>
        /// Whole seconds, truncated. For example, 7500 ms gives 7.
        /// </summary>
        public int getTimeBetweenShifts() {
            return msPerShift / 1000;
        }

        /// <summary>
        /// Every swipe hex must be in the active grid. If any of them sits on the last row, which
        /// the coming shift deletes, the whole swipe is cancelled.
        /// </summary>
        private void adjustSwipeToShift() {
            bool isOnBottomRow = false;
            foreach (Hex h in swipe) {
                if (activeGrid.getPosition(h).y == activeGrid.getHeight() - 1) {
                    isOnBottomRow = true;
                    break;
                }
            }
            if (isOnBottomRow) {
                cancelSwipe();
            }
        }

        /// <summary>
        /// Every cell of the active grid must hold a hex, because each getHex result here is used
        /// without a null check. The last row is marked for deletion with ignoreDelete, so
        /// deleteHex does not refill those columns. Every other hex moves to the falling grid one
        /// row further on, waiting one frame. A new row then falls into row 0 from row -1.
        /// </summary>
        public void shiftScreenUp() {

            for (int x = 0; x < this.activeGrid.getWidth(); x++) {
                Hex toDelete = this.activeGrid.getHex(x, this.activeGrid.getHeight() - 1);
                toDelete.ignoreDelete = true;
                toDelete.setState(HexState.DELETING, true);
                eventManager.addDeletingHex(toDelete);
            }
            for (int x = 0; x < this.activeGrid.getWidth(); x++) {
                for (int y = this.activeGrid.getHeight() - 2; y >= 0; y--) {
                    Hex h = this.activeGrid.getHex(x, y);
                    Vector2 newWorldPos = this.hexBuilder.getHexCenter(x, y + 1);
                    this.activeGrid.removeHex(h);
                    this.fallingGrid.updateGrid(h, new GridPosition(x, y + 1));
                    eventManager.startFall(h);
                    h.drop(newWorldPos);
                    h.delayFrames = 1;
                }
            }
            for (int i = 0; i < this.activeGrid.getWidth(); i++) {
                SpriteType newSpriteType = SpriteType.HEX;
                // Chance 1 in uraniumOdds. A row hex that does not become uranium is turned into
                // rubble.
                if (UnityEngine.Random.Range(0, SettingsManager.uraniumOdds) == 0) {
                    newSpriteType = SpriteType.URANIUM;
                }
                Hex newHex = null;
                // For example, with a height of 10 and goalDepth 5, the goal row appears when
                // effectiveDepth is -6. effectiveDepth is incremented below, so this matches on
                // only one shift.
                if (goalDepth != 0 && (this.activeGrid.getHeight() + effectiveDepth) == goalDepth -1 ) { //create goal hex
                    newHex = hexBuilder.createGoalHex(new GridPosition(i, -1), new GridPosition(i, 0));                    
                } else {
                    newHex = hexBuilder.createHex(new GridPosition(i, -1), new GridPosition(i, 0), newSpriteType);
                    if (newSpriteType == SpriteType.HEX) {
                        newHex.setToRubble();
                    }
                }
                eventManager.startFall(newHex);
            }
            effectiveDepth++;
            eventManager.completeStartShift();
            uiManager.setScoreLeftText(getSwipesUntilShift() + "");

        }

        /// <summary>
        /// Returns false as soon as it finds three selectable hexes of one type in a chain h, h2,
        /// h3, where h3 is a neighbour of h2 other than h. Otherwise it returns true. Every cell
        /// must hold a hex.
        /// </summary>
        public bool gameOver() {
            for (int x = 0; x < this.activeGrid.getWidth(); x++) {
                for (int y = 0; y < this.activeGrid.getHeight(); y++) {
                    Hex h = this.activeGrid.getHex(x, y);
                    if (h.getState(HexState.SELECTABLE)) {
                        List<Hex> neighbors = this.activeGrid.getNeighbors(h);
                        foreach (Hex h2 in neighbors) {
                            if (h2.getState(HexState.SELECTABLE) &&
                                h2.getHexType() == h.getHexType()) {
                                //check one more neighbor to prevent infinite loop
                                List<Hex> closeNeighbors = this.activeGrid.getNeighbors(h2);
                                // Taking h out of h2's neighbours stops the pair h–h2 from
                                // counting as three through h itself.
                                closeNeighbors.Remove(h);
                                foreach (Hex h3 in closeNeighbors) {
                                    if (h3.getState(HexState.SELECTABLE) &&
                                        h3.getHexType() == h.getHexType()) {
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Reports the event manager's state. It does not rerun the board check in gameOver.
        /// </summary>
        public bool isGameOver() {
            return eventManager.gameState == GameState.GAMEOVER;
        }



        /// <summary>
        /// Bombs are flushed to persistence before the counter is reset. Hexes still in either grid
        /// are destroyed here, and hexGameObjectManager.quit handles the objects it kept for reuse.
        /// </summary>
        public void quit() {
            persistenceManager.addToTotalbombsExploded(totalBombsExploded);
            totalBombsExploded = 0;
            if (music != null)
                GameObject.Destroy(music);
            for (int y = 0; y < activeGrid.getHeight(); y++) {
                for (int x = 0; x < activeGrid.getWidth(); x++) {
                    Hex h = activeGrid.getHex(x, y);
                    Hex h2 = fallingGrid.getHex(x, y);
                    if (h != null) {
                        GameObject.Destroy(h.gameObject);
                    }
                    if (h2 != null) {
                        GameObject.Destroy(h2.gameObject);
                    }
                }
            }
            hexBuilder.hexGameObjectManager.quit();
            this.eventManager.reset();
        }

        public void pause() {
            this.paused = true;
            // Calling pause a second time overwrites pauseTime, so resume then only subtracts the
            // time since the later call.
            pauseTime = GameMaster.getCurrentTimeMillis();
            if (music != null)
                music.GetComponent<AudioSource>().Pause();
        }

        /// <summary>
        /// Does nothing unless paused. For example, a 4000 ms pause adds 4000 to startTime, so
        /// getGameTime continues from the value it froze at. The music resumes only if the setting
        /// is on.
        /// </summary>
        public void resume() {
            if (!this.paused) {
                return;
            }
            this.paused = false;
            long pausedMS = (GameMaster.getCurrentTimeMillis() - pauseTime);
            this.startTime += pausedMS;
            if (music != null && SettingsManager.music)
                music.GetComponent<AudioSource>().UnPause();
        }

        public bool isPaused() {
            return paused;
        }

        public void printDebug() {
            this.eventManager.printDebug();
        }
    }



}
