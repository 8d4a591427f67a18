/*
 * Lists the action flags STARTSHIFT and CHECKGAMEOVER, plus NONE for no flag.
 */
namespace Assets
{
	public enum ActionFlag
	{ 
		STARTSHIFT,
		CHECKGAMEOVER,
		NONE
	}
}
