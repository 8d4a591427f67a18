/*
 * Hex kinds: four colours RED, GREEN, BLUE and MAGENTA, plus RUBBLE and SELECTED.
 */
namespace Assets
{
	public enum HexType
	{
		RED, GREEN, BLUE, MAGENTA, RUBBLE, SELECTED
	}
}
