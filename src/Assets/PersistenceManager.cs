/*
 * Stores game settings, per-mode records, lifetime totals and an app-open count in Unity's
 * PlayerPrefs. Each key is a short prefix plus a short name, so the same record name is kept
 * separately for each game mode. Typed get and set helpers keep one static in-memory dictionary
 * per value type: a read fills it from PlayerPrefs on a miss, and a write updates both.
 * saveSettings and loadSettings copy SettingsManager's boolean fields to and from PlayerPrefs as
 * 0/1 ints.
 */
using System.Security.Cryptography;
using System.Text;
using System.Collections.Generic;

using UnityEngine;

namespace Assets
{
	public class PersistenceManager
	{
		/// <summary>
		/// Keyed by the full PlayerPrefs key; an entry is filled on its first read or on any write
		/// through the typed helpers below.
		/// </summary>
		static Dictionary<string, int> intCache = new Dictionary<string, int>();
		static Dictionary<string, string> stringCache = new Dictionary<string, string>();
		static Dictionary<string, float> floatCache = new Dictionary<string, float>();
		
		/// <summary>
		/// getPrefix maps ZEN to ze_, TIMED to ti_ and every other mode to ca_, so
		/// getDeepestDug(GameMode.ZEN) reads "ze_dd".
		/// </summary>
		private static string ZEN_PREFIX = "ze_";
		private static string TIMED_PREFIX = "ti_";
		private static string CAMPAIGN_PREFIX = "ca_";
		/// <summary>
		/// Lifetime totals are shared by all modes, e.g. "to_tsh" for swiped hexes.
		/// </summary>
		private static string TOTALS_PREFIX = "to_";

		private static string DEEPEST_DUG_KEY = "dd";
		private static string HIGHEST_LEVEL_KEY = "hl";
		private static string TOTAL_DEPTH_KEY = "td";
		private static string TOTAL_BOMBS_KEY = "tb";
		private static string TOTAL_SWIPED_HEXES = "tsh";
		
		private static string SETTING_FULLSCREEN = "s_fs_";
		private static string SETTING_COLORBLIND = "s_cb_";
		private static string SETTING_INTERPOLATEMOUSE = "s_im_";
		private static string SETTING_AUDIO = "s_aud_";
		private static string SETTING_SHOWFPS = "s_fps_";
		private static string SETTING_DEBUG = "s_db_";
		private static string SETTING_MUSIC = "s_m";
		private static string SETTING_SOUNDEFFECTS = "s_se";

		private static string SETTINGS_MUSIC_VOLUME = "s_mv";
		private static string SETTINGS_SFX_VOLUME = "s_sv";

		private static string SETTING_FIRSTTIMEPLAYER = "g_ftp";

		private static string APP_OPENS = "app_opens";
		
		public PersistenceManager ()
		{
		}

		/// <summary>
		/// An unset volume reads as full volume, 1f.
		/// </summary>
		public static float getMusicVolume() {
			if(!PlayerPrefs.HasKey(SETTINGS_MUSIC_VOLUME)) {
				return 1f;
			}
			return getFloat(SETTINGS_MUSIC_VOLUME);
		}
		
		public static void setMusicVolume(float v) {
			setFloat(SETTINGS_MUSIC_VOLUME, v);
		}

		public static void setSfxVolume(float v) {
			setFloat(SETTINGS_SFX_VOLUME, v);
		}
		
		/// <summary>
		/// Unlike getMusicVolume there is no HasKey check, so an unset key falls through to
		/// PlayerPrefs.GetFloat, which returns 0f.
		/// </summary>
		public static float getSfxVolume() {
			return getFloat(SETTINGS_SFX_VOLUME);
		}

		private string getPrefix(GameMode gm) {
			if(gm == GameMode.ZEN) {
				return ZEN_PREFIX;
			}
			else if(gm == GameMode.TIMED) {
				return TIMED_PREFIX;
			}
			else {
				return CAMPAIGN_PREFIX;
			}
		}

