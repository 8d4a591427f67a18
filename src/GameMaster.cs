/*
 * Drives the whole game loop. Start builds the ad, score, persistence and UI managers. initGame
 * replaces the HexManager for each new game, and initCampaign and startNextLevel wrap it with
 * level parameters. Each frame, Update turns mouse and touch input into HexManager swipes, records
 * scores on game over and runs UI commands. Every tenth frame it also refreshes the frame rate,
 * timer, score and campaign goals. A null hexManager means the menu is showing, and gameMode keeps
 * the mode of the current or last game.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Assets;

public class GameMaster : MonoBehaviour {

	public Button rateMeButton;

	public Camera cam;
	public GameObject canvas;
	public GameObject menuMusic;
	public GameObject successPrefab;

	/// <summary>
	/// Millisecond timestamp from the last frame-rate sample, refreshed every tenth frame.
	/// </summary>
	long lastFrameTime10 = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;

	public static int FRAMERATE_MULTIPLIER = 2;

	/// <summary>
	/// When true, bomb odds are raised, a Zen game starts at launch and Update feeds random swipes.
	/// </summary>
	public static bool AUTO_TEST = false;
	public GameObject ZEN_BUTTON;
	Vector2 testStart;
	Vector2 testEnd;
	bool testSwipe;
	float testLambda;

	UIManager uiManager;
	ScoreCalc scoreCalc;
	CampaignManager campaignManager;
	HexManager hexManager;
	PersistenceManager persistenceManager;
	AdManager adManager;

	long frame;
	GameMode gameMode;
	bool resumeGameOnFocus;
	Vector2 lastMousePos;
	int newHexesSwiped;

	// Use this for initialization
	void Awake () {

		if (AUTO_TEST) {
			SettingsManager.initialBombOdds = 3;
		}

		// vSync is turned off so that the 30 fps target frame rate is used.
		QualitySettings.vSyncCount = 0;
		Application.targetFrameRate = 30;
		Screen.fullScreen = false;

		float aspect = cam.aspect;
		float orthoSize = cam.orthographicSize;
		float screenHeight = 2.0f * orthoSize;
		float screenWidth = screenHeight * aspect;

		// Keeps at least 110 world units visible across; orthographicSize 50 at aspect 0.5625
		// gives a width of 56.25, so the size is scaled by 110/56.25 to about 97.8.
		if (screenWidth < 110f) {
			cam.orthographicSize *= (110f / screenWidth);
		}
	}

	void Start() {

		string admobId = AdManager.getAdId ();

		// Initialization happens before the AdManager is built, because its constructor requests
		// an ad right away.
		GoogleMobileAds.Api.MobileAds.Initialize (admobId);
	
		adManager = new AdManager (this, AdManager.gameTransitionAdId);
		scoreCalc = new ScoreCalc ();

		persistenceManager = new PersistenceManager ();
		persistenceManager.loadSettings ();

		uiManager = canvas.GetComponent<UIManager> ();
		uiManager.initialize (persistenceManager, this);

		updateScore ();
		uiManager.resetGameOverText ();

		if (AUTO_TEST) {
			SettingsManager.firstTimePlayer = false;
			uiManager.registerButtonClick (ZEN_BUTTON);
		}

		if (SettingsManager.music) {
			menuMusic.GetComponent<AudioSource>().Play ();
		}

		PersistenceManager.openApp ();
		// The rate button appears from the fifth app open on.
		if (PersistenceManager.getAppOpens () > 4) {
			rateMeButton.gameObject.SetActive (true);
		}

	}

	public void setMusicState(bool enabled) {
		
		// In the menu the menu music is switched directly; during a game the HexManager handles
		// music.
		if (hexManager == null) {
			if (enabled) {
				menuMusic.GetComponent<AudioSource> ().Play ();
			} else {
				menuMusic.GetComponent<AudioSource> ().Stop ();
			}
		} else {
			hexManager.setMusicState(enabled);
		}
	}

	/// <summary>
	/// Called by AdManager when an ad closes; a campaign game is not resumed here.
	/// </summary>
	public void endAd () {
		Debug.Log ("END AD");
		if (gameMode != GameMode.CAMPAIGN) {
			hexManager.resume ();
		}
	}

	public void initGame (GameMode gm, int secondsPerShift, int swipesPerShift) {
	
		menuMusic.GetComponent<AudioSource>().Stop ();

		// Retries a failed ad load before deciding whether to show one.
		adManager.reloadIfNecessary ();

		// No ads when testing using unity application
		if (Application.platform != RuntimePlatform.OSXEditor && Application.platform != RuntimePlatform.WindowsEditor) {

			// Three games start without an ad as the counter goes from 0 to 3; the fourth start
			// shows one if it is loaded, and displayAd resets the counter.
			if (adManager.getGamesSinceLastAd () >= 3) {

				// In a campaign an ad can only appear at level 1, since startNextLevel advances
				// the level before calling here.
				if (gameMode != GameMode.CAMPAIGN || campaignManager.getLevelParams ().getLevelNumber () == 1) {
					adManager.displayAd ();
				}

			} else {
				adManager.addGameSinceLastAd ();
			}

		}

		if (hexManager != null) {
			hexManager.quit ();
		}

		uiManager.resetTimer ();
		uiManager.enableTimer ();

		scoreCalc.reset ();
		hexManager = new HexManager (this, scoreCalc, persistenceManager, uiManager, 10, 14);
		hexManager.setGameMode (gm);

		if (gm == GameMode.ZEN) {
			hexManager.setSwipesPerShift (swipesPerShift);
			uiManager.setScoreLeftText (hexManager.getSwipesUntilShift().ToString());

			if (SettingsManager.firstTimePlayer) {
				uiManager.openInstructionsPanel ();
			}
		}
		else if (gm == GameMode.TIMED) {
			hexManager.setSecondsPerShift (secondsPerShift);
			uiManager.setScoreLeftText (hexManager.getTimeBetweenShifts().ToString());

			if (SettingsManager.firstTimePlayer) {
				uiManager.openInstructionsPanel ();
			}
		}

		// This checks gameMode, not gm, because a campaign passes its level's play mode as gm
		// while gameMode stays CAMPAIGN.
		if (gameMode == GameMode.CAMPAIGN && campaignManager.getLevelParams().getGoalType () == GoalType.DEPTH) {
			uiManager.disableTimer ();
		}

		if (gameMode == GameMode.CAMPAIGN) {
			uiManager.showLevel (campaignManager.getLevelParams ().getLevelNumber ());
		} else {
			uiManager.hideLevel();
		}

		uiManager.setUseBlocker (gm == GameMode.TIMED);

		// If an ad just opened, the new game starts paused, and endAd resumes it when the ad
		// closes.
		if (adManager.isAdInProgress ()) {
			hexManager.pause ();
		}
	}

	public void quitGame () {
		uiManager.resetBlocker ();

		hexManager.quit ();
		hexManager = null;

		// Swipes not yet saved in a batch are stored when the game ends.
		persistenceManager.addToSwipeTotal (newHexesSwiped);
		newHexesSwiped = 0;

		if (SettingsManager.music) {
			menuMusic.GetComponent<AudioSource>().Play ();
		}
	}

	private void updateScore() {
		// Campaign levels with a depth goal show progress against the goal instead, such as "7/20
		// floors".
		if (gameMode != GameMode.CAMPAIGN || campaignManager.getLevelParams ().getGoalType () == GoalType.TIME) {
			string depthString = scoreCalc.getDepthString ();
			uiManager.printScore (depthString);
		} else {
			
			int currentDepth = scoreCalc.getDepth ();
			int goalDepth = campaignManager.getLevelParams ().getTargetDepth ();
			uiManager.printScore (currentDepth + "/" + goalDepth + " floors");
		}
	}
	
	// Update is called once per frame
	void Update () {

		if (AUTO_TEST && hexManager != null) {
			if (!testSwipe) {
				testStart.x = UnityEngine.Random.Range (-30, 30);
				testStart.y = UnityEngine.Random.Range (-40, 0);

				testEnd.x = UnityEngine.Random.Range (-30, 30);
				testEnd.y = UnityEngine.Random.Range (-40, 0);

				hexManager.startSwipe (testStart);
				testLambda = 1f;
				testSwipe = true;
			} else {
				// Each of ten frames adds three points along the line from testStart to testEnd,
				// from 3/30 of the way at lambda 1 to 32/30 at lambda 10; the swipe ends once
				// lambda passes 10.
				hexManager.updateSwipe (testStart + (testEnd - testStart) * (testLambda * 3f) / 30f);
				hexManager.updateSwipe (testStart + (testEnd - testStart) * (testLambda * 3f + 1f) / 30f);
				hexManager.updateSwipe (testStart + (testEnd - testStart) * (testLambda * 3f + 2f) / 30f);
				testLambda++;

				if (testLambda > 10f) {
					hexManager.endSwipe ();
					testSwipe = false;
				}
			}
		}

		#region DEBUGGING
		// P and O simulate losing and regaining app focus.
		if (SettingsManager.debugMode) {
			if (Input.GetKeyDown (KeyCode.P)) {
				OnApplicationFocus (false);
			}
			if (Input.GetKeyDown (KeyCode.O)) {
				OnApplicationFocus (true);
			}
		}
		#endregion

		if (hexManager != null) {
			// Runs every frame, even while paused or behind a panel, and is told whether a panel
			// is open.
			hexManager.processFlags (uiManager.hasOpenPanel());
		}

		// WORKING GAME ------------------
		if (!uiManager.hasOpenPanel()
			&& hexManager != null
			&& !hexManager.isPaused()) {
			// && binds tighter than ||, so this is a mouse press or a touch that has just begun.
			if (Input.GetMouseButtonDown (0)
				|| Input.touchCount > 0 
				&& Input.GetTouch (0).phase == TouchPhase.Began) {

				Vector2 screenTouchPosition = Input.mousePosition;

				// Seeds the last position used by the midpoint interpolation below.
				lastMousePos = cam.ScreenToWorldPoint (screenTouchPosition);

				if (Input.touchCount > 0) {
					screenTouchPosition = Input.GetTouch (0).position;
				}

				Vector3 worldTouchPosition = cam.ScreenToWorldPoint (screenTouchPosition);

				// A new press during an ongoing swipe is ignored.
				if (!hexManager.isSwiping ()) {
					hexManager.startSwipe (worldTouchPosition);
				}
			} 
			else {
				if (hexManager.isSwiping ()) {

					Vector3 worldTouchPosition = cam.ScreenToWorldPoint (Input.mousePosition);

					if (SettingsManager.interpolateMousePosition) {
						
						// Adds an extra sample halfway between the previous and current points
						// before the current one.
						Vector2 betweenPosition = ((Vector2)worldTouchPosition + lastMousePos) / 2f;
						hexManager.updateSwipe (betweenPosition);
					}

					hexManager.updateSwipe (worldTouchPosition);
					lastMousePos = worldTouchPosition;

				}

				if (Input.GetMouseButtonUp (0) && hexManager.isSwiping ()) {
					int swipedHexes = hexManager.endSwipe ();
					if (swipedHexes > 0) {
						newHexesSwiped += swipedHexes;
						// Swipe counts are saved in batches once they pass 100; quitGame saves the
						// rest.
						if (newHexesSwiped > 100) {
							persistenceManager.addToSwipeTotal (newHexesSwiped);
							newHexesSwiped = 0;
						}
					}
				}
			}

			if (Input.GetKeyDown (KeyCode.E)) {
				hexManager.printDebug();
			}
			// -------------------------------

			// ON GAME OVER -----------------
			if (!uiManager.hasOpenPanel()
				&& hexManager.isGameOver()) {

				if (gameMode == GameMode.CAMPAIGN) {
					campaignManager.addTotalDepth (scoreCalc.getDepth ());
					int levelNum = campaignManager.getLevelParams ().getLevelNumber ();

					int highestLevelReached = persistenceManager.getHighestLevelReached ();
					int totalDepth = campaignManager.getTotalDepth ();
					int persistedTotalDepth = persistenceManager.getDeepestDug (gameMode);

					// persistedTotalDepth keeps the old stored value, so the comparison below
					// still uses it after this save.
					if(totalDepth > persistedTotalDepth) {
						persistenceManager.setDeepestDug (gameMode, totalDepth);
					}

					string scoreString = "Level " + campaignManager.getLevelParams().getLevelNumber() + ", " + totalDepth + " floors";

					// Stored highest level 3: reaching level 3 with total 50 against a stored 40
					// counts as a high score, while level 2 with a larger total saves the depth
					// but shows a normal score.
					if (levelNum > highestLevelReached ||
						(levelNum >= highestLevelReached && totalDepth > persistedTotalDepth)) {

						persistenceManager.setHighestLevelReached (levelNum);
						uiManager.setGameOverHighScore (scoreString);
					} else {
						uiManager.setGameOverScore (scoreString);
					}

				} else {
					int depthScore = scoreCalc.getDepth ();
					int prevScore = persistenceManager.getDeepestDug (gameMode);
					string depthString = scoreCalc.getDepthString ();

					if(depthScore > prevScore) {
						persistenceManager.setDeepestDug (gameMode, depthScore);
						uiManager.setGameOverHighScore (depthString);
					} else {
						uiManager.setGameOverScore (depthString);
					}
				}

				uiManager.openGameOver ();


			}
		}

		// UI BUTTONS -----------------
		UICommand cmd = uiManager.getNextCommand();
		if (cmd != null) {
			if (cmd.getCommandType () == UICommandType.RESTART) {
				
				// Restarting a campaign calls initCampaign, which starts again from level 1 with
				// zero total depth.
				if (gameMode == GameMode.CAMPAIGN) {
					uiManager.closeGameOver ();
					initCampaign ();
				} else {
					uiManager.closeGameOver ();
					initGame(gameMode, 10, 7);
				}

			} else if (cmd.getCommandType () == UICommandType.NEWGAME) {
				uiManager.resetBlocker ();

				GameMode mode = GameMode.ZEN;
				// Any parameter other than "timed" or "campaign" starts a Zen game.
				if ("timed".Equals(cmd.getParameter()))
					mode = GameMode.TIMED;
				if ("campaign".Equals (cmd.getParameter ()))
					mode = GameMode.CAMPAIGN;

				if (mode == GameMode.CAMPAIGN) {
					initCampaign ();
				} else {
					// gameMode is set before initGame because initGame reads it for ads, the timer
					// and the level display.
					gameMode = mode;
					initGame (mode, 10, 7);
				}

			} else if (cmd.getCommandType () == UICommandType.QUIT) {
				quitGame ();
			} else if (cmd.getCommandType () == UICommandType.NEXTLEVEL) {
				startNextLevel ();
			}
		}

		// frame starts at 0, so this block also runs on the first frame.
		if (frame % 10 == 0) {
			if (SettingsManager.showFPS) {
				long now = getCurrentTimeMillis ();

				int elapsedMillis = (int)(now - lastFrameTime10);

				// Ten frames over elapsed milliseconds: 10 frames in 333 ms prints 10000/333 = 30.
				uiManager.printFrameRate (10000/elapsedMillis);

				lastFrameTime10 = now;
			}

			if (hexManager != null) {
				if (campaignManager != null && gameMode == GameMode.CAMPAIGN && campaignManager.getLevelParams().getTargetTime() != 0) {
					// Campaign levels with a time target count down, for example a target of 60
					// with 65 seconds played shows 0.
					int timeLeft = campaignManager.getLevelParams().getTargetTime () - hexManager.getGameTime ();
					if (timeLeft < 0) {
						timeLeft = 0;
					}

					uiManager.updateGameTime(timeLeft);
				} else {
					uiManager.updateGameTime(hexManager.getGameTime ());
				}

				updateScore ();

				if (gameMode == GameMode.CAMPAIGN
					&& !hexManager.isPaused()) {
					int secs = hexManager.getGameTime ();
					if (campaignManager.meetsGoal (scoreCalc.getDepth (), secs)) {

						if (SettingsManager.soundEffects) {
							Instantiate (successPrefab);
						}

						hexManager.startEndingAnimation ();
					}
					else if (campaignManager.failsGoal (secs )){
						uiManager.openGameOver ();
					}
				}
			}
		}

		frame++;
	}

	public void pause() {
		if (hexManager != null) {
			hexManager.pause ();
		}
	}

	public void resume() {
		if (hexManager != null) {
			hexManager.resume ();
		}
	}

	public void initCampaign() {

		gameMode = GameMode.CAMPAIGN;
		// A fresh CampaignManager starts at level 1 with zero total depth.
		campaignManager = new CampaignManager (persistenceManager);

		LevelParameters levelParams = campaignManager.getLevelParams ();

		initGame (levelParams.getLevelMode (), levelParams.getSecondsPerShift (), levelParams.getSwipesPerShift ());
		uiManager.openLevelIntroPanel (levelParams);

		if (levelParams.getGoalType () == GoalType.DEPTH || levelParams.getGoalType() == GoalType.TIMEDDEPTH) {
			// Set after initGame, because initGame creates a new HexManager.
			hexManager.goalDepth = levelParams.getTargetDepth ();
		}
	}

	public void startNextLevel() {
		uiManager.resetBlocker ();

		// Depth is added before initGame resets scoreCalc, and completeLevel then moves to the
		// next level's parameters.
		campaignManager.addTotalDepth (scoreCalc.getDepth ());
		campaignManager.completeLevel ();

		LevelParameters levelParams = campaignManager.getLevelParams ();

		initGame (levelParams.getLevelMode (), levelParams.getSecondsPerShift (), levelParams.getSwipesPerShift ());
		uiManager.openLevelIntroPanel (levelParams);

		if (levelParams.getGoalType () == GoalType.DEPTH || levelParams.getGoalType() == GoalType.TIMEDDEPTH) {
			hexManager.goalDepth = levelParams.getTargetDepth ();
		}
	}

	public void OnApplicationFocus(bool hasFocus) {
		if (hasFocus) {
			if (resumeGameOnFocus && hexManager != null) {
				hexManager.resume ();
			}
		} else {
			// The game is paused only if it was running, and only then resumed when focus returns,
			// so a game the player paused stays paused.
			if (hexManager == null) {
				resumeGameOnFocus = false;
			} else if (hexManager.isPaused()) {
				resumeGameOnFocus = false;
			} else {
				resumeGameOnFocus = true;
				hexManager.pause ();
			}
		}

	}

	/// <summary>
	/// Wall-clock milliseconds, used for the frame-rate samples.
	/// </summary>
	public static long getCurrentTimeMillis() {
		return DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
	}
}
