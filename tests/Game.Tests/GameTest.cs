using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test is a fresh install's first launch of the host's scene: the engine's and the game's
/// static state start anew, as in a new process. No behaviour may throw.
/// </summary>
public abstract class GameTest : IDisposable {

	/// <summary>
	/// The static fields of the game, the stand-ins and the host as a new process has them.
	/// </summary>
	static List<(FieldInfo, object)> initial;

	protected GameTest () {
		File.Delete (PlayerPrefs.path);
		relaunch ();
	}

	/// <summary>
	/// A new launch that keeps the stored PlayerPrefs, and runs its first frame as the host does.
	/// </summary>
	protected static void relaunch (bool autoTest = false) {
		if (initial == null) {
			// The resources come first: the game's classes load them as their statics start.
			Scene.build ();
			initial = new[] { typeof (GameMaster).Assembly, typeof (Host).Assembly }.SelectMany (a => a.GetTypes ())
				.Where (t => !t.ContainsGenericParameters)
				.SelectMany (t => t.GetFields (BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				.Where (f => !f.IsLiteral && !f.IsInitOnly).Select (f => (f, f.GetValue (null))).ToList ();
		}
		foreach ((FieldInfo f, object value) in initial) {
			f.SetValue (null, value);
			if (value is ICollection && !(value is Array)) {
				value.GetType ().GetMethod ("Clear").Invoke (value, null);
			}
		}
		Scene.build ();
		GameMaster.AUTO_TEST = autoTest;
		Player.frame ();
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
	/// Runs frames until the board is still: the game drops to 15 frames a second once it is READY.
	/// </summary>
	protected static void settle () {
		run ("wait 1");
		for (int i = 0; i < 300 && Application.targetFrameRate != 15; i++) {
			run ("wait 1");
		}
	}

	/// <summary>
	/// A column whose hexes from row y up are plain and selectable, as many as asked: by default
	/// three to swipe and the one above, so that no barrel falls onto the rubble.
	/// </summary>
	protected static int plainColumn (int y, int count = 4) {
		return Enumerable.Range (0, 10).First (x => Enumerable.Range (y, count).All (r => plain (hexAt (x, r))));
	}

	/// <summary>
	/// Three hexes of a column from row y up, made red.
	/// </summary>
	protected static Hex[] redThree (int x, int y) {
		Hex[] chain = { hexAt (x, y), hexAt (x, y + 1), hexAt (x, y + 2) };
		foreach (Hex h in chain) {
			h.setHexType (HexType.RED);
		}
		return chain;
	}

	/// <summary>
	/// Three neighbours along row y from column x, made red and selectable, even rubble.
	/// </summary>
	protected static Hex[] redRow (int x, int y) {
		Hex[] row = Enumerable.Range (x, 3).Select (c => hexAt (c, y)).ToArray ();
		foreach (Hex h in row) {
			h.setHexType (HexType.RED);
			h.setState (HexState.SELECTABLE, true);
		}
		return row;
	}

	protected static bool plain (Hex h) {
		return h != null && h.getSpriteType () == SpriteType.HEX && h.getState (HexState.SELECTABLE);
	}

	/// <summary>
	/// Colours the plain hexes so that no two neighbours match: no chain of three is left.
	/// </summary>
	protected static void colourWithoutChains () {
		for (int x = 0; x < 10; x++) {
			for (int y = 0; y < 14; y++) {
				if (plain (hexAt (x, y))) {
					hexAt (x, y).setHexType ((HexType)((y + 2 * (x % 2)) % 3));
				}
			}
		}
	}

	protected static GameMaster gameMaster () {
		return UnityEngine.Object.FindObjectsOfType<GameMaster> () [0];
	}

	protected static HexManager board () {
		return (HexManager)field (gameMaster (), "hexManager");
	}

	protected static object field (object owner, string name) {
		return owner.GetType ().GetField (name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue (owner);
	}

	protected static void setField (object owner, string name, object value) {
		owner.GetType ().GetField (name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue (owner, value);
	}

	/// <summary>
	/// The active UI lines that show prints, trimmed.
	/// </summary>
	protected static string[] screen () {
		return Host.show ().Split ('\n').Select (line => line.Trim ()).ToArray ();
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
	/// A mouse command of the host at the hex's place in the picture.
	/// </summary>
	protected static void touch (string verb, Hex h) {
		(int c, int l) = Host.cellOf (h.transform.position);
		run (verb + " " + c + " " + l);
	}

	/// <summary>
	/// Presses on the first hex, moves over the others and lets go.
	/// </summary>
	protected static void swipe (params Hex[] chain) {
		touch ("down", chain [0]);
		foreach (Hex h in chain.Skip (1)) {
			touch ("move", h);
		}
		run ("up");
	}

	/// <summary>
	/// What a command printed.
	/// </summary>
	protected static string printed (string command) {
		StringWriter output = new StringWriter ();
		TextWriter console = Console.Out;
		Console.SetOut (output);
		run (command);
		Console.SetOut (console);
		return output.ToString ();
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
		Assert.True (Player.errors.Count == 0, string.Join ("\n", Player.errors));
	}
}
