using System;
using System.IO;
using Assets;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test is a fresh install's first launch of the host's scene: the engine's and the game's
/// static state start anew, as in a new process. No behaviour may throw.
/// </summary>
public abstract class GameTest : IDisposable {

	protected GameTest () {
		File.Delete (PlayerPrefs.path);
		relaunch ();
	}

	/// <summary>
	/// A new launch that keeps the stored PlayerPrefs, and runs its first frame as the host does.
	/// </summary>
	protected static void relaunch (bool autoTest = false) {
		reinitialise (true);
		Scene.build ();
		reinitialise (false);
		GameMaster.AUTO_TEST = autoTest;
		Player.frame ();
	}

	static void reinitialise (bool stubs) {
		foreach (Type t in typeof (GameMaster).Assembly.GetTypes ()) {
			bool stub = t.Namespace != null && (t.Namespace.StartsWith ("UnityEngine") || t.Namespace.StartsWith ("GoogleMobileAds"));
			if (stub == stubs && t.TypeInitializer != null && !t.ContainsGenericParameters) {
				t.TypeInitializer.Invoke (null, null);
			}
		}
	}

	protected static void run (params string[] commands) {
		foreach (string command in commands) {
			Host.run (command);
		}
	}

	protected static void startZen () {
		run ("click ZenModeButton", "click NextInstructionButton", "click NextInstructionButton", "click CloseInstructionsButton");
	}

	/// <summary>
	/// The hex at a cell of the board, found by the game's own hex centres.
	/// </summary>
	protected static Hex hexAt (int x, int y) {
		Vector2 centre = new HexBuilder (new HexGrid (10, 14), null, null, null).getHexCenter (x, y);
		foreach (Hex h in UnityEngine.Object.FindObjectsOfType<Hex> ()) {
			if (((Vector2)h.transform.position - centre).magnitude < 0.01f) {
				return h;
			}
		}
		return null;
	}

	/// <summary>
	/// Presses on the first hex, moves over the others and lets go, through the host's mouse input.
	/// </summary>
	protected static void swipe (params Hex[] chain) {
		for (int i = 0; i < chain.Length; i++) {
			(int c, int l) = Host.cellOf (chain [i].transform.position);
			run ((i == 0 ? "down " : "move ") + c + " " + l);
		}
		run ("up");
	}

	protected static string text (string name) {
		foreach (UnityEngine.UI.Text t in UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text> ()) {
			if (t.name == name) {
				return t.text;
			}
		}
		return null;
	}

	public void Dispose () {
		Assert.Empty (Player.errors);
	}
}
