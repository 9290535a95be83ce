/*
 * Builds the ad networks from remote settings and routes ads, rewarded videos and tracking through
 * them. Awake registers defaults once, reads test mode and the in-house network's JSON, then
 * creates each network whose key has entries and files it under every ad type it lists. A play
 * goes to the first network, in creation order, that reports an ad available. Fullscreen
 * visibility and the single pending rewarded ad are tracked until a network reports back through
 * AdFinished and RewardsReceived.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using UnityEngine;

namespace ELBELIA {
	/// <summary>
	/// Creates the ad networks named by the remote settings and plays placements, rewarded videos
	/// and tracking through them.
	/// Network keys ("am.NetworkRalnolor", ...): space-separated entries "adType:param:param".
	/// Placement keys ("am.Place_" + placeId): "adType key=value key=value".
	/// </summary>
	public class AdsManager : HMSingleton<AdsManager> {
		/// <summary>
		/// Static, so the defaults are registered only once per run, even if Awake runs again.
		/// </summary>
		static bool defaultsSet = false;
		/// <summary>
		/// One shared client; a request past 10 seconds throws and lands in DownloadAndSaveImage's
		/// catch.
		/// </summary>
		static readonly HttpClient httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

		public bool adFullscreenVisible { get; private set; }

		// Folder of the in-house network's pictures.
		public string basePath {
			get {
				// The trailing separator lets callers append a file name directly; CreateDirectory
				// does nothing if the folder exists.
				string path = Path.Combine(Application.persistentDataPath, "hm_images") + Path.DirectorySeparatorChar;
				Directory.CreateDirectory(path);
				return path;
			}
		}

		// Networks by the ad types they were set up with, in creation order.
		private Dictionary<string, List<AdNetwork>> _networks = new Dictionary<string, List<AdNetwork>>();
		private List<AdNetwork> _allNetworks = new List<AdNetwork>();

		/// <summary>
		/// Only one rewarded ad is tracked; a new StartRewardedAd overwrites these three fields.
		/// </summary>
		private string _rewardedPlaceId;
		private bool _rewarded;
		private Action<string, bool> _rewardedCallback;

		void Awake() {
			if( !defaultsSet ) {
				defaultsSet = true;
				RSettings.SetDefault("am.TestMode", false);
				RSettings.SetDefault("am.NetworkRalnolor", "image corner");
				RSettings.SetDefault("am.NetworkUnity", "video:1000000:rewardedVideo tracking");
				RSettings.SetDefault("am.HmSettings", "{}");
				RSettings.SetDefault("am.HmData", "{}");
				RSettings.SetDefault("am.Place_p_alert", "image");
				RSettings.SetDefault("am.Place_p_game_over", "image");
				RSettings.SetDefault("am.Place_p_corner_game_over", "corner");
			}
			// Set before any network is created, since their constructors read it.
			AdNetwork.enableTestMode = RSettings.GetBool("am.TestMode");
			var hmSettings = JsonSerializer.Deserialize<Dictionary<string, string>>(RSettings.GetString("am.HmSettings"));
			var hmData = JsonSerializer.Deserialize<Dictionary<string, List<Dictionary<string, string>>>>(RSettings.GetString("am.HmData"));

			// Creation order here is the priority NetworkWithAd uses when several networks serve
			// one ad type.
			AddNetwork("am.NetworkRalnolor", p => new NetworkRalnolor(hmSettings, hmData, p));
			AddNetwork("am.NetworkUnity", p => new NetworkUnity(p));
			AddNetwork("am.NetworkMopub", p => { var network = new NetworkMopub(); network.Initialize(p); return network; });
			AddNetwork("am.NetworkTapjoy", p => { var network = new NetworkTapjoy(); network.Initialize(p); return network; });
		}

		void AddNetwork(string key, Func<NetworkParams[], AdNetwork> create) {
			string[] entries = RSettings.GetStringsArray(key);
			// A null array means this key yields no network.
			if( entries == null ) {
				return;
			}
			var parameters = new NetworkParams[entries.Length];
			for( int i = 0; i < entries.Length; i ++ ) {
				// "video:1000000:rewardedVideo" gives ad type "video" with parameters "1000000"
				// and "rewardedVideo"; "image" gives an empty parameter array.
				string[] words = entries[i].Split(':');
				parameters[i] = new NetworkParams(words[0], words[1..]);
			}
			AdNetwork network = create(parameters);
			_allNetworks.Add(network);
			// A network listing both video and tracking is added to both lists.
			foreach( var aParams in parameters ) {
				if( !_networks.ContainsKey(aParams.adType) ) {
					_networks[aParams.adType] = new List<AdNetwork>();
				}
				_networks[aParams.adType].Add(network);
			}
		}

		List<AdNetwork> NetworksWith(string adType) {
			// An unknown type gets an empty list, so callers simply loop zero times.
			return (_networks.ContainsKey(adType) ? _networks[adType] : new List<AdNetwork>());
		}

		AdNetwork NetworkWithAd(string placeId, string adType, bool incrementRuns) {
			foreach( var network in NetworksWith(adType) ) {
				if( network.IsAdAvailable(placeId, adType, incrementRuns) ) {
					return network;
				}
			}
			return null;
		}

		bool PlayAd(string placeId, string adType, Dictionary<string, string> parameters, bool incrementRuns) {
			AdNetwork network = NetworkWithAd(placeId, adType, incrementRuns);
			if( network == null ) {
				return false;
			}
			// Set before playing: a network may finish the ad inside PlayAd.
			bool fullscreen = (adType == "image" || adType == "video");
			if( fullscreen ) {
				adFullscreenVisible = true;
			}
			if( network.PlayAd(placeId, adType, parameters) ) {
				return true;
			}
			// Cleared again when the network declines to play.
			if( fullscreen ) {
				adFullscreenVisible = false;
			}
			return false;
		}

		public bool StartAdAtPlace(string placeId) {
			string[] words = RSettings.GetStringsArray("am.Place_" + placeId);
			if( words == null ) {
				return false;
			}
			var parameters = new Dictionary<string, string>();
			for( int i = 1; i < words.Length; i ++ ) {
				// "video reward=gems" yields {"reward": "gems"}; the limit of 2 keeps any later
				// '=' in the value, and a repeated key keeps its last value.
				string[] pair = words[i].Split('=', 2);
				parameters[pair[0]] = pair[1];
			}
			// Only placements pass incrementRuns as true; banners and rewarded videos pass false.
			return PlayAd(placeId, words[0], parameters, true);
		}

		public void ShowBanner() {
			PlayAd("p_banner", "banner", null, false);
		}

		public void CancelAllAds() {
			foreach( var network in _allNetworks ) {
				network.CancelAds();
			}
		}

		public bool IsRewardedAdAvailable(string placeId) {
			return (NetworkWithAd(placeId, "video", false) != null);
		}

		public void StartRewardedAd(string placeId, Action<string, bool> callback) {
			// Stored before PlayAd because a network may call AdFinished during it, which reads
			// these fields.
			_rewardedPlaceId = placeId;
			_rewarded = false;
			_rewardedCallback = callback;
			if( !PlayAd(placeId, "video", null, false) ) {
				// Cleared so a later AdFinished for this place does not invoke the callback a
				// second time.
				_rewardedPlaceId = null;
				callback(placeId, false);
			}
		}

		internal void RewardsReceived(string placeId) {
			// Rewards from any other placement are ignored.
			if( placeId == _rewardedPlaceId ) {
				_rewarded = true;
			}
		}

		internal void AdFinished(string placeId) {
			adFullscreenVisible = false;
			if( placeId == _rewardedPlaceId ) {
				_rewardedPlaceId = null;
				// The reward counts only if RewardsReceived arrived before this; a later reward is
				// lost.
				_rewardedCallback(placeId, _rewarded);
			}
		}

		public void TrackEvent(string key, Dictionary<string, object> parameters, AnalyticsNetwork network) {
			// ForAnalytics, the only value, reaches every network set up for tracking.
			foreach( var aNetwork in NetworksWith("tracking") ) {
				aNetwork.TrackEvent(key, parameters);
			}
		}

		public void TrackPurchase(string productId, float revenue, string currencyCode) {
			// Every tracking network gets the purchase; their return values are ignored.
			foreach( var aNetwork in NetworksWith("tracking") ) {
				aNetwork.TrackPurchase(productId, revenue, currencyCode);
			}
		}

		// Synchronous, so the picture is on disk when this returns.
		public void DownloadAndSaveImage(string imageBase, string imagePic) {
			try {
				// Blocks until the download ends; the file is saved under the same name it had on
				// the server.
				byte[] bytes = httpClient.GetByteArrayAsync(imageBase + imagePic).GetAwaiter().GetResult();
				File.WriteAllBytes(basePath + imagePic, bytes);
				Log.Green("AdsManager: saved " + imagePic);
			} catch( Exception e ) {
				Log.Red("AdsManager: download of " + imageBase + imagePic + " failed: " + e.Message);
			}
		}
	}
}
