/*
 * Four board states, declared in order: READY, SWIPING, UNSTABLE and GAMEOVER.
 */
namespace Assets
{
	public enum GameState
	{ 
		READY, SWIPING, UNSTABLE, GAMEOVER
	}
}