		/// <summary>
		/// Serves from the cache when present; otherwise reads PlayerPrefs once, where a missing
		/// key yields an empty string, and caches that result too, as getFloat and getInt do with
		/// 0.
		/// </summary>
		private static string getString(string key) {
			if(stringCache.ContainsKey(key)) {
				return stringCache[key];
			}
			else {
				string val = PlayerPrefs.GetString(key);
				stringCache[key] = val;
				return val;
			}
		}
		
		/// <summary>
		/// Writing PlayerPrefs and the cache together lets later reads see the new value without
		/// going back to PlayerPrefs.
		/// </summary>
		private static void setString(string key, string value) {
			PlayerPrefs.SetString(key, value);
			stringCache[key] = value;
		}

		private static float getFloat(string key) {
			if(floatCache.ContainsKey(key)) {
				return floatCache[key];
			}
			else {
				float val = PlayerPrefs.GetFloat(key);
				floatCache[key] = val;
				return val;
			}
		}
		
		private static void setFloat(string key, float value) {
			PlayerPrefs.SetFloat(key, value);
			floatCache[key] = value;
		}
		
		private static int getInt(string key) {
			if(intCache.ContainsKey(key)) {
				return intCache[key];
			}
			else {
				int val = PlayerPrefs.GetInt(key);
				intCache[key] = val;
				return val;
			}
		}
		
		private static void setInt(string key, int value) {
			PlayerPrefs.SetInt(key, value);
			intCache[key] = value;
		}
		
		public int getInt(GameMode gm, string key) {
			return getInt(getPrefix(gm) + key);
		}
		
		public void setInt(GameMode gm, string key, int value) {
			setInt(getPrefix(gm) + key, value);
		}

		public int getTotalSwipedHexes() {
			return getInt(TOTALS_PREFIX + TOTAL_SWIPED_HEXES);
		}

		/// <summary>
		/// Read-modify-write through the cache: a stored 40 plus a swipe of 5 stores 45, and an
		/// unset total starts from 0.
		/// </summary>
		public void addToSwipeTotal(int swipeLength) {
			int curVal = getTotalSwipedHexes();
			curVal += swipeLength;
			setInt(TOTALS_PREFIX + TOTAL_SWIPED_HEXES, curVal);
		}

		public int getTotalDigDistance() {
			return getInt(TOTALS_PREFIX + TOTAL_DEPTH_KEY);
		}

		public void addToTotalDigDistance(int newDist) {
			int curVal = getTotalDigDistance();
			curVal += newDist;
			setInt(TOTALS_PREFIX + TOTAL_DEPTH_KEY, curVal);
		}

		public int getTotalBombsExploded() {
			return getInt(TOTALS_PREFIX + TOTAL_BOMBS_KEY);
		}

		public void addToTotalbombsExploded(int newBombs) {
			int curVal = getTotalBombsExploded();
			curVal += newBombs;
			setInt(TOTALS_PREFIX + TOTAL_BOMBS_KEY, curVal);
		}

		public int getDeepestDug(GameMode gm) {
			return getInt(getPrefix(gm) + DEEPEST_DUG_KEY);
		}
		
		public void setDeepestDug(GameMode gm, int d) {
			setInt(getPrefix(gm) + DEEPEST_DUG_KEY, d);
		}

		/// <summary>
		/// Writes under the same key as setDeepestDug, replacing the stored depth.
		/// </summary>
		public void updateDeepestDug(GameMode gm, int depth) {
			setInt(getPrefix(gm) + DEEPEST_DUG_KEY, depth);
		}

		/// <summary>
		/// The highest level is kept only under the campaign prefix, as "ca_hl".
		/// </summary>
		public int getHighestLevelReached() {
			return getInt(CAMPAIGN_PREFIX + HIGHEST_LEVEL_KEY);
		}
		
		public void setHighestLevelReached(int l) {
			setInt(CAMPAIGN_PREFIX + HIGHEST_LEVEL_KEY, l);
		}


		/// <summary>
		/// Updates the stored flag and the live SettingsManager field together; saveSettings does
		/// not write this key.
		/// </summary>
		public void setFirstTimePlayer(bool firstTime) {
			setInt(SETTING_FIRSTTIMEPLAYER, bool2int(firstTime));
			SettingsManager.firstTimePlayer = firstTime;
		}
		
		private int bool2int(bool b) {
			return b ? 1 : 0;
		}
		
