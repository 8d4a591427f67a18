// Stand-in for the Unity engine: the application, screen, time, input, log, stored preferences and
// resources of a phone's player. The host sets the input; nothing is shown but text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine {
	public enum RuntimePlatform {
		OSXEditor, WindowsEditor, Android
	}

	public static class Application {
		public static int targetFrameRate = -1;

		/// <summary>
		/// The game's platform.
		/// </summary>
		public static RuntimePlatform platform {
			get { return RuntimePlatform.Android; }
		}

		public static void Quit () {
			Player.quitRequested = true;
		}

		public static void OpenURL (string url) {
			Console.WriteLine ("(open URL " + url + ")");
		}
	}

	public static class Screen {
		public static bool fullScreen = true;
		public static int width = 540;
		public static int height = 960;
	}

	public static class QualitySettings {
		public static int vSyncCount = 1;
	}

	public static class Time {
		/// <summary>
		/// Real seconds since the last frame.
		/// </summary>
		public static float deltaTime { get; internal set; }
	}

	public static class Debug {
		public static void Log (object message) {
			Console.WriteLine (message);
		}

		public static void LogError (object message) {
			Console.WriteLine (message);
		}
	}

	public enum KeyCode {
		E, O, P
	}

	public enum TouchPhase {
		Began
	}

	public struct Touch {
		public TouchPhase phase { get; }
		public Vector2 position { get; }
	}

	/// <summary>
	/// Mouse button 0 and keys as the host sets them, for one frame. A phone's touches are not
	/// played: the host plays them as the mouse.
	/// </summary>
	public static class Input {
		public static Vector3 mousePosition;
		static bool buttonDown = false;
		static bool buttonUp = false;
		static KeyCode? keyDown = null;

		public static int touchCount {
			get { return 0; }
		}

		public static Touch GetTouch (int index) {
			throw new ArgumentOutOfRangeException (nameof (index), "no touches");
		}

		public static bool GetMouseButtonDown (int button) {
			return button == 0 && buttonDown;
		}

		public static bool GetMouseButtonUp (int button) {
			return button == 0 && buttonUp;
		}

		public static bool GetKeyDown (KeyCode key) {
			return keyDown == key;
		}

		public static void setMouse (Vector3 position, bool down, bool up) {
			mousePosition = position;
			buttonDown = down;
			buttonUp = up;
		}

		public static void pressKey (KeyCode key) {
			keyDown = key;
		}

		internal static void clear () {
			buttonDown = false;
			buttonUp = false;
			keyDown = null;
		}
	}

	/// <summary>
	/// Values kept in a file of the working folder, read at first use and written by Save.
	/// </summary>
	public static class PlayerPrefs {
		public const string path = "PlayerPrefs.txt";
		static Dictionary<string, object> values = null;

		static Dictionary<string, object> stored {
			get {
				if (values == null) {
					values = new Dictionary<string, object> ();
					if (File.Exists (path)) {
						foreach (string line in File.ReadAllLines (path)) {
							string[] parts = line.Split ('\t');
							values [parts [1]] = parts [0] == "int" ? int.Parse (parts [2])
								: parts [0] == "float" ? float.Parse (parts [2], CultureInfo.InvariantCulture) : (object)parts [2];
						}
					}
				}
				return values;
			}
		}

		public static bool HasKey (string key) {
			return stored.ContainsKey (key);
		}

		public static int GetInt (string key) {
			return stored.TryGetValue (key, out object v) && v is int i ? i : 0;
		}

		public static float GetFloat (string key) {
			return stored.TryGetValue (key, out object v) && v is float f ? f : 0f;
		}

		public static string GetString (string key) {
			return stored.TryGetValue (key, out object v) && v is string s ? s : "";
		}

		public static void SetInt (string key, int value) {
			stored [key] = value;
		}

		public static void SetFloat (string key, float value) {
			stored [key] = value;
		}

		public static void SetString (string key, string value) {
			stored [key] = value;
		}

		public static void Save () {
			List<string> lines = new List<string> ();
			foreach (KeyValuePair<string, object> entry in stored) {
				string type = entry.Value is int ? "int" : entry.Value is float ? "float" : "string";
				lines.Add (type + "\t" + entry.Key + "\t" + Convert.ToString (entry.Value, CultureInfo.InvariantCulture));
			}
			File.WriteAllLines (path, lines);
		}
	}

	/// <summary>
	/// The assets the host hands over, by the paths the game loads.
	/// </summary>
	public static class Resources {
		static Dictionary<string, Object> assets = new Dictionary<string, Object> ();

		public static Object Load (string path) {
			return assets.TryGetValue (path, out Object asset) ? asset : null;
		}

		public static void add (string path, Object asset) {
			if (asset is GameObject g) {
				Player.toAsset (g);
			}
			assets [path] = asset;
		}
	}

	public class WaitForSecondsRealtime {
		internal double until;

		public WaitForSecondsRealtime (float time) {
			until = Player.realTime + time;
		}
	}
}
