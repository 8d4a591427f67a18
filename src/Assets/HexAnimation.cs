/*
 * Spins its object 0.3 degrees about the z axis each frame while switched on.
 */
using UnityEngine;

namespace Assets
{
	public class HexAnimation:MonoBehaviour
	{
		private bool on = false;
		
		public HexAnimation ()
		{
		}
		
		public void setState(bool state) {
			on = state;
		
		}
		
		public void Update() {
			if (on) {
				transform.Rotate (new Vector3(0, 0, 1), 0.3f);
			}
		}
	}
}
