/*
 * Holds app-wide static settings with their defaults; loadSettings overwrites each flag whose key
 * is stored.
 */
namespace Assets
{
	public class SettingsManager
	{
		public static bool firstTimePlayer = true;

		public static bool fullScreen = true;
		public static bool sounds = true;
		public static bool music = true;
		public static bool soundEffects = true;
		public static bool debugMode = false;
		public static bool showFPS = false;
		public static bool colorblindMode = false;
		public static bool interpolateMousePosition = true;

		/// <summary>
		/// PersistenceManager neither saves nor loads these odds.
		/// </summary>
		public static int fallingBombOdds = 10;
		public static int initialBombOdds = 20;
		public static int uraniumOdds = 30;

		public SettingsManager ()
		{
		}
	}
}
