/*
 * Builds board pieces and places them at the world position of a grid cell. Plain hexes are reused
 * from hexGameObjectManager when one of the chosen color is available, otherwise instantiated;
 * bombs and uranium are always instantiated from their prefabs. The main createHex overload picks
 * the piece by sprite type. A piece with no start, or starting at its landing cell, goes straight
 * into activeGrid; any other piece is placed at its start cell, told to drop, and recorded in
 * fallingGrid. getHexCenter converts grid coordinates to world positions.
 */
using UnityEngine;
using System;
namespace Assets
{
    public class HexBuilder{

        private static GameObject hexPrefab = Resources.Load("prefabs/hexSprite") as GameObject;
        private static GameObject bombPrefab = Resources.Load("prefabs/tnt_barrel") as GameObject;
        private static GameObject uraniumPrefab = Resources.Load("prefabs/uraniumPrefab") as GameObject;

        public static Vector3 BASE_HEX_SCALE = new Vector3(1.25f, 1.25f, 1f);

        /// <summary>
        /// Spacing is scaled by BASE_HEX_SCALE: one row up is 9.1 * 1.25 = 11.375 units.
        /// </summary>
        public static Vector2 HEX_OFFSET_VERTICAL = new Vector2(0, 9.1f * BASE_HEX_SCALE.y);
        /// <summary>
        /// For 1.25 scale this gives 9.875 units per column and a 5.5625 upward shift for odd
        /// columns.
        /// </summary>
        public static Vector2 HEX_OFFSET_DIAGONAL = new Vector2(7.9f * BASE_HEX_SCALE.x , 4.45f * BASE_HEX_SCALE.y);

        private HexGrid activeGrid;
        private HexGrid fallingGrid;

        private HexEventManager eventManager;
        private HexManager hexManager;

        private Vector3 offScreenPos = new Vector3(0f, -500f, 0f);
        /// <summary>
        /// Pool that createHex draws plain hexes from by color.
        /// </summary>
        public HexGameObjectManager hexGameObjectManager = new HexGameObjectManager();

        public HexBuilder(HexGrid activeGrid, HexGrid fallingGrid, HexEventManager eventManager, HexManager hexManager)
        {
            this.activeGrid = activeGrid;
            this.fallingGrid = fallingGrid;
            this.eventManager = eventManager;
            this.hexManager = hexManager;
        }

        /// <summary>
        /// Fresh plain hex at the given position, scaled to BASE_HEX_SCALE and marked ACTIVE.
        /// </summary>
        public Hex createHex(Vector2 hexWorldPos)
        {
            GameObject newHex = GameObject.Instantiate(hexPrefab);
            newHex.transform.position = hexWorldPos;
            newHex.transform.localScale = BASE_HEX_SCALE;

            Hex hexComponent = newHex.GetComponent<Hex>();
            hexComponent.setState(HexState.ACTIVE, true);

            return hexComponent;
        }

        public Hex createBomb(Vector2 hexWorldPos)
        {
            GameObject newBomb = GameObject.Instantiate(bombPrefab);
            newBomb.transform.position = hexWorldPos;

            Hex hexComponent = newBomb.GetComponent<Hex>();
            // Bombs and uranium are active but cannot be selected, and keep their prefab's scale.
            hexComponent.setState(HexState.SELECTABLE, false);
            hexComponent.setState(HexState.ACTIVE, true);

            return hexComponent;
        }

        public Hex createUranium(Vector2 hexWorldPos)
        {
            GameObject newUranium = GameObject.Instantiate(uraniumPrefab);
            newUranium.transform.position = hexWorldPos;

            Hex hexComponent = newUranium.GetComponent<Hex>();
            hexComponent.setState(HexState.SELECTABLE, false);
            hexComponent.setState(HexState.ACTIVE, true);

            return hexComponent;
        }

