/*
 * Manages one interstitial ad at a time for GameMaster. The constructor loads the first ad, and
 * each ad gets its own close, open and load-failure handlers when it is requested. Closing an ad
 * destroys it, requests the next one and calls gameMaster.endAd. A failed load only sets a flag;
 * the next reloadIfNecessary call, made by GameMaster at each game start, requests a new ad. The
 * games-since-last-ad counter is kept here, but GameMaster decides when to call displayAd.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets {
	using GoogleMobileAds.Api;
	using System;

	public class AdManager {

		/// <summary>
		/// App id that GameMaster gets through getAdId and passes to MobileAds.Initialize.
		/// </summary>
		public static string admobId = "ca-app-pub-XXXXXXXXXXXXXXXX~XXXXXXXXXX";
		/// <summary>
		/// Ad unit id that GameMaster passes to the constructor.
		/// </summary>
		public static string gameTransitionAdId = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";

		private InterstitialAd nextAd;

		private string adUnitId;

		private GameMaster gameMaster;

		private bool adInProgress;

		private int gamesSinceLastAd;

		private long adFailureTime;

		private bool adFailedToLoad;

		public AdManager(GameMaster gameMaster, string adUnitId) {
			this.adUnitId = adUnitId;
			this.gameMaster = gameMaster;
			requestNextAd ();
		}

		public static string getAdId() {
			return AdManager.admobId;
		}

		public void requestNextAd() {
			Debug.Log ("Requesting ad");
			nextAd = new InterstitialAd (adUnitId);
			AdRequest request = new AdRequest.Builder ().Build();
			nextAd.LoadAd (request);
			// Handlers are attached to each newly created InterstitialAd, so every requested ad
			// reports back to this instance.
			nextAd.OnAdClosed += handleAdClosed;
			nextAd.OnAdOpening += handleAdOpening;
			nextAd.OnAdFailedToLoad += handleFailedToLoad;
		}

		public void addGameSinceLastAd() {
			gamesSinceLastAd++;
		}

		public int getGamesSinceLastAd() {
			return gamesSinceLastAd;
		}

		public void displayAd() {
			Debug.Log ("attempting to display ad");
			// If the ad is not loaded yet, nothing changes, so the counter stays at its value and
			// the next game start tries again.
			if (nextAd.IsLoaded ()) {
			Debug.Log ("displaying ad");
				nextAd.Show ();
				adInProgress = true;
				gamesSinceLastAd = 0;
			}
		}

		public void reloadIfNecessary() {

			Debug.Log ("checking if reload is necessary");

			if (adFailedToLoad) {
				Debug.Log ("reloading ad");
				requestNextAd ();
				// The flag is cleared after the new request; if that load also fails,
				// handleFailedToLoad sets it again.
				adFailedToLoad = false;
			}
		}

		private void handleFailedToLoad(System.Object sender, System.EventArgs args) {
			Debug.Log ("ad failed to load");
			// The failed ad is destroyed here; the replacement waits for reloadIfNecessary rather
			// than being requested immediately.
			nextAd.Destroy ();
			adFailedToLoad = true;
		}

		private void handleAdOpening(System.Object sender, System.EventArgs args) {
			Debug.Log ("ad opened");
		}

		private void handleAdClosed(System.Object sender, System.EventArgs args) {
			Debug.Log ("ad closed");
			adInProgress = false;
			nextAd.Destroy ();
			// The next ad is requested before control returns to the game, so one is loading while
			// play resumes.
			requestNextAd ();
			gameMaster.endAd ();

		}

		public bool isAdInProgress () {
			return adInProgress;
		}
	}
}
