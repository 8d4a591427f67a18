using System.Linq;
using Assets;
using UnityEngine;
using Xunit;

public class StartTests : GameTest {

	[Fact]
	public void aSwipedChainOfThreeIsDeletedAndTheColumnFallsIntoItsPlace () {
		startZen ();
		int x = Enumerable.Range (0, 10).First (c => Enumerable.Range (3, 4).All (y => hexAt (c, y).getSpriteType () == SpriteType.HEX));
		Hex[] chain = { hexAt (x, 3), hexAt (x, 4), hexAt (x, 5) };
		Hex above = hexAt (x, 6);
		foreach (Hex h in chain) {
			h.setHexType (HexType.RED);
		}
		swipe (chain);
		run ("wait 40");

		Assert.Same (above, hexAt (x, 3));
		Assert.Equal (140, Object.FindObjectsOfType<Hex> ().Length);
		Assert.DoesNotContain ('Y', Host.show ());
		Assert.Equal ("6", text ("ShiftsLeft"));
	}
}
