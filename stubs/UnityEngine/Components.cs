// Stand-in for the Unity engine: camera, sound, sprites, particles and meshes. Nothing is drawn and
// no sound is heard: a played clip prints its name, and sprites only keep their texture.
using System;

namespace UnityEngine {
	public class Camera : Behaviour {
		public float orthographicSize = 5f;

		/// <summary>
		/// The first camera of the scene.
		/// </summary>
		public static Camera main {
			get {
				Camera[] cameras = FindObjectsOfType<Camera> ();
				return cameras.Length > 0 ? cameras [0] : null;
			}
		}

		public float aspect {
			get { return (float)Screen.width / Screen.height; }
		}

		/// <summary>
		/// Screen pixels, origin bottom left, to world units through the orthographic view.
		/// </summary>
		public Vector3 ScreenToWorldPoint (Vector3 screen) {
			float height = 2f * orthographicSize;
			Vector3 centre = transform.position;
			return new Vector3 (centre.x + (screen.x / Screen.width - 0.5f) * height * aspect,
				centre.y + (screen.y / Screen.height - 0.5f) * height, centre.z + screen.z);
		}
	}

	public class AudioClip : Object {
		public float length { get; }

		public AudioClip (string name, float length) {
			this.name = name;
			this.length = length;
		}
	}

	/// <summary>
	/// Plays for the clip's length in real time, longer by the time it spends paused.
	/// </summary>
	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float pitch = 1f;
		public float volume = 1f;
		public bool playOnAwake;
		bool playing;
		bool paused;
		double startTime;
		double pauseTime;

		public bool isPlaying {
			get { return playing && !paused && clip != null && Player.realTime - startTime < clip.length; }
		}

		/// <summary>
		/// Seconds of the clip played so far.
		/// </summary>
		public float time {
			get { return playing ? (float)((paused ? pauseTime : Player.realTime) - startTime) : 0f; }
		}

		public void Play () {
			if (!enabled) {
				return;
			}
			playing = true;
			paused = false;
			startTime = Player.realTime;
			Console.WriteLine ("(sound " + (clip == null ? "none" : clip.name) + ")");
		}

		public void Stop () {
			playing = false;
			paused = false;
		}

		public void Pause () {
			if (playing && !paused) {
				paused = true;
				pauseTime = Player.realTime;
			}
		}

		public void UnPause () {
			if (paused) {
				paused = false;
				startTime += Player.realTime - pauseTime;
			}
		}
	}

	public class Texture2D : Object {
		public int width { get; }
		public int height { get; }

		public Texture2D (int width, int height) {
			this.width = width;
			this.height = height;
		}
	}

	public class Sprite : Object {
		public Texture2D texture { get; private set; }

		public static Sprite Create (Texture2D texture, Rect rect, Vector2 pivot) {
			return new Sprite { texture = texture, name = texture.name };
		}
	}

	public class Material : Object {
	}

	public class SpriteRenderer : Component {
		public Sprite sprite;
		public Color color = new Color (1f, 1f, 1f, 1f);
	}

	public class MeshRenderer : Component {
	}

	public class ParticleSystem : Component {
		public bool isPlaying { get; private set; }

		public void Play () {
			isPlaying = true;
		}

		public void Stop () {
			isPlaying = false;
		}

		public void Clear () {
		}
	}
}
