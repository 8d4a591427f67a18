/*
 * Stores tiles in a fixed width×height array, with a reverse dictionary from each tile to its
 * cell, so that lookups work in both directions. Every write goes through updateGrid or removeHex,
 * which keep the two structures in step. Neighbors follow an offset-column hex layout in which the
 * row of the diagonal neighbors depends on the parity of the column.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace Assets{

    public class HexGrid{
        private int width;
        private int height;
        private Vector2 center;

        private Hex[,] hexGrid;
        private Dictionary<Hex, GridPosition> hexPosMap;

        public HexGrid(int width, int height) {
            this.width = width;
            this.height = height;
            this.hexGrid = new Hex[width, height];
            // This is the midpoint of the indices, not of the extent. For example, width 8 gives
            // 3.5.
            this.center = new Vector2((width - 1)/2.0f, (height - 1)/2.0f);
            this.hexPosMap = new Dictionary<Hex, GridPosition>();
        }

        public Vector2 getCenter(){
            return center;
        }

        public int getWidth(){
            return width;
        }

        public int getHeight(){
            return height;
        }

        public void removeHex(Hex h){
            if (hexPosMap.ContainsKey(h)){
                GridPosition pos = hexPosMap[h];
                hexGrid[pos.x, pos.y] = null;
                hexPosMap.Remove(h);
            }
        }

        public bool isValid(GridPosition gridPos){
            int x = gridPos.x;
            int y = gridPos.y;
            if (x < 0 || x >= width || y < 0 || y >= height){
                return false;
            }
            return true;
        }

        /// <summary>
        /// Out-of-range cells return false and change nothing. Clearing the tile's old cell first
        /// stops a move from leaving a stale reference behind.
        /// </summary>
        public bool updateGrid(Hex h, GridPosition gridPos){
            if (!isValid(gridPos)){
                return false;
            }
            removeHex(h);
            // A tile displaced from the cell loses its map entry too.
            if (hexGrid[gridPos.x, gridPos.y] != null){
                hexPosMap.Remove(hexGrid[gridPos.x, gridPos.y]);
            }
            hexPosMap[h] = gridPos;
            hexGrid[gridPos.x, gridPos.y] = h;
            return true;
        }

        /// <summary>
        /// Scans upward from y+1 and returns the first occupied cell. Returns null if none is found
        /// or if y is the top row. Each probed cell is logged.
        /// </summary>
        public Hex getClosestAbove(int x, int y){
            Hex current = null;
            for (int j = y + 1; j < getHeight(); j++){
                Debug.Log("Checking (" + x + "," + j + ")");
                current = getHex(x, j);
                if (current != null){
                    break;
                }
            }
            return current;
        }

        /// <summary>
        /// Returns null both for a null tile and for a tile that is not placed.
        /// </summary>
        public GridPosition getPosition(Hex h){
            if (h == null){
                return null;
            }
            if (!hexPosMap.ContainsKey(h)){
                return null;
            }
            return hexPosMap[h];
        }

        public List<Hex> getNeighbors(Hex h){
            return getNeighbors(getPosition(h));
        }

        public List<Hex> getNeighbors(int x, int y){
            return getNeighbors(new GridPosition(x, y));
        }

        /// <summary>
        /// A null position yields an empty list, so an unplaced tile has no neighbors. The order is
        /// up, down, left, right, then the two diagonals.
        /// </summary>
        public List<Hex> getNeighbors(GridPosition gridPos){
            if (gridPos == null){
                return new List<Hex>();
            }
            int x = gridPos.x;
            int y = gridPos.y;

            List<Hex> neighbors = new List<Hex>();

            Hex up = getHex(x, y + 1);
            Hex down = getHex(x, y - 1);
            Hex left = getHex(x - 1, y);
            Hex right = getHex(x + 1, y);

            // Even columns give -1 and odd columns give +1. Math.Abs covers negative x, where x %
            // 2 is -1. For example, at (3,2) the diagonals are (2,3) and (4,3), and at (2,2) they
            // are (1,1) and (3,1).
            int offset = (2 * (Math.Abs(x % 2)) - 1);
            Hex upDiag = getHex(x - 1, y + offset);
            Hex downDiag = getHex(x + 1, y + offset);

            if (up != null){
                neighbors.Add(up);
            }
            if (down != null){
                neighbors.Add(down);
            }
            if (left != null){
                neighbors.Add(left);                
            }
            if (right != null){
                neighbors.Add(right);
            }
            if (upDiag != null){
                neighbors.Add(upDiag);
            }
            if (downDiag != null){
                neighbors.Add(downDiag);
            }
            return neighbors;
        }

        /// <summary>
        /// Out-of-range coordinates return null instead of throwing, which lets getNeighbors probe
        /// past the edges.
        /// </summary>
        public Hex getHex(int x, int y){
            if (!isValid(new GridPosition(x, y))){
                return null;
            }
            return hexGrid[x, y];
        }
    }
}