		/// <summary>
		/// Any nonzero stored value reads as true.
		/// </summary>
		private bool int2bool(int i) {
			return (i == 0) ? false : true;
		}

		public static int getAppOpens() {
			return getInt(APP_OPENS);
		}

		/// <summary>
		/// A negative stored count is treated as 0 before the increment, and an unset key reads 0,
		/// so the first open stores 1.
		/// </summary>
		public static void openApp() {
			int curVal = getInt(APP_OPENS);
			if(curVal < 0) {curVal = 0;}
			curVal ++;
			setInt(APP_OPENS, curVal);
		}

		/// <summary>
		/// Writes each flag as 1 or 0; volumes and the first-time flag are stored by their own
		/// setters.
		/// </summary>
		public void saveSettings() {
			setInt(SETTING_FULLSCREEN, bool2int(SettingsManager.fullScreen));
			setInt(SETTING_COLORBLIND, bool2int(SettingsManager.colorblindMode));
			setInt(SETTING_DEBUG, bool2int (SettingsManager.debugMode));
			setInt(SETTING_AUDIO, bool2int(SettingsManager.sounds));
			setInt(SETTING_INTERPOLATEMOUSE, bool2int(SettingsManager.interpolateMousePosition));
			setInt(SETTING_SHOWFPS, bool2int(SettingsManager.showFPS));

			setInt(SETTING_MUSIC, bool2int(SettingsManager.music));
			setInt(SETTING_SOUNDEFFECTS, bool2int(SettingsManager.soundEffects));
		}
		
		/// <summary>
		/// Reads PlayerPrefs directly, bypassing the caches, and leaves a SettingsManager field at
		/// its current value when its key is absent.
		/// </summary>
		public void loadSettings() {
			if(PlayerPrefs.HasKey(SETTING_FULLSCREEN)) {
				SettingsManager.fullScreen = int2bool(PlayerPrefs.GetInt(SETTING_FULLSCREEN));
			}
			if(PlayerPrefs.HasKey(SETTING_COLORBLIND)) {
				SettingsManager.colorblindMode = int2bool(PlayerPrefs.GetInt(SETTING_COLORBLIND));
			}

			// A stored audio-off forces music and sound effects off whatever their own keys hold;
			// with audio on, a missing music or effects key reads as off instead of keeping the
			// default.
			if(PlayerPrefs.HasKey(SETTING_AUDIO)) {	
				bool newSounds = int2bool(PlayerPrefs.GetInt(SETTING_AUDIO));
				if(!newSounds) {
					SettingsManager.soundEffects = false;
					SettingsManager.music = false;
					SettingsManager.sounds = false;
				}	
				else {
					SettingsManager.sounds = true;
					if(PlayerPrefs.HasKey(SETTING_MUSIC)) {
						SettingsManager.music = int2bool(PlayerPrefs.GetInt(SETTING_MUSIC));
					}
					else {
						SettingsManager.music = false;
					}
					if(PlayerPrefs.HasKey(SETTING_SOUNDEFFECTS)) {
						SettingsManager.soundEffects = int2bool(PlayerPrefs.GetInt(SETTING_SOUNDEFFECTS));
					}
					else {
						SettingsManager.soundEffects = false;
					}
				}
			}
			if(PlayerPrefs.HasKey(SETTING_DEBUG)) {
				SettingsManager.debugMode = int2bool(PlayerPrefs.GetInt(SETTING_DEBUG));
			}
			if(PlayerPrefs.HasKey(SETTING_INTERPOLATEMOUSE)) {
				SettingsManager.interpolateMousePosition = int2bool(PlayerPrefs.GetInt(SETTING_INTERPOLATEMOUSE));
			}
			if(PlayerPrefs.HasKey(SETTING_SHOWFPS)) {
				SettingsManager.showFPS = int2bool(PlayerPrefs.GetInt(SETTING_SHOWFPS));
			}
			if(PlayerPrefs.HasKey(SETTING_FIRSTTIMEPLAYER)) {
				SettingsManager.firstTimePlayer = int2bool(PlayerPrefs.GetInt(SETTING_FIRSTTIMEPLAYER));
			}

		} 
		
	}
}
