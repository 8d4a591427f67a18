// Stand-in for the Unity engine's player loop: the scene's objects, one frame at a time, paced to
// Application.targetFrameRate. The host and the tests drive it; the game's code never calls it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine {
	public static class Player {
		/// <summary>
		/// Unity's Time.maximumDeltaTime: a frame after a long wait counts as a third of a second.
		/// </summary>
		const double MAXIMUM_DELTA_TIME = 1.0 / 3;

		internal static List<GameObject> scene = new List<GameObject> ();
		static List<Object> toDestroy = new List<Object> ();
		static List<Action> nextFrame = new List<Action> ();
		static Stopwatch clock = Stopwatch.StartNew ();
		static double lastFrame = -1;

		/// <summary>
		/// Exceptions thrown by behaviours. As in Unity they are logged and the frame goes on.
		/// </summary>
		public static List<Exception> errors = new List<Exception> ();

		/// <summary>
		/// Set by Application.Quit; the host ends the loop after the frame.
		/// </summary>
		public static bool quitRequested = false;

		internal static double realTime {
			get { return clock.Elapsed.TotalSeconds; }
		}

		/// <summary>
		/// Makes an object an asset, like a prefab: out of the scene, never updated.
		/// </summary>
		public static void toAsset (GameObject g) {
			scene.Remove (g);
			for (int i = 0; i < g.transform.childCount; i++) {
				toAsset (g.transform.GetChild (i).gameObject);
			}
		}

		/// <summary>
		/// Runs the action at the start of the next frame.
		/// </summary>
		internal static void later (Action action) {
			nextFrame.Add (action);
		}

		public static void frame () {
			// Android plays 30 frames a second while no rate is set; the first frame comes one frame
			// after the scene is loaded.
			double frameTime = 1.0 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30);
			double sleep = lastFrame < 0 ? frameTime : lastFrame + frameTime - realTime;
			if (sleep > 0) {
				Thread.Sleep (TimeSpan.FromSeconds (sleep));
			}
			double now = realTime;
			Time.deltaTime = (float)(lastFrame < 0 ? frameTime : Math.Min (now - lastFrame, MAXIMUM_DELTA_TIME));
			lastFrame = now;

			Action[] actions = nextFrame.ToArray ();
			nextFrame.Clear ();
			foreach (Action action in actions) {
				action ();
			}

			foreach (MonoBehaviour b in behaviours ()) {
				if (!b.awoken) {
					b.awoken = true;
					call (b, "Awake");
				}
			}
			foreach (MonoBehaviour b in behaviours ()) {
				if (b.awoken && !b.started && b.enabled) {
					b.started = true;
					call (b, "Start");
				}
			}
			foreach (MonoBehaviour b in behaviours ()) {
				if (b.started && b.enabled && b.gameObject.activeInHierarchy) {
					call (b, "Update");
				}
			}
			foreach (MonoBehaviour b in behaviours ()) {
				foreach (IEnumerator routine in b.coroutines.ToArray ()) {
					WaitForSecondsRealtime wait = routine.Current as WaitForSecondsRealtime;
					if ((wait == null || wait.until <= realTime) && !routine.MoveNext ()) {
						b.coroutines.Remove (routine);
					}
				}
			}

			foreach (Object o in toDestroy) {
				if (o is GameObject g) {
					destroyTree (g);
					g.transform.parent = null;
				} else {
					((Component)o).gameObject.components.Remove ((Component)o);
					o.destroyed = true;
				}
			}
			toDestroy.Clear ();
			Input.clear ();
		}

		/// <summary>
		/// Sends OnApplicationFocus to every behaviour of the scene.
		/// </summary>
		public static void focus (bool hasFocus) {
			foreach (MonoBehaviour b in behaviours ()) {
				call (b, "OnApplicationFocus", hasFocus);
			}
		}

		internal static void destroyLater (Object obj) {
			if (obj != null && !toDestroy.Contains (obj)) {
				toDestroy.Add (obj);
			}
		}

		internal static GameObject copy (GameObject original) {
			int first = scene.Count;
			GameObject g = copyTree (original, null);
			g.name = original.name + "(Clone)";
			List<GameObject> copies = scene.GetRange (first, scene.Count - first);
			foreach (MonoBehaviour b in components<MonoBehaviour> (copies)) {
				b.awoken = true;
				call (b, "Awake");
			}
			foreach (AudioSource source in components<AudioSource> (copies)) {
				if (source.playOnAwake) {
					source.Play ();
				}
			}
			return g;
		}

		static GameObject copyTree (GameObject original, Transform parent) {
			GameObject g = new GameObject (original.name);
			g.SetActive (original.activeSelf);
			g.transform.position = original.transform.position;
			g.transform.localScale = original.transform.localScale;
			g.transform.eulerAngles = original.transform.eulerAngles;
			g.transform.parent = parent;
			foreach (Component c in original.components) {
				g.components.Add (c.copyTo (g));
			}
			for (int i = 0; i < original.transform.childCount; i++) {
				copyTree (original.transform.GetChild (i).gameObject, g.transform);
			}
			return g;
		}

		static void destroyTree (GameObject g) {
			g.destroyed = true;
			g.transform.destroyed = true;
			scene.Remove (g);
			foreach (Component c in g.components) {
				c.destroyed = true;
			}
			for (int i = 0; i < g.transform.childCount; i++) {
				destroyTree (g.transform.GetChild (i).gameObject);
			}
		}

		static List<MonoBehaviour> behaviours () {
			return components<MonoBehaviour> (scene);
		}

		/// <summary>
		/// The components of type T on the active ones of the objects, in creation order.
		/// </summary>
		static List<T> components<T> (List<GameObject> objects) where T : Component {
			List<T> found = new List<T> ();
			foreach (GameObject g in objects.ToArray ()) {
				if (g.activeInHierarchy) {
					foreach (Component c in g.components) {
						if (c is T t) {
							found.Add (t);
						}
					}
				}
			}
			return found;
		}

		static void call (MonoBehaviour b, string method, params object[] args) {
			MethodInfo m = b.GetType ().GetMethod (method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m == null || b.destroyed) {
				return;
			}
			try {
				m.Invoke (b, args);
			} catch (TargetInvocationException e) {
				errors.Add (e.InnerException);
				Console.Error.WriteLine (e.InnerException);
			}
		}
	}
}
