// Stand-in for the Unity engine: objects, game objects and their components. Nothing is drawn;
// positions are plain values with no parent transform applied.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Object {
		internal bool destroyed;
		string objectName;

		public virtual string name {
			get { return objectName; }
			set { objectName = value; }
		}

		/// <summary>
		/// Takes the object out of the scene at the end of the frame; a second call does nothing.
		/// </summary>
		public static void Destroy (Object obj) {
			Player.destroyLater (obj);
		}

		/// <summary>
		/// Copies the object with its children and components into the scene, and wakes the copy.
		/// </summary>
		public static GameObject Instantiate (GameObject original) {
			return Player.copy (original);
		}

		/// <summary>
		/// The first component of type T on each active object of the scene.
		/// </summary>
		public static T[] FindObjectsOfType<T> () where T : class {
			List<T> found = new List<T> ();
			foreach (GameObject g in Player.scene) {
				T c = g.GetComponent<T> ();
				if (c != null && g.activeInHierarchy) {
					found.Add (c);
				}
			}
			return found.ToArray ();
		}

		/// <summary>
		/// As in Unity, a destroyed object compares equal to null.
		/// </summary>
		public static bool operator == (Object a, Object b) {
			if ((object)a == null || (object)b == null) {
				return ((object)a == null || a.destroyed) && ((object)b == null || b.destroyed);
			}
			return ReferenceEquals (a, b);
		}

		public static bool operator != (Object a, Object b) {
			return !(a == b);
		}

		public override bool Equals (object other) {
			return base.Equals (other);
		}

		public override int GetHashCode () {
			return base.GetHashCode ();
		}
	}

	public sealed class GameObject : Object {
		public readonly Transform transform = new Transform ();
		internal readonly List<Component> components = new List<Component> ();
		bool active = true;

		public GameObject (string name) {
			this.name = name;
			transform.gameObject = this;
			Player.scene.Add (this);
		}

		public GameObject gameObject {
			get { return this; }
		}

		public bool activeSelf {
			get { return active; }
		}

		public bool activeInHierarchy {
			get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive (bool value) {
			active = value;
		}

		public T AddComponent<T> () where T : Component, new() {
			T component = new T ();
			component.gameObject = this;
			components.Add (component);
			return component;
		}

		public T GetComponent<T> () where T : class {
			foreach (Component c in components) {
				if (c is T found) {
					return found;
				}
			}
			return null;
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }

		public Transform transform {
			get { return gameObject.transform; }
		}

		public override string name {
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public T GetComponent<T> () where T : class {
			return gameObject.GetComponent<T> ();
		}

		/// <summary>
		/// A copy with every field value, private ones included, on another game object.
		/// </summary>
		internal virtual Component copyTo (GameObject owner) {
			Component copy = (Component)MemberwiseClone ();
			copy.gameObject = owner;
			return copy;
		}
	}

	public class Transform : Component {
		public Vector3 position;
		public Vector3 localScale = new Vector3 (1f, 1f, 1f);
		public Vector3 eulerAngles;
		Transform parentTransform;
		readonly List<Transform> children = new List<Transform> ();

		public Transform parent {
			get { return parentTransform; }
			set {
				if (parentTransform != null) {
					parentTransform.children.Remove (this);
				}
				parentTransform = value;
				if (value != null) {
					value.children.Add (this);
				}
			}
		}

		public int childCount {
			get { return children.Count; }
		}

		public Transform GetChild (int index) {
			return children [index];
		}

		/// <summary>
		/// Turns about a unit axis by angle degrees.
		/// </summary>
		public void Rotate (Vector3 axis, float angle) {
			eulerAngles += axis * angle;
		}
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken;
		internal bool started;
		internal List<IEnumerator> coroutines = new List<IEnumerator> ();

		/// <summary>
		/// Runs the routine to its first yield now; the player loop steps it after each Update.
		/// </summary>
		public void StartCoroutine (IEnumerator routine) {
			if (routine.MoveNext ()) {
				coroutines.Add (routine);
			}
		}

		public void StopAllCoroutines () {
			coroutines.Clear ();
		}

		internal override Component copyTo (GameObject owner) {
			MonoBehaviour copy = (MonoBehaviour)base.copyTo (owner);
			copy.awoken = false;
			copy.started = false;
			copy.coroutines = new List<IEnumerator> ();
			return copy;
		}
	}
}
