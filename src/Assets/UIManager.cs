/*
 * Drives the game's UI panels and turns clicks on named buttons into UICommand objects. Those
 * commands wait in a queue that the game drains through getNextCommand. Only one panel is tracked
 * as open at a time. Opening a panel closes the previous one, except the start screen, and pauses
 * GameMaster; closing a panel resumes GameMaster and clears the tracked panel. Settings toggles
 * copy their state into the static SettingsManager fields, and reflectSettings copies those fields
 * back into the toggles. Score, timer, level and statistics texts are found by fixed child
 * indices. initialize must run before any panel opens, because opening and closing call
 * gameMaster.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Assets
{
	public class UIManager : MonoBehaviour
	{
		public GameObject gameOverPanel;
		public GameObject scorePanel;
		public GameObject topPanel;
		public GameObject frameRate;

		public GameObject menuPanel;
		public GameObject statisticsPanel;
		public GameObject startScreen;
		public GameObject blockerPanel;
		public GameObject settingsPanel;
		public GameObject levelIntroPanel;
		public GameObject levelCompletePanel;
		public GameObject instructionsPanel;
		public GameObject creditsPanel;
		public GameObject fullScreenToggle;
		public GameObject colorblindToggle;
		public GameObject interpolateMouseToggle;
		public GameObject audioToggle;
		public GameObject musicToggle;
		public GameObject soundEffectsToggle;
		public GameObject showFPSToggle;
		public GameObject instruction1;
		public GameObject instruction2;
		public GameObject instruction3;
		public GameObject nextInstructionButton;
		public GameObject closeInstructionsButton;
		/// <summary>
		/// Current instruction page, 1 to 3; openInstructionsPanel resets it to 1 and
		/// NextInstructionButton advances it.
		/// </summary>
		private int curInstruction;

		private PersistenceManager persistenceManager;
		private GameMaster gameMaster; //used to pause and resume the board
		private Text scoreText;

		/// <summary>
		/// When true, opening any panel other than the start screen or the game over panel also
		/// activates blockerPanel.
		/// </summary>
		private bool useBlocker;
		/// <summary>
		/// The single panel treated as open; null means none. Awake sets it to startScreen.
		/// </summary>
		private GameObject activePanel;
		/// <summary>
		/// First-in, first-out queue of click-produced commands; getNextCommand hands out one per
		/// call.
		/// </summary>
		private List<UICommand> commands = new List<UICommand>();
		/// <summary>
		/// True while the player is on the start screen; when true, closePanel hides the blocker
		/// even if useBlocker is off.
		/// </summary>
		private bool atMainMenu = true;
		/// <summary>
		/// Set only while reflectSettings runs, so registerButtonClick calls made during that time
		/// return early instead of re-applying settings.
		/// </summary>
		private bool ignoreSettingsClicks;

		/// <summary>
		/// The start screen counts as the open panel from the start, and openPanel never closes it,
		/// so the first panel opens on top of it.
		/// </summary>
		public void Awake () {
			activePanel = startScreen; 
		}

		public void Start ()
		{
			// printScore uses this cached Text, so it must not be called before Start.
			scoreText = scorePanel.transform.GetChild(0).GetComponent<Text>(); //children are ordered in hierarchy window. 0 is the text  
		}

		/// <summary>
		/// Besides storing the collaborators, pushes the saved settings into the toggles. The
		/// settings and instructions buttons also call persistenceManager.
		/// </summary>
		public void initialize (PersistenceManager persistenceManager, GameMaster gameMaster)
		{
			this.persistenceManager = persistenceManager;
			this.gameMaster = gameMaster;

			reflectSettings();
		}
		
		/// <summary>
		/// Turning the blocker off hides it immediately; turning it on only shows it at the next
		/// openPanel.
		/// </summary>
		public void setUseBlocker (bool use)
		{
			this.useBlocker = use;
			if (!useBlocker) {
				blockerPanel.SetActive (false);
			}
		}

		/// <summary>
		/// Always restarts at page one: page 1 shown, pages 2 and 3 hidden, Next visible and Close
		/// hidden.
		/// </summary>
		public void openInstructionsPanel ()
		{
			openPanel (instructionsPanel); 
			this.instruction1.SetActive (true);
			this.instruction2.SetActive (false);
			this.instruction3.SetActive (false); 
			this.nextInstructionButton.SetActive (true);
			this.closeInstructionsButton.SetActive (false);
			this.curInstruction = 1;
		}
				
		/// <summary>
		/// Same test as hasOpenPanel.
		/// </summary>
		public bool panelOpen ()
		{
			return activePanel != null;
		}

		public void openGameOver ()
		{
			openPanel (gameOverPanel);
		}

		/// <summary>
		/// Child 1 of the game over panel is the score text. For example, score "120" becomes "NEW
		/// HIGH SCORE\n120", and the text is made visible.
		/// </summary>
		public void setGameOverHighScore (string score)
		{
			GameObject textTagObject = gameOverPanel.transform.GetChild (1).gameObject;
			Text text = textTagObject.GetComponent<Text> ();

			StringBuilder sb = new StringBuilder ();
			sb.Append ("NEW HIGH SCORE\n");
			sb.Append (score);

			text.text = sb.ToString ();
			textTagObject.SetActive (true);
		}

		/// <summary>
		/// Writes to the same child as setGameOverHighScore, but with the plain SCORE heading.
		/// </summary>
		public void setGameOverScore (string score)
		{
			GameObject textTagObject = gameOverPanel.transform.GetChild (1).gameObject;
			Text text = textTagObject.GetComponent<Text> ();

			StringBuilder sb = new StringBuilder ();
			sb.Append ("SCORE\n");
			sb.Append (score);

			text.text = sb.ToString ();
			textTagObject.SetActive (true);
		}

		/// <summary>
		/// Hides the score text so the next game over starts without a stale value.
		/// </summary>
		public void resetGameOverText ()
		{
			GameObject textTagObject = gameOverPanel.transform.GetChild (1).gameObject;
			textTagObject.SetActive (false);
		}

		public void closeGameOver ()
		{
			// Guard so that a game over panel that isn't showing doesn't resume the game or clear
			// activePanel.
			if (gameOverPanel.activeSelf == true) {
				closePanel (gameOverPanel);
			}
		}

		private void openPanel (GameObject panel)
		{
			// The start screen stays up underneath; any other active panel is closed first, which
			// resumes the game before the pause below.
			if (activePanel != null && activePanel != startScreen) {
				closePanel (activePanel);
			}

			// Every open pauses the game; closePanel is what resumes it.
			gameMaster.pause ();	
			panel.SetActive (true);
			activePanel = panel;
	
			// The blocker is never shown behind the start screen or the game over panel.
			if (panel != startScreen && useBlocker && panel != gameOverPanel) {
				blockerPanel.gameObject.SetActive (true);		
			}
		}

		private void closePanel (GameObject panel)
		{
			// Null is ignored, so a close with no active panel doesn't resume the game.
			if (panel == null)
				return;

			gameMaster.resume ();
			panel.SetActive (false);
			// Cleared whatever panel was passed in, since only one panel is tracked.
			activePanel = null;

			// During play with useBlocker off, the blocker is left as it is.
			if (atMainMenu || useBlocker) {
				blockerPanel.SetActive (false);
			}
		}

		/// <summary>
		/// Dispatches on the clicked object's name; names that don't match any branch do nothing.
		/// Each toggle branch reads the toggle's current isOn value, recolours its first child and
		/// stores the value in SettingsManager.
		/// </summary>
		public void registerButtonClick (GameObject b)
		{
			if (ignoreSettingsClicks == true) {
				return;
			}

			if (b.name.Equals ("RestartButton")) {
				// Hidden directly, because closePanel hides the blocker only at the main menu or
				// when useBlocker is on.
				blockerPanel.SetActive (false);
				// Queued before the panel closes; the game collects it through getNextCommand.
				commands.Add (new UICommand (UICommandType.RESTART));
				closePanel (activePanel);
			} else if (b.name.Equals ("MenuButton")) {
				// The menu button opens and closes the same panel.
				if (activePanel == menuPanel) {
					closePanel (menuPanel);
				} else {
					openPanel (menuPanel); 
				}
			} else if (b.name.Equals ("StatisticsButton")) {
				// Statistics texts are refreshed from persistence before the panel becomes
				// visible.
				updateStatistics ();
				openPanel (statisticsPanel);
			} else if (b.name.Equals ("StatisticsCloseButton")) {
				closePanel (statisticsPanel);	
			} else if (b.name.Equals ("QuitButton")) {
				Application.Quit ();
			} else if (b.name.Equals ("ZenModeButton")) {
				atMainMenu = false;
				// The mode string travels with the NEWGAME command; closing startScreen then
				// resumes the game and clears activePanel.
				commands.Add (new UICommand (UICommandType.NEWGAME, "zen"));
				closePanel (startScreen);
			} else if (b.name.Equals ("RateMeButton")) {
				if (Application.platform == RuntimePlatform.Android) {
					Application.OpenURL ("market://details?id=com.pelverio.hexplode");
				}
			} else if (b.name.Equals ("TimeTrialModeButton")) {
				atMainMenu = false;
				commands.Add (new UICommand (UICommandType.NEWGAME, "timed"));	
				closePanel (startScreen);
			} else if (b.name.Equals ("CampaignButton")) {
				atMainMenu = false;
				commands.Add (new UICommand (UICommandType.NEWGAME, "campaign"));
				closePanel (startScreen);
			} else if (b.name.Equals ("MainMenuButton")) {
				// QUIT is queued first. openPanel then closes any active panel and pauses the game
				// before the start screen shows.
				commands.Add (new UICommand (UICommandType.QUIT));
				blockerPanel.SetActive (false); //so we can open other panels.
				openPanel (startScreen);
				// Set after openPanel, so the close inside it still runs with the in-game blocker
				// rule.
				atMainMenu = true;
			} else if (b.name.Equals ("SettingsButton")) {
				openPanel (settingsPanel);
			} else if (b.name.Equals ("SettingsCloseButton")) {
				// Settings are saved only when the panel is closed through this button.
				persistenceManager.saveSettings ();
				closePanel (settingsPanel);
			} else if (b.name.Equals ("ResumeButton")) {
				closePanel (menuPanel); 
			} else if (b.name.Equals ("StartLevelButton")) {
				closePanel (levelIntroPanel); 
			} else if (b.name.Equals ("CompleteLevelButton")) {
				// The panel closes before NEXTLEVEL is queued.
				closePanel (levelCompletePanel);
				commands.Add (new UICommand (UICommandType.NEXTLEVEL)); 
			} else if (b.name.Equals ("InstructionsButton")) {
				 openInstructionsPanel (); 				
			} else if (b.name.Equals ("NextInstructionButton")) {
				// Pages advance 1 to 2 to 3. Any value of 2 or more takes the step to page 3,
				// which swaps the Next button for Close.
				if (curInstruction == 1) {
					instruction1.SetActive (false);
					instruction2.SetActive (true);
					curInstruction++;
				} else if (curInstruction >= 2) {
					instruction2.SetActive (false);
					instruction3.SetActive (true);
					nextInstructionButton.SetActive (false);
					closeInstructionsButton.SetActive (true);
					curInstruction++;
				}	
			} else if (b.name.Equals ("FullscreenToggle")) {
				Toggle toggle = fullScreenToggle.GetComponent<Toggle> ();

				bool on = toggle.isOn;
				setToggle (toggle.gameObject.transform.GetChild (0).gameObject, on);
				SettingsManager.fullScreen = on;
				// Applied to the screen immediately as well as stored.
				Screen.fullScreen = on;
			} else if (b.name.Equals ("ColorblindModeToggle")) {
				Toggle toggle = colorblindToggle.GetComponent<Toggle> ();
				bool on = toggle.isOn;
				setToggle (toggle.gameObject.transform.GetChild (0).gameObject, on);
				SettingsManager.colorblindMode = on;
			} else if (b.name.Equals ("InterpolateMouseToggle")) {
				Toggle toggle = interpolateMouseToggle.GetComponent<Toggle> ();
				bool on = toggle.isOn;
				setToggle (toggle.gameObject.transform.GetChild (0).gameObject, on);
				SettingsManager.interpolateMousePosition = on;
			} else if (b.name.Equals ("AudioToggle")) {
				Toggle toggle = audioToggle.GetComponent<Toggle> ();
				bool on = toggle.isOn;
				setToggle (toggle.gameObject.transform.GetChild (0).gameObject, on);
				SettingsManager.sounds = on;
				// Master audio off forces the music and effects toggles off. Turning it on
				// switches both on only when SettingsManager.music equals soundEffects; if exactly
				// one was on, both are left alone.
				if (on == false) {
					musicToggle.GetComponent<Toggle> ().isOn = false;
					soundEffectsToggle.GetComponent<Toggle> ().isOn = false;
				} else if (SettingsManager.music == SettingsManager.soundEffects) { //we had both turned off 
					musicToggle.GetComponent<Toggle> ().isOn = on;
					soundEffectsToggle.GetComponent<Toggle> ().isOn = on;
				} 
			} else if (b.name.Equals ("MusicToggle")) {
				Toggle toggle = musicToggle.GetComponent<Toggle> ();
				bool on = toggle.isOn;
				setToggle (toggle.gameObject.transform.GetChild (0).gameObject, on);
				SettingsManager.music = on;
				// Music on also turns the master audio toggle on; music off turns it off only when
				// effects are off too.
				if (on == true) {
					audioToggle.GetComponent<Toggle> ().isOn = on;
				} else if (SettingsManager.soundEffects == false) { //otherwise do nothing
					audioToggle.GetComponent<Toggle> ().isOn = false;
				}
				// GameMaster is told the new music state directly.
				gameMaster.setMusicState (on);
			} else if (b.name.Equals ("SoundEffectsToggle")) {
				Toggle toggle = soundEffectsToggle.GetComponent<Toggle> ();
				bool on = toggle.isOn;
				setToggle (toggle.gameObject.transform.GetChild (0).gameObject, on);
				SettingsManager.soundEffects = on;
				// Same coupling to the master audio toggle as the music branch, with music as the
				// other half.
				if (on == true) {
					audioToggle.GetComponent<Toggle> ().isOn = on;
				} else if (SettingsManager.music == false) {
					audioToggle.GetComponent<Toggle> ().isOn = false;
				}
			} else if (b.name.Equals ("ShowFPSToggle")) {
				Toggle toggle = showFPSToggle.GetComponent<Toggle> ();
				bool on = toggle.isOn;
				setToggle (toggle.gameObject.transform.GetChild (0).gameObject, on);
				SettingsManager.showFPS = on;
				frameRate.SetActive (on);
			} else if (b.name.Equals ("CloseInstructionsButton")) {
				// Closing the instructions through this button records that the player is no
				// longer a first-time player.
				persistenceManager.setFirstTimePlayer (false);
				closePanel (instructionsPanel); 
			} else if (b.name.Equals ("CreditsButton")) {
				openPanel (creditsPanel);
			} else if (b.name.Equals ("CloseCreditsButton")) {
				closePanel (creditsPanel);
			}
		}

		/// <summary>
		/// Same effect as setUseBlocker(false): the blocker is hidden and stays off for later
		/// opens.
		/// </summary>
		public void resetBlocker ()
		{
			blockerPanel.SetActive (false); 
			useBlocker = false;
		}

		/// <summary>
		/// Colours a toggle's indicator image: yellow when on, a translucent grey-blue when off.
		/// </summary>
		private void setToggle (GameObject ob, bool on)
		{
			if (on == true) {
				ob.GetComponent<Image> ().color = new Color (1f, (254f / 255), 0f, 1f);
			} else {
				ob.GetComponent<Image> ().color = new Color ((94f / 255), (94f / 255), (120f / 255), (238f / 255));
			}
		}

		/// <summary>
		/// Writes M:SS into the timer text, which is child 1 of top-panel child 4. For example, 125
		/// seconds gives 2 minutes and 5 seconds, padded to "2:05". Minutes are capped at 99, so
		/// 6000 seconds shows "99:00".
		/// </summary>
		public void updateGameTime(int gameSeconds)
		{
			GameObject timerTextObj = topPanel.transform.GetChild (4).GetChild (1).gameObject;

			int minutes = gameSeconds / 60;
			int secondsOnly = gameSeconds % 60; 

			if (minutes > 99)
				minutes = 99; 

			string secString = secondsOnly.ToString (); 
			if (secondsOnly < 10) {
				secString = "0" + secString;
			}


			timerTextObj.GetComponent<Text> ().text = minutes + ":" + secString;
		}

		/// <summary>
		/// Fills four statistics blocks by child index: child 4 holds lifetime totals, child 1 Zen
		/// depth, child 2 timed depth, and child 3 campaign level and depth.
		/// </summary>
		private void updateStatistics () 
		{	
			int swipedHexes = persistenceManager.getTotalSwipedHexes ();
			int bombsExploded = persistenceManager.getTotalBombsExploded ();
			int totalDig = persistenceManager.getTotalDigDistance ();

			string text = swipedHexes + "\n" + bombsExploded + "\n" + totalDig + " floors";
			statisticsPanel.transform.GetChild (4).GetChild (1).GetComponent<Text> ().text = text;

			int zenDig = persistenceManager.getDeepestDug (GameMode.ZEN);
			text = zenDig + " floors";
			statisticsPanel.transform.GetChild (1).GetChild (1).GetComponent<Text> ().text = text;

			int timedDig = persistenceManager.getDeepestDug (GameMode.TIMED);
			text = timedDig + " floors";
			statisticsPanel.transform.GetChild (2).GetChild (1).GetComponent<Text> ().text = text;

			int levels = persistenceManager.getHighestLevelReached ();
			int campaignDig = persistenceManager.getDeepestDug (GameMode.CAMPAIGN);
			text = levels + "\n" + campaignDig + " floors";
			statisticsPanel.transform.GetChild (3).GetChild (1).GetComponent<Text> ().text = text;
		}
	

		public void setScoreLeftText (string text)
		{
			// Child 0 of the top panel is the left score label.
			GameObject scoreTextObj = topPanel.transform.GetChild (0).gameObject;

			scoreTextObj.GetComponent<Text> ().text = text;
		}

		public void printScore (string score)
		{
			scoreText.text = score + "";
		}

		/// <summary>
		/// Returns and removes the oldest queued command, or null when none is waiting, so callers
		/// can loop until null.
		/// </summary>
		public UICommand getNextCommand ()
		{
			if (commands.Count >= 1) {
				UICommand com = commands [0]; //earliest command 
				commands.RemoveAt (0); //remove from list
				return com;
			} else {
				return null;
			}
		}
	
		public void printFrameRate (int fps)
		{
			frameRate.GetComponent<Text> ().text = fps + " fps";	
		}
		 
	 	public bool hasOpenPanel ()
		{
			return activePanel != null;
		}

		public void openLevelCompletePanel ()
		{	
			openPanel (levelCompletePanel);
		}

		/// <summary>
		/// Sets the level title and builds the description, then opens the panel, which pauses the
		/// game. For example, TIMED with 10 seconds per shift and a DEPTH target of 20 gives "The
		/// game will shift upwards every 10 seconds. Reach a depth of 20 floors to proceed."
		/// </summary>
		public void openLevelIntroPanel (LevelParameters levelParams)
		{
			GameObject levelText = levelIntroPanel.transform.GetChild (0).gameObject; 
			GameObject description = levelIntroPanel.transform.GetChild (1).GetChild (0).gameObject;

			levelText.GetComponent<Text>().text = "Level " + levelParams.getLevelNumber();

			GameMode mode = levelParams.getLevelMode ();
			GoalType goalType = levelParams.getGoalType ();
			StringBuilder sb = new StringBuilder (); 
			sb.Append ("The game will shift upwards every ");
			if (mode == GameMode.TIMED) {
				sb.Append (levelParams.getSecondsPerShift ()).Append (" seconds. ");
			} else if (mode == GameMode.ZEN) {
				sb.Append (levelParams.getSwipesPerShift ()).Append (" swipes. "); //zen mode in campaign 
			}

			if (goalType == GoalType.DEPTH) {
				sb.Append ("Reach a depth of ").Append (levelParams.getTargetDepth ()).Append (" floors to proceed.");
			} else if (goalType == GoalType.TIME) {
				sb.Append ("Survive for ").Append (levelParams.getTargetTime ()).Append (" seconds to proceed.");
			} else if (goalType == GoalType.TIMEDDEPTH) {
				sb.Append ("Reach a depth of ").Append (levelParams.getTargetDepth ())
					.Append (" floors in under ").Append (levelParams.getTargetTime ()).Append (" seconds to proceed.");
			}

			description.GetComponent<Text>().text = sb.ToString (); 

			openPanel (levelIntroPanel);
		}

		public void resetTimer () 
		{
			// The timer lives at child 4 of the top panel, with its text at child 1.
			topPanel.transform.GetChild (4).GetChild (1).GetComponent<Text>().text = "0:00";
		}

		public void enableTimer () 
		{
			topPanel.transform.GetChild (4).gameObject.SetActive (true);
		}

		public void disableTimer ()
		{
			topPanel.transform.GetChild (4).gameObject.SetActive (false);
		}

		public void showLevel (int level)
		{
			// The level badge is child 5 of the top panel, with its label at child 0.
			topPanel.transform.GetChild (5).GetChild (0).GetComponent<Text>().text = "Level " + level;
			topPanel.transform.GetChild (5).gameObject.SetActive (true);
		}

		public void hideLevel ()
		{
			topPanel.transform.GetChild (5).gameObject.SetActive (false);
		}

		public void registerSlider (Slider slider) //slider setting callback
		{
			// The slider is read as on/off: 1 colours the handle yellow, 0 grey-blue, and any
			// other truncated value leaves the colour unchanged.
			int sliderVal = (int)slider.value;

			if (sliderVal == 1) {
				slider.gameObject.transform.GetChild (2).GetChild (0).GetComponent<Image> ().color = new Color (1f, 1f, 0f, 1f);
			} else if (sliderVal == 0) {
				slider.gameObject.transform.GetChild (2).GetChild (0).GetComponent<Image> ().color = new Color ((94f/255), (94f/255), (120f/255), (236f/255));
			} 

			// Only the slider named FPSSlider also shows or hides the frame-rate label.
			if (slider.name == "FPSSlider") {
				frameRate.SetActive (sliderVal == 1);
			}
		}

		/// <summary>
		/// Copies every SettingsManager value into its toggle's isOn and indicator colour, and also
		/// applies fullscreen and FPS visibility. Click handling is suspended for the duration.
		/// </summary>
		public void reflectSettings ()
		{
			ignoreSettingsClicks = true;
			Toggle full = fullScreenToggle.GetComponent<Toggle> ();
			setToggle (full.gameObject.transform.GetChild (0).gameObject, SettingsManager.fullScreen);
			full.isOn = SettingsManager.fullScreen; 
			Screen.fullScreen = SettingsManager.fullScreen; 

			Toggle colorblind = colorblindToggle.GetComponent<Toggle> ();
			setToggle (colorblind.gameObject.transform.GetChild (0).gameObject, SettingsManager.colorblindMode);
			colorblind.isOn = SettingsManager.colorblindMode; 

			Toggle interpolateMouse = interpolateMouseToggle.GetComponent<Toggle> ();
			setToggle (interpolateMouse.gameObject.transform.GetChild (0).gameObject, SettingsManager.interpolateMousePosition);
			interpolateMouse.isOn = SettingsManager.interpolateMousePosition; 

			Toggle music = musicToggle.GetComponent<Toggle> ();
			setToggle (music.gameObject.transform.GetChild (0).gameObject, SettingsManager.music);
			music.isOn = SettingsManager.music; 

			Toggle soundEffects = soundEffectsToggle.GetComponent<Toggle> ();
			setToggle (soundEffects.gameObject.transform.GetChild (0).gameObject, SettingsManager.soundEffects);
			soundEffects.isOn = SettingsManager.soundEffects; 

			Toggle audio = audioToggle.GetComponent<Toggle> ();
			setToggle (audio.gameObject.transform.GetChild (0).gameObject, SettingsManager.sounds);
			audio.isOn = SettingsManager.sounds; 

			Toggle fps = showFPSToggle.GetComponent<Toggle> ();
			setToggle (fps.gameObject.transform.GetChild (0).gameObject, SettingsManager.showFPS);
			fps.isOn = SettingsManager.showFPS;
			frameRate.SetActive (SettingsManager.showFPS);
			ignoreSettingsClicks = false;
		}
	}
}
