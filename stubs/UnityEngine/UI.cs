// Stand-in for the Unity engine's UI: buttons, toggles, texts, images and sliders, with no drawing.
// The empty namespaces below exist for the game's using lines.
using System;

namespace UnityEngine.UI {
	public class Button : Component {
		public event Action onClick;

		public void click () {
			onClick?.Invoke ();
		}
	}

	/// <summary>
	/// The value-changed event fires only when isOn really changes.
	/// </summary>
	public class Toggle : Component {
		bool on;
		public event Action<bool> onValueChanged;

		public bool isOn {
			get { return on; }
			set {
				if (on != value) {
					on = value;
					onValueChanged?.Invoke (value);
				}
			}
		}
	}

	public class Text : Component {
		public string text = "";
	}

	public class Image : Component {
		public Color color = new Color (1f, 1f, 1f, 1f);
	}

	public class Slider : Component {
		public float value;
	}
}

namespace UnityEngine.EventSystems {
}

namespace UnityEngine.Assertions {
}
