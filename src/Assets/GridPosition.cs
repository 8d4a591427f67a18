/*
 * Holds a mutable integer x, y grid coordinate; Equals matches only objects whose runtime type is
 * exactly GridPosition with equal x and y.
 */
using System;
namespace Assets
{
	public class GridPosition
	{
		public int x;
		public int y;
	
		public GridPosition(int x, int y) {
			this.x = x;
			this.y = y;
		}
	
		public override string ToString() {
			return "(" + x + ", " + y + ")";
		}
	
		public override bool Equals(System.Object obj) {
			//Check for null and compare run-time types.
			if (obj == null || !(obj.GetType() == typeof(GridPosition))) {
				return false;
			} else {
				GridPosition p = (GridPosition)obj;
				return (x == p.x) && (y == p.y);
			}
		}
				
	}
}
