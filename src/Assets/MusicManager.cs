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
            // Each play starts a new coroutine. Calling play again before one finishes leaves more
            // than one timer pending.
            StartCoroutine(StartMethod(newClip.length));
        }

        IEnumerator StartMethod(float clipLength) {
            Debug.LogError("next clip in " + clipLength + " seconds");
            // Uses real time so the wait ignores Time.timeScale. After the wait, play() returns
            // early if the music has been paused or stopped.
            yield return new WaitForSecondsRealtime(clipLength);
            play();
        }

        public void pause() {
            this.paused = true;
            GetComponent<AudioSource>().Pause();
        }

        public void resume() {
            this.paused = false;
            GetComponent<AudioSource>().UnPause();
        }

        /// <summary>
        /// Sets paused, so pending track timers do not restart playback.
        /// </summary>
        public void stop() {
            this.paused = true;
            GetComponent<AudioSource>().Stop();
        }
    }
}
