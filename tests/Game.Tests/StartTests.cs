/*
 * Starts a zen game, swipes a three-hex red chain in one column and waits for it to settle, then
 * checks that the hex above fell into its place, that 140 hexes remain and that 6 shifts are left.
 */
using Assets;
using UnityEngine;
using Xunit;

public class StartTests : GameTest {

	[Fact]
	public void aSwipedChainOfThreeIsDeletedAndTheColumnFallsIntoItsPlace () {
		startZen ();
		int x = plainColumn (3);
		Hex above = hexAt (x, 6);
		swipe (redThree (x, 3));
		settle ();

		Assert.Same (above, hexAt (x, 3));
		Assert.Equal (140, Object.FindObjectsOfType<Hex> ().Length);
		Assert.DoesNotContain ('Y', Host.show ());
		Assert.Equal ("6", text ("ShiftsLeft"));
	}
}