        public Hex createHex(GridPosition startPos, GridPosition gridPos, SpriteType spriteType)
        {
            Hex hexComponent = null;

            Vector2 landWorldPos = getHexCenter(gridPos.x, gridPos.y);

            if (spriteType == SpriteType.HEX)
            {
                // The color is picked before asking the pool, so a reused hex and a new one both
                // get this color from initializeHex.
                HexType color = Hex.getRandomColor();
                // takeHex can return null, in which case each branch below instantiates a new hex
                // instead.
                hexComponent = hexGameObjectManager.takeHex(color);

                // A null start, or a start equal to the landing cell, means the piece appears in
                // place without falling.
                if (startPos == null || startPos == gridPos)
                {
                    if (hexComponent == null)
                    {
                        hexComponent = createHex(landWorldPos);
                    }
                    else
                    {
                        // A pooled hex has its position, scale and ACTIVE state reset before it is
                        // reinitialized.
                        hexComponent.transform.position = landWorldPos;
                        hexComponent.transform.localScale = BASE_HEX_SCALE;
                        hexComponent.setState(HexState.ACTIVE, true);
                    }

                    hexComponent.initializeHex(hexManager, eventManager, color);

                    // Only pieces that do not fall are entered in activeGrid here.
                    activeGrid.updateGrid(hexComponent, gridPos);
                }
                else
                {
                    Vector2 startWorldPos = getHexCenter(startPos.x, startPos.y);

                    if (hexComponent == null)
                    {
                        hexComponent = createHex(startWorldPos);
                    }
                    else
                    {
                        hexComponent.transform.position = new Vector3(startWorldPos.x, startWorldPos.y, 0);
                        hexComponent.transform.localScale = BASE_HEX_SCALE;
                        hexComponent.setState(HexState.ACTIVE, true);
                    }

                    hexComponent.initializeHex(hexManager, eventManager, color);

                    // The hex starts at its start cell and drops toward landWorldPos; it is
                    // tracked in fallingGrid under its landing cell, not its start cell.
                    hexComponent.drop(landWorldPos);

                    fallingGrid.updateGrid(hexComponent, gridPos);
                }
            }
            else if (spriteType == SpriteType.BOMB)
            {
                if (startPos == null || startPos == gridPos)
                {
                    hexComponent = createBomb(landWorldPos);
                    hexComponent.initializeBomb(hexManager, eventManager);

                    // Bombs are registered with the event manager as well as placed in the grid.
                    eventManager.addBomb(hexComponent);
                    activeGrid.updateGrid(hexComponent, gridPos);
                }
                else
                {
                    Vector2 startWorldPos = getHexCenter(startPos.x, startPos.y);
                    hexComponent = createBomb(startWorldPos);
                    hexComponent.initializeBomb(hexManager, eventManager);

                    hexComponent.drop(landWorldPos);

                    eventManager.addBomb(hexComponent);
                    fallingGrid.updateGrid(hexComponent, gridPos);
                }
            }
            else if (spriteType == SpriteType.URANIUM)
            {
                if (startPos == null || startPos == gridPos)
                {
                    hexComponent = createUranium(landWorldPos);
                    hexComponent.initializeUranium(hexManager, eventManager);

                    // Uranium is registered through the same addBomb call as bombs.
                    eventManager.addBomb(hexComponent);
                    activeGrid.updateGrid(hexComponent, gridPos);
                }
                else
                {
                    Vector2 startWorldPos = getHexCenter(startPos.x, startPos.y);
                    hexComponent = createUranium(startWorldPos);
                    hexComponent.initializeUranium(hexManager, eventManager);

                    hexComponent.drop(landWorldPos);

                    eventManager.addBomb(hexComponent);
                    fallingGrid.updateGrid(hexComponent, gridPos);
                }
            }
            else
            {
                // For an unknown type nothing is created and null is returned.
                Debug.LogError("UNKNOWN SPRITE TYPE: " + spriteType);
            }

            return hexComponent;
        }

        /// <summary>
        /// Positions are relative to the active grid's center. With center (2,3), cell (3,3) gives
        /// x = 1 * 9.875 and y = 0 + 1 * 5.5625, then HEX_WORLD_OFFSET is added.
        /// </summary>
        public Vector2 getHexCenter(int x, int y)
        {
            Vector2 startCenter = activeGrid.getCenter();
            float hexXPos = (x - startCenter.x) * HEX_OFFSET_DIAGONAL.x;
            // Math.Abs keeps the odd-column shift positive when x is negative, since -1 % 2 is -1
            // in C#.
            float hexYPos = (y - startCenter.y) * HEX_OFFSET_VERTICAL.y + (Math.Abs(x % 2)) * HEX_OFFSET_DIAGONAL.y;
            Vector2 localPos = new Vector2(hexXPos, hexYPos) + HexManager.HEX_WORLD_OFFSET;
            return localPos;
        }

        /// <summary>
        /// Goal hexes are always plain hexes. They may fall like any other plain hex and are
        /// switched to goal only after creation.
        /// </summary>
        public Hex createGoalHex(GridPosition start, GridPosition land)
        {
            Hex goalHex = createHex(start, land, SpriteType.HEX);
            goalHex.setToGoal();
            return goalHex;
        }
    }
}
