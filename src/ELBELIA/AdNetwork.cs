using System.Collections.Generic;
using UnityEngine;

namespace ELBELIA {
	/// <summary>
	/// Base of the ad networks: hands each parameter set to its Init method by ad type and reports
	/// finished ads and rewards back to AdsManager. Every ad type is unavailable here.
	/// </summary>
	public class AdNetwork {
		// Static because networks read it from their constructors (NetworkUnity in InitVideo);
		// AdsManager sets it from its settings before it creates them.
		public static bool enableTestMode = false;

		protected string startedPlaceId;
		protected float _revenueMultiplier = 1f;

		public AdNetwork() {
		}

		public AdNetwork(NetworkParams[] parameters) {
			Initialize(parameters);
		}

		public void Initialize(NetworkParams[] parameters) {
			foreach( var aParams in parameters ) {
				switch( aParams.adType ) {
				case "video":
					InitVideo(aParams.parameters);
					break;
				case "image":
					InitImage(aParams.parameters);
					break;
				case "corner":
					InitCorner(aParams.parameters);
					break;
				case "tracking":
					InitTracking(aParams.parameters);
					break;
				}
			}
		}

		public virtual string LogsColor() {
			return "white";
		}

		public virtual void InitVideo(string[] parameters) {
		}

		public virtual void InitImage(string[] parameters) {
		}

		public virtual void InitCorner(string[] parameters) {
		}

		public virtual void InitTracking(string[] parameters) {
		}

		public virtual bool IsAdAvailable(string placeId, string adType, bool incrementRuns=false) {
			return false;
		}

		public virtual bool PlayAd(string placeId, string adType, Dictionary<string, string> parameters = null) {
			return false;
		}

		public virtual void CancelAds() {
		}

		public virtual bool TrackPurchase(string productId, float revenue, string currencyCode) {
			return false;
		}

		public virtual bool TrackEvent(string eventKey, Dictionary<string, object> dic = null) {
			return false;
		}

		public void DebugLog(string message) {
			Debug.Log("<color=" + LogsColor() + ">" + GetType().Name + ": " + message + "</color>");
		}

		protected void AdFinished(string placeId) {
			AdsManager.Instance.AdFinished(placeId);
		}

		protected void RewardsReceived(string placeId) {
			AdsManager.Instance.RewardsReceived(placeId);
		}
	}
}
