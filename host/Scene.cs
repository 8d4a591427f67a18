// The start's scene: the placeholder resources and the scene objects that the game's Unity scene
// held, with the names, child order and fields that the game's code looks up. Art, labels and
// texts that no code writes are left out.
using UnityEngine;
using UnityEngine.UI;
using Assets;

/// <summary>
/// The scene's prefabs go into Resources first, and then the live objects are built. Nothing here
/// runs a behaviour: Awake and Start wait for the first Player.frame, so every field set below is
/// in place before any game code reads it.
/// </summary>
public static class Scene {

	/// <summary>
	/// This field is set in build before any button or toggle is made. Their handlers read it when
	/// they fire, not when they are made.
	/// </summary>
	static UIManager uiManager;

	/// <summary>
	/// Hands the resources over before any game class loads them, then builds the scene. The
	/// player loop wakes and starts it on its first frame.
	/// </summary>
	public static void build () {
		// Each texture is named after its image because Host.letter chooses a piece's mark by
		// texture name. "hex_yellow" has no case there, so it falls to the default 'Y'.
		foreach (string image in new[] { "hex_blue", "hex_red", "hex_green", "hex_magenta", "hex_stone2", "hex_yellow" }) {
			Resources.add ("images/" + image, new Texture2D (64, 64) { name = image });
		}
		// The second argument is the clip's length in seconds. AudioSource.isPlaying compares it
		// with real time, so this sound counts as playing for 0.8 seconds.
		AudioClip bang = new AudioClip ("bang_1", 0.8f);
		Resources.add ("sounds/bang_1", bang);
		Resources.add ("sounds/pop", new AudioClip ("pop", 0.2f));

		// The explosion is made first because piece wires it into the barrel and uranium prefabs.
		// Resources.add takes a GameObject out of the scene, so prefabs are never updated or
		// found. Only their Instantiate copies are.
		GameObject explode = effect ("ExplodePS", bang);
		Resources.add ("prefabs/ExplodePS", explode);
		// Its SpriteRenderer starts with no sprite, and Host.show skips a renderer without one.
		GameObject hex = new GameObject ("hexSprite");
		hex.AddComponent<SpriteRenderer> ();
		hex.AddComponent<ParticleSystem> ();
		hex.AddComponent<Hex> ();
		Resources.add ("prefabs/hexSprite", hex);
		Resources.add ("prefabs/tnt_barrel", piece ("tnt_barrel", explode));
		Resources.add ("prefabs/uraniumPrefab", piece ("uranium", explode));
		GameObject music = new GameObject ("Music");
		music.AddComponent<AudioSource> ().clip = new AudioClip ("music", 120f);
		Resources.add ("prefabs/Music", music);
		GameObject success = effect ("Success", new AudioClip ("success", 1f));
		Player.toAsset (success);

		// On the 540 x 960 screen, size 50 gives a view 100 units high and 56.25 wide. Host.cellOf
		// puts world (0, 0) at column floor(0.5 * 540 / 18) = 15 and line floor(0.5 * 960 / 24) =
		// 20.
		GameObject camera = new GameObject ("Main Camera");
		camera.transform.position = new Vector3 (0f, 0f, -10f);
		Camera cam = camera.AddComponent<Camera> ();
		cam.orthographicSize = 50f;
		GameObject background = new GameObject ("Background");
		background.AddComponent<MeshRenderer> ();
		background.AddComponent<FullScreenImage> ();
		GameObject menuMusic = new GameObject ("MenuMusic");
		menuMusic.AddComponent<AudioSource> ().clip = new AudioClip ("menu music", 120f);

		GameObject canvas = new GameObject ("Canvas");
		UIManager ui = uiManager = canvas.AddComponent<UIManager> ();
		// Only the start screen, top panel and score panel start active. Children of an inactive
		// panel fail activeInHierarchy, so Host.click and Host.describe cannot see them until the
		// panel is shown.
		ui.startScreen = panel (canvas, "StartScreen", true);
		foreach (string name in new[] { "ZenModeButton", "TimeTrialModeButton", "CampaignButton", "StatisticsButton",
			"SettingsButton", "InstructionsButton", "CreditsButton", "QuitButton" }) {
			button (ui.startScreen, name);
		}
		GameObject rateMeButton = button (ui.startScreen, "RateMeButton");
		rateMeButton.SetActive (false);

		ui.topPanel = panel (canvas, "TopPanel", true);
		text (ui.topPanel, "ShiftsLeft");
		button (ui.topPanel, "MenuButton");
		child (ui.topPanel, "DepthIcon");
		child (ui.topPanel, "ShiftIcon");
		GameObject timer = child (ui.topPanel, "Timer");
		child (timer, "TimerIcon");
		text (timer, "TimerText");
		text (child (ui.topPanel, "Level"), "LevelText");
		ui.scorePanel = panel (canvas, "ScorePanel", true);
		text (ui.scorePanel, "Score");
		ui.frameRate = text (canvas, "FrameRate");
		ui.frameRate.SetActive (false);

		// MenuPanel and GameOverPanel both hold buttons named RestartButton and MainMenuButton.
		// Host.click keeps the last active match in creation order, so when both panels are
		// active, GameOverPanel's button wins.
		ui.menuPanel = panel (canvas, "MenuPanel", false);
		foreach (string name in new[] { "ResumeButton", "RestartButton", "SettingsButton", "MainMenuButton" }) {
			button (ui.menuPanel, name);
		}
		ui.gameOverPanel = panel (canvas, "GameOverPanel", false);
		child (ui.gameOverPanel, "GameOverTitle");
		text (ui.gameOverPanel, "GameOverScore");
		button (ui.gameOverPanel, "RestartButton");
		button (ui.gameOverPanel, "MainMenuButton");

		ui.statisticsPanel = panel (canvas, "StatisticsPanel", false);
		child (ui.statisticsPanel, "StatisticsTitle");
		foreach (string name in new[] { "Zen", "Timed", "Campaign", "Totals" }) {
			// Each group holds a Labels object with no Text and a Values object with a Text.
			GameObject group = child (ui.statisticsPanel, name);
			child (group, name + "Labels");
			text (group, name + "Values");
		}
		button (ui.statisticsPanel, "StatisticsCloseButton");

		ui.settingsPanel = panel (canvas, "SettingsPanel", false);
		ui.fullScreenToggle = toggle (ui.settingsPanel, "FullscreenToggle");
		ui.colorblindToggle = toggle (ui.settingsPanel, "ColorblindModeToggle");
		ui.interpolateMouseToggle = toggle (ui.settingsPanel, "InterpolateMouseToggle");
		ui.audioToggle = toggle (ui.settingsPanel, "AudioToggle");
		ui.musicToggle = toggle (ui.settingsPanel, "MusicToggle");
		ui.soundEffectsToggle = toggle (ui.settingsPanel, "SoundEffectsToggle");
		ui.showFPSToggle = toggle (ui.settingsPanel, "ShowFPSToggle");
		button (ui.settingsPanel, "SettingsCloseButton");

		ui.levelIntroPanel = panel (canvas, "LevelIntroPanel", false);
		text (ui.levelIntroPanel, "LevelTitle");
		text (child (ui.levelIntroPanel, "LevelGoal"), "LevelDescription");
		button (ui.levelIntroPanel, "StartLevelButton");
		ui.levelCompletePanel = panel (canvas, "LevelCompletePanel", false);
		button (ui.levelCompletePanel, "CompleteLevelButton");

		ui.instructionsPanel = panel (canvas, "InstructionsPanel", false);
		ui.instruction1 = child (ui.instructionsPanel, "Instruction1");
		ui.instruction2 = child (ui.instructionsPanel, "Instruction2");
		ui.instruction3 = child (ui.instructionsPanel, "Instruction3");
		ui.nextInstructionButton = button (ui.instructionsPanel, "NextInstructionButton");
		ui.closeInstructionsButton = button (ui.instructionsPanel, "CloseInstructionsButton");
		ui.creditsPanel = panel (canvas, "CreditsPanel", false);
		button (ui.creditsPanel, "CloseCreditsButton");
		ui.blockerPanel = panel (canvas, "BlockerPanel", false);

		// GameMaster is made last, once every panel and field it is handed exists.
		GameMaster gameMaster = new GameObject ("GameMaster").AddComponent<GameMaster> ();
		gameMaster.cam = cam;
		gameMaster.canvas = canvas;
		gameMaster.menuMusic = menuMusic;
		gameMaster.successPrefab = success;
		gameMaster.rateMeButton = rateMeButton.GetComponent<Button> ();
		gameMaster.ZEN_BUTTON = ui.startScreen.transform.GetChild (0).gameObject;
	}

