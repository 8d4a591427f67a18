/*
 * Command kinds carried by UICommand; UIManager queues RESTART, NEWGAME, QUIT and NEXTLEVEL.
 */
namespace Assets
{
	public enum UICommandType
	{ 
		RESTART, PAUSE, QUIT, NEWGAME, NEXTLEVEL
	}
}
