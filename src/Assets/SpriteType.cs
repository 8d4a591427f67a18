/*
 * Three sprite kinds are declared: a plain hex, a bomb and uranium.
 */
namespace Assets
{
	public enum SpriteType
	{ 
		HEX, BOMB, URANIUM
	}
}