	/// <summary>
	/// A barrel or uranium prefab: its own placeholder sprite, and the explosion it leaves.
	/// </summary>
	static GameObject piece (string name, GameObject explode) {
		GameObject g = new GameObject (name);
		// The texture takes the prefab's name, so Host.letter shows 'T' for a barrel and 'U' for
		// uranium.
		g.AddComponent<SpriteRenderer> ().sprite = Sprite.Create (new Texture2D (64, 64) { name = name }, new Rect (0f, 0f, 64f, 64f), new Vector2 (0.5f, 0.5f));
		g.AddComponent<ParticleSystem> ();
		g.AddComponent<Hex> ().explodePrefab = explode;
		return g;
	}

	/// <summary>
	/// An effect prefab: particles, and a sound that plays as it appears.
	/// </summary>
	static GameObject effect (string name, AudioClip clip) {
		GameObject g = new GameObject (name);
		g.AddComponent<ParticleSystem> ();
		AudioSource sound = g.AddComponent<AudioSource> ();
		sound.clip = clip;
		// Player.copy plays the clip when the effect is instantiated. The asset itself is out of
		// the scene and never plays.
		sound.playOnAwake = true;
		g.AddComponent<ParticleSystemManager> ();
		return g;
	}

	static GameObject child (GameObject parent, string name) {
		GameObject g = new GameObject (name);
		// Children are indexed in the order they are attached, and GetChild and Host.describe
		// follow that order.
		g.transform.parent = parent.transform;
		return g;
	}

	static GameObject panel (GameObject canvas, string name, bool active) {
		GameObject g = child (canvas, name);
		// This sets only the panel's own flag. Its children are hidden through activeInHierarchy.
		g.SetActive (active);
		return g;
	}

	static GameObject text (GameObject parent, string name) {
		GameObject g = child (parent, name);
		g.AddComponent<Text> ();
		return g;
	}

	/// <summary>
	/// As the scene's event wiring did, a click calls registerButtonClick with the button's object.
	/// </summary>
	static GameObject button (GameObject parent, string name) {
		GameObject g = child (parent, name);
		// Each call captures its own g, so every handler passes its own button object.
		g.AddComponent<Button> ().onClick += () => uiManager.registerButtonClick (g);
		return g;
	}

	/// <summary>
	/// A toggle with its image at child 0; a change of value calls registerButtonClick.
	/// </summary>
	static GameObject toggle (GameObject parent, string name) {
		GameObject g = child (parent, name);
		g.AddComponent<Toggle> ().onValueChanged += on => uiManager.registerButtonClick (g);
		// The checkmark is the toggle's only child, so its image sits at child 0.
		child (g, "Checkmark").AddComponent<Image> ();
		return g;
	}
}
