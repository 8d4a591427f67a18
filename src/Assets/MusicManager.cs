using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Create a playlist of songs and shuffle them.
/// </summary>
namespace Assets { 
    /// <summary>
    /// Plays a random track from tracks, then queues the next one when the clip's length has
    /// passed. A track can repeat back to back.
    /// </summary>
    public class MusicManager : MonoBehaviour {
        public List<AudioClip> tracks = new List<AudioClip>();
        public AudioClip mainMenuMusic;
        float baseVolume;
        public bool paused = false;
        public void Start() {
            baseVolume = PersistenceManager.getMusicVolume();
            GetComponent<AudioSource>().volume = baseVolume;
            Debug.Log("Music volume loaded to " + baseVolume);
        }

        public void setBaseVolume(float v) {
            Debug.Log("Music volume set to " + v);
            GetComponent<AudioSource>().volume = v;
            baseVolume = v;
            GetComponent<AudioSource>().volume = v;
        }

        public void enterMainMenu() {
            paused = false;
            StopAllCoroutines();
            GetComponent<AudioSource>().clip = mainMenuMusic;
            if (!SettingsManager.music)
                return;
            GetComponent<AudioSource>().Play();
        }

        public void exitMainMenu() {
            this.stop();
        }

        public void startMusic() {
            paused = false;
            play();
        }

        public void play() {
            if (paused)
                return;
            if (tracks.Count == 0)
                return;
            if (!SettingsManager.music)
                return;
            int ran = UnityEngine.Random.Range(0, tracks.Count);
            AudioClip newClip = this.tracks[ran];
            GetComponent<AudioSource>().clip = newClip;
            GetComponent<AudioSource>().Play();
            // The timer of the track this one replaces is stopped, so only one timer is pending.
            StopAllCoroutines();
            StartCoroutine(playNextTrackAfter(newClip.length));
        }

        IEnumerator playNextTrackAfter(float clipLength) {
            Debug.LogError("next clip in " + clipLength + " seconds");
            // Uses real time so the wait ignores Time.timeScale. Pausing, stopping or entering the
            // main menu stops this timer.
            yield return new WaitForSecondsRealtime(clipLength);
            play();
        }

        public void pause() {
            this.paused = true;
            StopAllCoroutines();
            GetComponent<AudioSource>().Pause();
        }

        public void resume() {
            this.paused = false;
            GetComponent<AudioSource>().UnPause();
            // The track timer stopped by pause waits for the rest of the track.
            if (GetComponent<AudioSource>().isPlaying && GetComponent<AudioSource>().clip != mainMenuMusic)
                StartCoroutine(playNextTrackAfter(GetComponent<AudioSource>().clip.length - GetComponent<AudioSource>().time));
        }

        /// <summary>
        /// Sets paused and stops the pending track timer, so it does not restart playback.
        /// </summary>
        public void stop() {
            this.paused = true;
            StopAllCoroutines();
            GetComponent<AudioSource>().Stop();
        }
    }
}
