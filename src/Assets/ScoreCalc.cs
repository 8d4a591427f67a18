/*
 * Keeps one floor-depth counter that can be reset, set, increased and formatted as a label.
 */
namespace Assets
{
	public class ScoreCalc
	{
		private int depth;

		public ScoreCalc ()
		{
		}

		public void reset() {
			depth = 0;
		}

		public string getDepthString() {
			// Only exactly 1 takes the singular; 0 gives "0 floors".
			if(depth == 1) {
				return "1 floor";
			}
			else {
				return depth + " floors";
			}
		}
		
		public void setDepth(int depth) {
			this.depth = depth;
		}

		public void addDepth(int depth) {
			this.depth += depth;
		}
		
		public int getDepth() {
			return depth;
		}

		
	}
}
