/*
 * Wraps Unity Ads for rewarded video and Unity Analytics for purchase and event tracking.
 * InitVideo stores the game ID and placement list and starts the SDK. IsAdAvailable finds a ready
 * placement and leaves placementIndex on it; PlayAd shows that placement and rotates the index.
 * OnVideoFinished then reports reward and completion for the place saved in startedPlaceId.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;

namespace ELBELIA {
	public class NetworkUnity : AdNetwork {
		public string _gameId;
		private string[] _placements;
		/// <summary>
		/// -1 or an index past the list means the default placement.
		/// </summary>
		private int placementIndex = 0;
		/// <summary>
		/// Set only once Initialize is called, so a call that stopped on an unsupported platform or
		/// an empty ID runs again next time.
		/// </summary>
		private bool configured = false;

		public NetworkUnity(NetworkParams[] parameters) : base(parameters) {
		}

		public override void InitVideo(string[] parameters) {
			if (configured) {
				return;
			}
			// parameters must hold at least the game ID; any further entries become placement IDs,
			// possibly none.
			_gameId = parameters[0];
			DebugLog("Init Video with gameId: " + _gameId);
			_placements = new string[parameters.Length-1];
			for( int i = 0; i < _placements.Length; i ++ ) {
				_placements[i] = parameters[i+1];
			}
			// Validate not Null and return if null
			if (string.IsNullOrEmpty (_gameId)) {
				DebugLog ("Failed to initialize Unity Ads. Game ID is null or empty.");
				return;
			}

			// Check if we have an available platform and the Ad has not been Initialized. Then Initialize and Set Configured
			if (!Advertisement.isSupported) {
				DebugLog ("Unable to initialize Unity Ads. Platform not supported.");
			}
			else if (Advertisement.isInitialized) {
				DebugLog ("Unity Ads is already initialized.");
			}
			else {
				DebugLog ("Unity: Initialize Unity Ads using Game ID " + _gameId + " with Test Mode " + (enableTestMode ? "enabled" : "disabled"));
				Advertisement.Initialize (_gameId, enableTestMode);
				configured = true;
			}
		}

		public override bool IsAdAvailable(string placeId, string adType, bool incrementRuns=false) {
			// Only "video" is handled; other ad types report unavailable.
			if(!Advertisement.isInitialized || _placements == null) {
				return false;
			}

			bool adAvailable = false;
			switch( adType ) {
			case "video":
				// Tries each placement plus the default one (index -1, or 0 with no placements), so up
				// to Length+1 checks. The index stays on the ready placement for PlayAd to use.
				for( int i = 0; i <= _placements.Length; i ++ ) {
					adAvailable = (placementIndex < 0 || placementIndex >= _placements.Length ? Advertisement.IsReady () : Advertisement.IsReady(_placements[placementIndex]));
					if( !adAvailable ) {
						placementIndex++;
						if( placementIndex >= _placements.Length ) {
							placementIndex = -1;
						}
					} else {
						break;
					}
				}
				if( !adAvailable ) {
					DebugLog ("Video is NOT available");
				} else {
					DebugLog ("Video is available");
				}
				break;
			}
			return adAvailable;
		}

		public override bool PlayAd(string placeId, string adType, Dictionary<string, string> parameters = null) {
			bool played = false;
			switch( adType ) {
			case "video":
				// The availability check moves placementIndex onto a ready placement, which is the
				// one shown below.
				if( IsAdAvailable(placeId, adType) && _placements != null ) {
					DebugLog ("Play Video");
					played = true;
					startedPlaceId = placeId;
					ShowOptions showOptions = new ShowOptions ();
					showOptions.resultCallback = OnVideoFinished;
					if( placementIndex < 0 || placementIndex >= _placements.Length ) {
						Advertisement.Show (showOptions);
					} else {
						Advertisement.Show (_placements[placementIndex], showOptions);
					}
					// Rotates to the next placement, wrapping to 0 rather than -1; e.g. with two
					// placements, showing index 1 leaves 0.
					placementIndex ++;
					if( placementIndex >= _placements.Length ) {
						placementIndex = 0;
					}
				} else {
					DebugLog ("Can't Play Video, Not Available");
				}
				break;
			}
			return played;
		}

		void OnVideoFinished(ShowResult result) {
			switch (result) {
			case ShowResult.Finished:
				DebugLog ("Video completed.");
				break;
			case ShowResult.Skipped:
				DebugLog ("Video was skipped.");
				break;
			case ShowResult.Failed:
				DebugLog ("Video failed to show.");
				break;
			}
			// Reward goes only to a finished view; skipped and failed views still end the ad for
			// the place.
			if (startedPlaceId != null) {
				if (result == ShowResult.Finished) {
					RewardsReceived(startedPlaceId);
				}
				AdFinished(startedPlaceId);
			}
		}

		public override void InitTracking(string[] parameters) {
			if (parameters != null && parameters.Length > 0) {
				// Without a parameter the multiplier keeps its prior value.
				_revenueMultiplier = float.Parse(parameters[0], CultureInfo.InvariantCulture);
			}
			DebugLog ("Init Tracking, revenue multiplier: " + _revenueMultiplier);
			Analytics.enabled = true;
		}

		public override bool TrackPurchase(string productId, float revenue, string currencyCode) {
			if (!Analytics.enabled) {
				return false;
			}
			DebugLog ("Track purchase: " + productId + ", revenue: " + revenue + " " + currencyCode);
			// Reported revenue is scaled, e.g. 0.99 with multiplier 0.7 is sent as about 0.693.
			Analytics.Transaction (productId, (decimal)(revenue * _revenueMultiplier), currencyCode);
			return true;
		}

		public override bool TrackEvent(string eventKey, Dictionary<string, object> dic = null) {
			if (!Analytics.enabled) {
				return false;
			}
			DebugLog ("Track event: " + eventKey);
			if (dic == null) {
				Analytics.CustomEvent (eventKey);
			} else {
				Analytics.CustomEvent (eventKey, dic);
			}
			return true;
		}
	}
}
