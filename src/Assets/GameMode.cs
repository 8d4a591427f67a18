/*
 * Game modes, which UIManager uses for the deepest-dug statistics and the level-intro shift text.
 */
namespace Assets
{
	public enum GameMode
	{
		ZEN, TIMED, CAMPAIGN
	}
}
