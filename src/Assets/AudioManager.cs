/*
 * Plays one-shot sound effects through a pool of GameObjects, each carrying an AudioSource.
 * buildSound reuses a held object or creates a new one, plays the clip on it, and then moves every
 * finished source from the active list back to the held queue. Finished sources are returned to
 * the pool only on a later call. Nothing is built when sound effects are disabled in settings.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets {
	public class AudioManager {

		private static AudioClip explodeSound = Resources.Load ("sounds/bang_1") as AudioClip;
		private static AudioClip selectSound = Resources.Load ("sounds/pop") as AudioClip;

		private static List<GameObject> activeObjects = new List<GameObject> ();

		private static LinkedList<GameObject> heldObjects = new LinkedList<GameObject> ();

		/// <summary>
		/// Finished objects are collected here first because removing them from activeObjects
		/// inside its own foreach would break the enumeration.
		/// </summary>
		private static List<GameObject> toRemove = new List<GameObject> ();

		public AudioManager () {
		
		}

		public static GameObject buildSound(AudioClip sound) {

			if (!SettingsManager.soundEffects) {
				return null;
			}

			GameObject newObj;

			if (heldObjects.Count > 0) {
				newObj = heldObjects.First ();
				heldObjects.RemoveFirst ();
			} else {
				newObj = new GameObject ("SoundEffect");
				newObj.AddComponent<AudioSource> ();
			}

			AudioSource newAudio = newObj.GetComponent<AudioSource> ();

			newAudio.clip = sound;
			// Pitch is reset because a reused object may still carry the raised pitch set by
			// playSelectSound.
			newAudio.pitch = 1f;
			newAudio.Play ();

			activeObjects.Add (newObj);

			foreach (GameObject gameObject in activeObjects) {
				AudioSource gameObjectAudio = gameObject.GetComponent<AudioSource> ();
				if (!gameObjectAudio.isPlaying) {
					toRemove.Add (gameObject);
					heldObjects.AddLast (gameObject);
				} 
			}
			foreach (GameObject gameObject in toRemove) {
				activeObjects.Remove (gameObject);
			}
			toRemove.Clear ();

			return newObj;
		}

		public static void playSelectSound() {
			GameObject newObj = buildSound (selectSound);
			if (newObj != null) {
				// Pitch ends up between 2.5 and 3, a little different for each select sound.
				newObj.GetComponent<AudioSource> ().pitch = 2f + Random.Range (.5f, 1f);
			}
		}

		public static void playExplodeSound() {
			buildSound (explodeSound);
		}
	}
}
