namespace Assets
{
	/// <summary>
	/// Removal paths: DELETING ends in DELETED, and EXPLODING ends in EXPLODED.
	/// </summary>
	public enum HexState
	{
		ACTIVE, //just an active hex
		SELECTED, // player is currently swiping this hex
		FALLING, //it has been swiped by the player and is only falling
		DELETING, //deleting with gravity - falling
		DELETED, // this hex can be removed from the list of hexes
		SELECTABLE,
		EXPLODING, //exploding and deleting 
		EXPLODED, //no longer exists on the game board
		BURNING  
	}
}
