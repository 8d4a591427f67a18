/*
 * Plays a one-off particle effect and destroys its GameObject after a set number of frames. Any
 * attached AudioSource is disabled when sound effects are off, and otherwise gets a random pitch
 * between 1.5 and 3.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Assets;

public class ParticleSystemManager : MonoBehaviour {
    public int frames = 15;
   

    void Awake() {
        if (this.GetComponent<AudioSource>() != null) {
            if (!SettingsManager.soundEffects)
                this.GetComponent<AudioSource>().enabled = false;
            else
                this.GetComponent<AudioSource>().pitch = UnityEngine.Random.Range(1.5f, 3f);
        }
    }

    // Use this for initialization
    void Start() {
        this.GetComponent<ParticleSystem>().Play();
       
    }

    // Update is called once per frame
    void Update() {
        // Counts frames, not seconds, so the default of 15 lasts a quarter second at 60 fps.
        frames--;
        if (frames <= 0) {
            Destroy(this.gameObject);
        }
    }


}
