// Stand-in for the Google Mobile Ads SDK: no ads are fetched or shown. An interstitial "loads" on
// the next frame, unless a test has made loads fail, and stays on screen until the user closes it.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api {
	public class MobileAds {
		public static string appId = null;

		public static void Initialize (string appId) {
			MobileAds.appId = appId;
			Console.WriteLine ("(ads initialised for " + appId + ")");
		}
	}

	public class AdRequest {
		public class Builder {
			public AdRequest Build () {
				return new AdRequest ();
			}
		}
	}

	public class AdFailedToLoadEventArgs : EventArgs {
	}

	public class CustomNativeEventArgs : EventArgs {
	}

	public class InterstitialAd {
		/// <summary>
		/// Set by a test's own call: every load then fails.
		/// </summary>
		public static bool failLoads = false;
		public static InterstitialAd last = null;
		public static InterstitialAd showing = null;

		public readonly string adUnitId;
		bool loaded;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

		public InterstitialAd (string adUnitId) {
			this.adUnitId = adUnitId;
			last = this;
		}

		/// <summary>
		/// The outcome arrives on the next frame, after the caller has subscribed.
		/// </summary>
		public void LoadAd (AdRequest request) {
			Player.later (() => {
				if (failLoads) {
					OnAdFailedToLoad?.Invoke (this, new AdFailedToLoadEventArgs ());
				} else {
					loaded = true;
				}
			});
		}

		public bool IsLoaded () {
			return loaded;
		}

		public void Show () {
			showing = this;
			OnAdOpening?.Invoke (this, EventArgs.Empty);
		}

		/// <summary>
		/// The user closes the ad on screen.
		/// </summary>
		public static void close () {
			InterstitialAd ad = showing;
			showing = null;
			ad.OnAdClosed?.Invoke (ad, EventArgs.Empty);
		}

		public void Destroy () {
			loaded = false;
		}
	}
}
