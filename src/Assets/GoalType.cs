/*
 * Level goals, from which UIManager builds a depth, time or combined depth-and-time sentence.
 */
namespace Assets
{
	public enum GoalType
	{   DEPTH, TIME, TIMEDDEPTH  
	}  
}
