/*
 * Adds up frame time and reports once it reaches deleteTime; it deletes nothing itself.
 */
using UnityEngine;

namespace Assets
{
	public class TimedDelete : MonoBehaviour
	{
		public float deleteTime;
		private float aliveTime;

		public void Update() {
			aliveTime += Time.deltaTime;
		}

		public bool timeToDelete() {
			return aliveTime >= deleteTime;
		}
	}

}
