/*
 * Tests the game's smaller components on objects the tests build themselves: pooled select sounds,
 * explosion effects, the music player's track order across pause, stop and the main menu, the
 * self-timing components, the full-screen background, and the frame-rate slider together with the
 * level-complete panel. Frames are stepped with wait so that the components can update.
 * SettingsManager flags switch effects and music off partway through a test.
 */
using System.Collections.Generic;
using System.Linq;
using Assets;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class ComponentTests : GameTest {

	static int soundEffects () {
		// Counts every audio source named SoundEffect in the scene; the select sounds play on
		// these.
		return Object.FindObjectsOfType<AudioSource> ().Count (source => source.name == "SoundEffect");
	}

	[Fact]
	public void selectSoundsPlayHighOnPooledSourcesAndNotAtAllWithEffectsOff () {
		startZen ();
		int x = plainColumn (3, 6);
		swipe (redThree (x, 3));
		run ("wait 10");
		// Selecting three hexes gives three sources.
		Assert.Equal (3, soundEffects ());
		AudioSource pop = Object.FindObjectsOfType<AudioSource> ().Last (source => source.name == "SoundEffect");
		Assert.Equal ("pop", pop.clip.name);
		// The third hex of a chain plays at a raised pitch, between 2.5 and 3.
		Assert.InRange (pop.pitch, 2.5f, 3f);
		settle ();
		// Three taps, each released before the next, add only one source, taking the count from 3
		// to 4. Sources whose sound has ended are therefore reused.
		for (int y = 3; y < 6; y++) {
			touch ("down", hexAt (x, y));
			run ("up", "wait 5");
		}
		Assert.Equal (4, soundEffects ());

		SettingsManager.soundEffects = false;
		touch ("down", hexAt (x, 3));
		// With effects off, a touch adds no source.
		Assert.Equal (4, soundEffects ());
	}

	[Fact]
	public void anExplosionPlaysItsParticlesAndARaisedSoundUnlessEffectsAreOffAndGoesAfterFifteenFrames () {
		// The explosion prefab starts its particles and its audio on the first frame.
		GameObject explosion = Object.Instantiate (HexManager.explodePS);
		run ("wait 1");
		Assert.True (explosion.GetComponent<ParticleSystem> ().isPlaying);
		Assert.True (explosion.GetComponent<AudioSource> ().isPlaying);
		Assert.InRange (explosion.GetComponent<AudioSource> ().pitch, 1.5f, 3f);
		// The explosion still exists after 14 frames and is destroyed on the 15th. The == null
		// check relies on the engine's equality for destroyed objects.
		run ("wait 13");
		Assert.True (explosion != null);
		run ("wait 1");
		Assert.True (explosion == null);

		SettingsManager.soundEffects = false;
		// With effects off, a new explosion comes with its audio source disabled.
		Assert.False (Object.Instantiate (HexManager.explodePS).GetComponent<AudioSource> ().enabled);
	}

	/// <summary>
	/// Builds a MusicManager on a fresh object that has its own AudioSource and a 60-second menu
	/// clip. The one frame lets it read the stored volume.
	/// </summary>
	static MusicManager musicPlayer () {
		GameObject player = new GameObject ("MusicPlayer");
		player.AddComponent<AudioSource> ();
		MusicManager music = player.AddComponent<MusicManager> ();
		music.mainMenuMusic = new AudioClip ("menu", 60f);
		run ("wait 1");
		return music;
	}

	[Fact]
	public void musicPlaysRandomTracksOneAfterAnotherAndPausesResumesStopsAndGreetsTheMainMenu () {
		MusicManager music = musicPlayer ();
		AudioSource source = music.GetComponent<AudioSource> ();
		// With no stored volume the music plays at full volume.
		Assert.Equal (1f, source.volume);
		// The float stored under this key sets the volume of a player built after it.
		PlayerPrefs.SetFloat ("s_mv", 0.4f);
		Assert.Equal (0.4f, musicPlayer ().GetComponent<AudioSource> ().volume);

		music.tracks = new List<AudioClip> { new AudioClip ("first", 0.1f), new AudioClip ("second", 0.1f) };
		// The first pick comes from the two short tracks. After that the list holds only the
		// 1-second third, so the pick that follows must be third.
		music.startMusic ();
		Assert.Contains (source.clip, music.tracks);
		music.tracks = new List<AudioClip> { new AudioClip ("third", 1f) };
		run ("wait 10");
		Assert.Equal (("third", true), (source.clip.name, source.isPlaying));
		// Paused past the time it had left, the track goes on after the pause and the next one
		// follows its end.
		music.pause ();
		// The list now decides what follows third: it must be fourth.
		music.tracks = new List<AudioClip> { new AudioClip ("fourth", 60f) };
		// Forty paused frames outlast third's one second, yet third does not end.
		run ("wait 40");
		Assert.False (source.isPlaying);
		music.resume ();
		Assert.Equal (("third", true), (source.clip.name, source.isPlaying));
		// Up to 150 frames for third to end by itself after resume, with fourth following it.
		for (int i = 0; i < 150 && source.clip.name == "third"; i++) {
			run ("wait 1");
		}
		Assert.Equal (("fourth", true), (source.clip.name, source.isPlaying));

		// The timer of a stopped track does not cut short the track started next.
		music.tracks = new List<AudioClip> { new AudioClip ("brief", 0.1f) };
		music.startMusic ();
		music.stop ();
		Assert.False (source.isPlaying);
		music.tracks = new List<AudioClip> { new AudioClip ("long", 60f) };
		music.startMusic ();
		music.tracks = new List<AudioClip> { new AudioClip ("other", 60f) };
		run ("wait 10");
		// After 10 frames long still plays, so no switch to other took place.
		Assert.Equal (("long", true), (source.clip.name, source.isPlaying));
		music.stop ();

		SettingsManager.music = false;
		music.enterMainMenu ();
		// With music off, entering the main menu loads the menu clip without playing it.
		Assert.Equal (("menu", false), (source.clip.name, source.isPlaying));
		SettingsManager.music = true;
		// Nor does it replace the main menu's music.
		music.tracks = new List<AudioClip> { new AudioClip ("brief", 0.1f) };
		music.startMusic ();
		music.enterMainMenu ();
		run ("wait 10");
		Assert.Equal (("menu", true), (source.clip.name, source.isPlaying));
		// setBaseVolume writes the source volume directly.
		music.setBaseVolume (0.7f);
		Assert.Equal (0.7f, source.volume);
	}

	[Fact]
	public void smallComponentsTimeOutTurnAndFillTheScreen () {
		GameObject g = new GameObject ("Components");
		GameObject timedOut = new GameObject ("TimedOut");
		// DestroyAfter destroys its own object, while TimedDelete only reports through
		// timeToDelete. That is why g stays usable afterwards.
		timedOut.AddComponent<DestroyAfter> ().destroyTime = 0.2f;
		TimedDelete timed = g.AddComponent<TimedDelete> ();
		timed.deleteTime = 0.2f;
		HexAnimation spin = g.AddComponent<HexAnimation> ();
		// Three frames stay under both 0.2-second timers, and the animation is not yet switched
		// on, so nothing turns.
		run ("wait 3");
		Assert.False (timed.timeToDelete ());
		Assert.True (timedOut != null);
		Assert.Equal (0f, g.transform.eulerAngles.z);
		spin.setState (true);
		run ("wait 10");
		Assert.True (timed.timeToDelete ());
		Assert.True (timedOut == null);
		// Ten frames after setState (true), the z angle reads 3 degrees.
		Assert.Equal (3f, g.transform.eulerAngles.z, 3);

		Transform background = Object.FindObjectsOfType<FullScreenImage> () [0].transform;
		// The background's height equals the camera's view height, which is twice the orthographic
		// size.
		Assert.Equal (2f * Camera.main.orthographicSize, background.localScale.y, 3);
		Assert.NotEqual (0f, background.localScale.z);
	}

	[Fact]
	public void theSliderColoursItsHandleAndShowsTheFrameRateAndLevelCompleteLeadsToTheNextLevel () {
		UIManager ui = Object.FindObjectsOfType<UIManager> () [0];
		GameObject g = new GameObject ("FPSSlider");
		Slider slider = g.AddComponent<Slider> ();
		// The slider gets the shape it is given here: three children, with the Handle image under
		// the third.
		for (int i = 0; i < 3; i++) {
			new GameObject ("Part").transform.parent = g.transform;
		}
		GameObject handle = new GameObject ("Handle");
		handle.transform.parent = g.transform.GetChild (2);
		Image image = handle.AddComponent<Image> ();
		slider.value = 1f;
		ui.registerSlider (slider);
		// A value of 1 gives a yellow handle and shows the frame rate; 0 gives the muted colour
		// and hides it.
		Assert.Equal ((new Color (1f, 1f, 0f, 1f), true), (image.color, ui.frameRate.activeSelf));
		slider.value = 0f;
		ui.registerSlider (slider);
		Assert.Equal ((new Color (94f / 255, 94f / 255, 120f / 255, 236f / 255), false), (image.color, ui.frameRate.activeSelf));

		run ("click CampaignButton", "click StartLevelButton");
		// The panel is opened directly. CompleteLevelButton then leads to level 2's intro.
		ui.openLevelCompletePanel ();
		Assert.Contains ("LevelCompletePanel", screen ());
		run ("click CompleteLevelButton", "wait 1");
		Assert.DoesNotContain ("LevelCompletePanel", screen ());
		Assert.Contains ("LevelTitle: Level 2", screen ());
	}
}
