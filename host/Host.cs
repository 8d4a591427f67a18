// The start: builds the scene and plays it, one typed command a line, as a phone would play the
// Unity scene. "show" prints the screen as text.
using System;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using GoogleMobileAds.Api;
using Assets;
using Object = UnityEngine.Object;

public static class Host {

	/// <summary>
	/// The picture's blocks: 18 x 24 screen pixels a character, 30 columns and 40 lines.
	/// </summary>
	const int BLOCK_WIDTH = 18;
	const int BLOCK_HEIGHT = 24;

	/// <summary>
	/// A number given after the command seeds the random numbers, for a board that repeats.
	/// </summary>
	public static void Main (string[] args) {
		if (args.Length > 0) {
			UnityEngine.Random.InitState (int.Parse (args [0]));
		}
		Scene.build ();
		Player.frame ();
		play (Console.In);
	}

	/// <summary>
	/// Runs the commands until quit, the game's own quit or the end of input, then saves the
	/// PlayerPrefs as the app's quit does.
	/// </summary>
	public static void play (TextReader commands) {
		string line;
		while (!Player.quitRequested && (line = commands.ReadLine ()) != null) {
			run (line);
		}
		PlayerPrefs.Save ();
	}

	/// <summary>
	/// Runs one command; each runs one frame, or N for "wait N".
	/// </summary>
	public static void run (string line) {
		string[] words = line.Trim ().Split (' ', StringSplitOptions.RemoveEmptyEntries);
		string command = words.Length > 0 ? words [0] : "";
		int frames = 1;
		if (command == "show") {
			Console.Write (show ());
			return;
		} else if ((command == "down" || command == "move") && words.Length == 3) {
			int column = int.Parse (words [1]);
			int lineNumber = int.Parse (words [2]);
			Vector3 pixel = new Vector3 (column * BLOCK_WIDTH + BLOCK_WIDTH / 2, Screen.height - lineNumber * BLOCK_HEIGHT - BLOCK_HEIGHT / 2, 0f);
			Input.setMouse (pixel, command == "down", false);
		} else if (command == "up") {
			Input.setMouse (Input.mousePosition, false, true);
		} else if (command == "click" && words.Length == 2) {
			click (words [1]);
		} else if (command == "key" && words.Length == 2 && Enum.TryParse (words [1], out KeyCode key)) {
			Input.pressKey (key);
		} else if (command == "focus" && words.Length == 2) {
			Player.focus (words [1] == "on");
		} else if (command == "closead") {
			if (InterstitialAd.showing != null) {
				InterstitialAd.close ();
			} else {
				Console.WriteLine ("no ad on screen");
			}
		} else if (command == "wait" && words.Length == 2) {
			frames = int.Parse (words [1]);
		} else if (command == "quit") {
			Player.quitRequested = true;
			return;
		} else {
			Console.WriteLine ("commands: show, down C L, move C L, up, click NAME, key K, focus on|off, closead, wait N, quit");
			return;
		}
		for (int i = 0; i < frames && !Player.quitRequested; i++) {
			Player.frame ();
		}
	}

	/// <summary>
	/// Clicks the button, or flips the toggle, of that name on screen; the last one drawn is on top.
	/// </summary>
	static void click (string name) {
		Component found = null;
		foreach (Component c in Object.FindObjectsOfType<Component> ()) {
			if (c.name == name && (c is Button || c is Toggle)) {
				found = c;
			}
		}
		if (found is Button button) {
			button.click ();
		} else if (found is Toggle toggle) {
			toggle.isOn = !toggle.isOn;
		} else {
			Console.WriteLine ("no " + name + " on screen");
		}
	}

	/// <summary>
	/// The screen as text: the board, one character a block, then the active UI elements.
	/// </summary>
	public static string show () {
		StringBuilder screen = new StringBuilder ();
		SpriteRenderer[] pieces = Object.FindObjectsOfType<SpriteRenderer> ();
		if (pieces.Length > 0) {
			int columns = Screen.width / BLOCK_WIDTH;
			int lines = Screen.height / BLOCK_HEIGHT;
			char[,] picture = new char[columns, lines];
			void put (Vector3 position, char mark) {
				(int c, int l) = cellOf (position);
				if (c >= 0 && c < columns && l >= 0 && l < lines) {
					picture [c, l] = mark;
				}
			}
			foreach (SpriteRenderer piece in pieces) {
				if (piece.sprite != null) {
					put (piece.transform.position, letter (piece.sprite));
				}
			}
			foreach (ParticleSystemManager effect in Object.FindObjectsOfType<ParticleSystemManager> ()) {
				put (effect.transform.position, '*');
			}
			StringBuilder tens = new StringBuilder ("   ");
			StringBuilder units = new StringBuilder ("   ");
			for (int c = 0; c < columns; c++) {
				tens.Append (c / 10);
				units.Append (c % 10);
			}
			screen.AppendLine (tens.ToString ()).AppendLine (units.ToString ());
			for (int l = 0; l < lines; l++) {
				screen.Append (l.ToString ().PadLeft (2)).Append (' ');
				for (int c = 0; c < columns; c++) {
					screen.Append (picture [c, l] == '\0' ? ' ' : picture [c, l]);
				}
				screen.AppendLine ();
			}
		}
		GameObject canvas = Object.FindObjectsOfType<UIManager> () [0].gameObject;
		for (int i = 0; i < canvas.transform.childCount; i++) {
			describe (screen, canvas.transform.GetChild (i).gameObject, 0);
		}
		if (InterstitialAd.showing != null) {
			screen.AppendLine ("(ad showing)");
		}
		return screen.ToString ();
	}

	/// <summary>
	/// The column and line of the picture's block that holds a world point.
	/// </summary>
	public static (int, int) cellOf (Vector3 world) {
		Camera cam = Camera.main;
		float height = 2f * cam.orthographicSize;
		float x = (world.x - cam.transform.position.x) / (height * cam.aspect) + 0.5f;
		float y = 0.5f - (world.y - cam.transform.position.y) / height;
		return ((int)Math.Floor (x * Screen.width / BLOCK_WIDTH), (int)Math.Floor (y * Screen.height / BLOCK_HEIGHT));
	}

	static char letter (Sprite sprite) {
		switch (sprite.texture.name) {
		case "hex_red": return 'R';
		case "hex_green": return 'G';
		case "hex_blue": return 'B';
		case "hex_magenta": return 'M';
		case "hex_stone2": return '#';
		case "tnt_barrel": return 'T';
		case "uranium": return 'U';
		default: return 'Y';
		}
	}

	static void describe (StringBuilder screen, GameObject g, int depth) {
		if (!g.activeSelf) {
			return;
		}
		screen.Append (new string (' ', 2 * depth)).Append (g.name);
		Text text = g.GetComponent<Text> ();
		Toggle toggle = g.GetComponent<Toggle> ();
		if (text != null) {
			screen.Append (": ").Append (text.text.Replace ("\n", " / "));
		} else if (g.GetComponent<Button> () != null) {
			screen.Append (" [Button]");
		} else if (toggle != null) {
			screen.Append (" Toggle=").Append (toggle.isOn ? "on" : "off");
		}
		screen.AppendLine ();
		for (int i = 0; i < g.transform.childCount; i++) {
			describe (screen, g.transform.GetChild (i).gameObject, depth + 1);
		}
	}
}
