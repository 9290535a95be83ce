/*
 * Serves the app's own image and corner promotions from downloaded item data, choosing per place
 * which item to show and keeping its counters in PlayerPrefs. HasHmItemToShow is the shared
 * selector used by availability checks, prefetching and display. It filters items by place, app
 * version, show cap, run counts and file presence, then orders them by priority and spends a
 * per-item chance quota. ShowHmItem displays the pick through HMImageController, records it in
 * hmItems and bumps its counters. HmItemClosed later drops it from hmItems and applies the item's
 * click or close action, which may open a link, chain another image, or disable or defer the item.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Globalization;
using System.IO;

namespace ELBELIA {
	public class NetworkRalnolor : AdNetwork {
		/// <summary>
		/// Item lists keyed by ad type, read here as "image" and "corner"; each item is a string
		/// map with keys such as hmItemId, pic, base, action, chance and priority.
		/// </summary>
		private Dictionary<string, List<Dictionary<string, string>>> _hmData;
		/// <summary>
		/// Network-wide settings; affTkn, cmpTkn, disable and delay here serve as fallbacks when an
		/// item lacks its own, and c_time sets the corner display time.
		/// </summary>
		private Dictionary<string, string> _hmSettings;

		/// <summary>
		/// Controllers on screen now. HasHmItemToShow skips any item whose data one of them holds,
		/// and HmItemClosed removes the entry.
		/// </summary>
		private List<HMImageController> hmItems = new List<HMImageController>(5);

		public NetworkRalnolor(Dictionary<string, string> hmSettings,
			Dictionary<string, List<Dictionary<string, string>>> hmData, NetworkParams[] parameters)
		{
			_hmSettings = hmSettings;
			_hmData = hmData;
			// Only a reset setting that parses to exactly 1 triggers the reset; a non-numeric
			// value makes int.Parse throw FormatException.
			if( _hmSettings.ContainsKey("reset") && int.Parse(_hmSettings["reset"]) == 1 ) {
				ResetAllSettings();
			}

			Initialize(parameters);
		}

		public override string LogsColor() {
			return "magenta";
		}

		public override void InitImage(string[] parameters) {
			if( !_hmData.ContainsKey("image") || _hmData["image"].Count == 0 ) {
				return;
			}
			// Prefetches, for each of these four places, the item that would be chosen now,
			// without requiring its file to exist yet; an item chosen for several places is kept
			// once, compared by reference.
			string[] initPlaceIds = new string[]{"p_game_over", "p_startup", "p_return_main", "p_alert"};
			var newList = new List<Dictionary<string, string>>(initPlaceIds.Length);
			foreach( string placeId in initPlaceIds ) {
				// This lookup can zero the stored chance counters when every candidate has spent
				// its quota, so prefetching also changes the rotation state.
				var aDic = HasHmItemToShow("image", placeId, false);
				if( aDic != null && !newList.Contains(aDic) ) {
					newList.Add(aDic);
				}
			}
			DownloadImages(newList);
		}

		public override void InitCorner(string[] parameters) {
			if( !_hmData.ContainsKey("corner") || _hmData["corner"].Count == 0 ) {
				return;
			}
			// Every corner image is fetched, not only those currently eligible.
			DownloadImages(_hmData["corner"]);
		}

		public override bool IsAdAvailable(string placeId, string adType, bool incrementRuns=false) {
			// With incrementRuns the place's run counter grows by one even when nothing is
			// available; these runs gate the runs and delay rules.
			return (HasHmItemToShow(adType, placeId, true, incrementRuns) != null);
		}

		public override bool PlayAd(string placeId, string adType, Dictionary<string, string> parameters = null) {
			DebugLog("PlayAd: " + adType);
			return ShowHmItem(adType, placeId, parameters);
		}

		public override void CancelAds() {
			// Walks from the end so that, if closing a controller removes it from hmItems through
			// HmItemClosed, no entry is skipped.
			for( int i = hmItems.Count-1; i >= 0; i-- ) {
				var aController = hmItems[i];
				aController.BtnClosePressed();
			}
		}

		void ResetAllSettings() {

		}

		/// <summary>
		/// Single-item form of DownloadImages: skips an item lacking base or pic and requests a
		/// download only when basePath + pic is not on disk yet.
		/// </summary>
		void DownloadImage(Dictionary<string, string> imageData) {
			string imageBase = (imageData.ContainsKey("base") ? imageData["base"] : null);
			string imagePic = (imageData.ContainsKey("pic") ? imageData["pic"] : null);
			if( imagePic == null || imageBase == null ) {
				return;
			}
			string hmItemBasePath = AdsManager.Instance.basePath + imagePic;
			if( !File.Exists(hmItemBasePath) ) {
				AdsManager.Instance.DownloadAndSaveImage(imageBase, imagePic);
			}
		}

		void DownloadImages(List<Dictionary<string, string>> imagesList) {
			// Paths already requested in this call are tracked so that several items sharing one
			// pic start only one download.
			var picsToDownload = new List<string>(imagesList.Count);
			foreach( Dictionary<string, string> imageData in imagesList ) {
				string imageBase = (imageData.ContainsKey("base") ? imageData["base"] : null);
				string imagePic = (imageData.ContainsKey("pic") ? imageData["pic"] : null);
				if( imagePic == null || imageBase == null ) {
					continue;
				}
				string hmItemBasePath = AdsManager.Instance.basePath + imagePic;
				if( picsToDownload.Contains(hmItemBasePath) ) {
					continue;
				}
				if( File.Exists(hmItemBasePath) ) {
					continue;
				}
				picsToDownload.Add(hmItemBasePath);
				AdsManager.Instance.DownloadAndSaveImage(imageBase, imagePic);
			}
		}

		/// <summary>
		/// Matches str against the tokens in order: the first token naming str decides, "-x"
		/// rejecting and "x" or "+x" accepting. With no matching token, str passes only if the list
		/// has no accepting tokens. Example: for "-p_alert p_startup", p_alert fails, p_startup
		/// passes and p_game_over fails; for "-p_alert" alone, p_game_over passes.
		/// </summary>
		bool FitPlusMinus(string str, string[] pmArray) {
			bool hasPlus = false;
			foreach( var aPm in pmArray ) {
				if( aPm[0] == '-' ) {
					var subStr = aPm.Substring(1, aPm.Length-1);
					if( subStr == str ) {
						return false;
					}
				} else {
					hasPlus = true;
					var subStr = (aPm[0] == '+' ? aPm.Substring(1, aPm.Length-1) : aPm);
					if( subStr == str ) {
						return true;
					}
				}
			}
			return !hasPlus;
		}

		/// <summary>
		/// Returns the item to show next for adType at placeId, or null. Items pass a chain of
		/// filters, survivors are sorted by priority, then one is picked by chance quota. Null
		/// comes from a missing list, no survivors, or any item lacking hmItemId, pic or action,
		/// which ends the whole lookup rather than skipping that item.
		/// </summary>
		Dictionary<string, string> HasHmItemToShow(string adType, string placeId, bool checkFile=true, bool incrementRuns=false) {
			if( incrementRuns ) {
				// One counter per place, raised by IsAdAvailable calls with incrementRuns; item
				// run thresholds are compared against it.
				var happyImageRuns = PlayerPrefs.GetInt("am.kAdsSettingsHappyImageRuns_" + placeId);
				happyImageRuns ++;
				PlayerPrefs.SetInt("am.kAdsSettingsHappyImageRuns_" + placeId, happyImageRuns);
			}

			if (!_hmData.ContainsKey(adType)) {
				return null;
			}
			var adDataArray = _hmData[adType];
			if (adDataArray == null) {
				return null;
			}

			var appVersion = Application.version;

			var items = new List<Dictionary<string, string>>(adDataArray.Count);
			foreach (var aData in adDataArray) {
				string hmItemId = (aData.ContainsKey("hmItemId") ? aData["hmItemId"] : null);
				string imagePic = (aData.ContainsKey("pic") ? aData["pic"] : null);
				if( imagePic == null || hmItemId == null || !aData.ContainsKey("action") ) {
					return null;
				}
				bool isShown = false;
				// Items already on screen are matched by reference and skipped; ShowHmItem relies
				// on this to find the following candidate.
				foreach( var aItem in hmItems ) {
					if( aItem.imageData == aData ) {
						DebugLog("hmItems.Contains: " + hmItemId);
						isShown = true;
						break;
					}
				}
				if( isShown ) {
					continue;
				}

				if( aData.ContainsKey("places") ) {
					string[] placesArray = aData["places"].Split(' ');
					if( !FitPlusMinus(placeId, placesArray) ) {
						DebugLog("placeId do not FitPlusMinus: " + placeId);
						continue;
					}
				}

				// Matched against Application.version as a whole string, so "+1.2" does not cover
				// 1.2.1.
				if( aData.ContainsKey("version") ) {
					string[] versionArray = aData["version"].Split(' ');
					if( !FitPlusMinus(appVersion, versionArray) ) {
						DebugLog("version do not FitPlusMinus: " + appVersion);
						continue;
					}
				}

				// A max of 0 or none means no cap on total shows.
				int imageMax = (aData.ContainsKey("max") ? int.Parse(aData["max"]) : 0);
				if( imageMax > 0 ) {
					var savedShows = PlayerPrefs.GetInt("am.kAdsSettingsHappyItemShows_" + hmItemId);
					if( savedShows >= imageMax ) {
						DebugLog("shows >= imageMax: " + savedShows + " " + imageMax);
						continue;
					}
				} 

				// A missing chance counts as 0, which excludes the item.
				string imageChance = (aData.ContainsKey("chance") ? aData["chance"] : "0");
				int imageChanceValue = int.Parse(imageChance);
				if( imageChanceValue <= 0 ) {
					DebugLog("imageChanceValue <= 0: " + imageChanceValue);
					continue;
				}

				// The item's own run mark shares the key prefix with place counters. -1 marks it
				// disabled; a value above the place's runs defers it, e.g. a mark of 13 with place
				// runs at 10 waits three more counted runs.
				int happyItemRuns = PlayerPrefs.GetInt("am.kAdsSettingsHappyImageRuns_" + placeId);
				int savedRuns = PlayerPrefs.GetInt("am.kAdsSettingsHappyImageRuns_" + hmItemId);
				if( savedRuns < 0 || savedRuns > happyItemRuns ) {
					DebugLog("savedRuns < 0 || savedRuns > happyItemRuns: " + savedRuns + " " + happyItemRuns);
					continue;
				}

				// runs is the minimum place run count before the item can appear.
				int imageRuns = (aData.ContainsKey("runs") ? int.Parse(aData["runs"]) : 0);
				if( imageRuns > happyItemRuns ) {
					DebugLog("runs > happyItemRuns: " + imageRuns + " " + happyItemRuns);
					continue;
				}

				// Prefetch callers pass false so items whose image is still missing can be chosen
				// for download.
				if( checkFile ) {
					string hmItemBasePath = AdsManager.Instance.basePath + imagePic;
					if( !File.Exists(hmItemBasePath) ) {
						DebugLog("File is not Exists " + hmItemBasePath);
						continue;
					}
				}

				// Inserts in descending priority; on a tie a coin flip places it before the equal
				// item, so equal priorities end in random order. Example: with priorities [2, 1]
				// and a new 1, it lands before the old 1 or last, each half the time.
				int imagePriority = (aData.ContainsKey("priority") ? int.Parse(aData["priority"]) : 0);

				bool isAdded = false;
				for( int i = 0; i < items.Count; i ++ ) {
					int aPriority = (items[i].ContainsKey("priority") ? int.Parse(items[i]["priority"]) : 0);
					if( imagePriority > aPriority || (imagePriority == aPriority && UnityEngine.Random.value < 0.5f) ) {
						items.Insert(i, aData);
						isAdded = true;
						break;
					}
				}
				if( !isAdded ) {
					items.Add(aData);
				}
			}

			if( items.Count == 0 ) {
				return null;
			}

			// Chance is a per-round quota: the first candidate whose count this round is below its
			// chance wins. When all are spent, the second pass zeroes every candidate's count and
			// returns the first, since each has chance above 0. Example: A (chance 2) ahead of B
			// (chance 1) yields A, A, B, then a reset and A again.
			for( int loop = 0; loop < 2; loop ++ ) {
				if( loop == 1 ) {					
					foreach (var aData in items) {
						PlayerPrefs.SetInt("am.kAdsSettingsHappyItemChance_" + aData["hmItemId"], 0);
					}
				}
				foreach( var aData in items ) {
					int imageChanceValue = (aData.ContainsKey("chance") ? int.Parse(aData["chance"]) : 0);
					int savedChance = PlayerPrefs.GetInt("am.kAdsSettingsHappyItemChance_" + aData["hmItemId"]);
					if( savedChance >= imageChanceValue ) {
						DebugLog("savedChance >= imageChance " + savedChance + " " + imageChanceValue);
						continue;
					}
					return aData;
				}
			}

			return null;
		}

		bool ShowHmItem(string adType, string placeId, Dictionary<string, string> parameters = null) {
			DebugLog("ShowHmItem: " + adType + " " + placeId);
			// incrementRuns is false here because run counting belongs to IsAdAvailable.
			var data = HasHmItemToShow(adType, placeId, true, false);
			if( data == null ) {
				return false;
			}
				
			string hmItemBasePath = AdsManager.Instance.basePath + data["pic"];
			HMImageController imageController = null;
			if( adType == "image" ) {
				imageController = HMImageController.ShowImage(hmItemBasePath);
			} else if( adType == "corner" ) {
				// The corner branch reads parameters directly, so corner calls need a non-null
				// dictionary. Offset is "x,y" with dot decimals; a single value leaves the offset
				// at zero.
				int cornerPosition = (parameters.ContainsKey("am.kAdsSettingsPlacePosition") ? int.Parse(parameters["am.kAdsSettingsPlacePosition"]) : 0);
				int cornerAnimation = (parameters.ContainsKey("am.kAdsSettingsPlaceAnimation") ? int.Parse(parameters["am.kAdsSettingsPlaceAnimation"]) : 0);

				Vector2 offset = Vector2.zero;
				if( parameters.ContainsKey("am.kAdsSettingsPlaceOffset") ) {
					string[] offsetArray = parameters["am.kAdsSettingsPlaceOffset"].Split(',');
					if( offsetArray.Length > 1 ) {
						offset.x = float.Parse(offsetArray[0], CultureInfo.InvariantCulture);
						offset.y = float.Parse(offsetArray[1], CultureInfo.InvariantCulture);
					}
				}

				// Without c_time, -1 is passed as the display time.
				float displayTime = (_hmSettings.ContainsKey("c_time") ? float.Parse(_hmSettings["c_time"], CultureInfo.InvariantCulture) : -1);

				imageController = HMImageController.ShowCorner(hmItemBasePath, cornerPosition, cornerAnimation, offset, displayTime);
			}

			if( imageController != null ) {
				// Registered before the next lookup below, so that lookup skips this item.
				hmItems.Add(imageController);
				imageController.imageData = data;
				imageController.placeId = placeId;
				imageController.imageClosedCallback = HmItemClosed;

				// Chance counts shows within the current round; shows is the lifetime total
				// compared with max.
				string chanceKey = "am.kAdsSettingsHappyItemChance_" + data["hmItemId"];
				int savedChance = PlayerPrefs.GetInt(chanceKey) + 1;
				PlayerPrefs.SetInt(chanceKey, savedChance);
				string showsKey = "am.kAdsSettingsHappyItemShows_" + data["hmItemId"];
				int savedShows = PlayerPrefs.GetInt(showsKey) + 1;
				PlayerPrefs.SetInt(showsKey, savedShows);

				// Looks up the item that would follow and prefetches its image, plus the image its
				// action links to when the action is image:ID. Like any lookup, this may reset
				// chance counters.
				var actionData = HasHmItemToShow(adType, placeId, false);
				string[] actionArray = null;
				if( actionData != null ) {
					DownloadImage(actionData);
					actionArray = (actionData.ContainsKey("action") ? actionData["action"].Split(':') : null);
				}
				if (actionArray != null && actionArray.Length > 1) {
					if (actionArray[0] == "image") {
						// Rejoins the remainder so IDs containing colons survive the split, e.g.
						// image:a:b gives a:b.
						string id = string.Join(":", actionArray, 1, actionArray.Length-1);	
						List<Dictionary<string, string>> imageDataArray = (_hmData.ContainsKey("image") ? _hmData["image"] : null);
						if( imageDataArray != null ) {
							foreach (var aData in imageDataArray) {
								string imageId = (aData.ContainsKey("hmItemId") ? aData["hmItemId"] : null);
								if (id == imageId ) {
									DownloadImage(aData);
									break;
								}
							}
						}
					}
				}

				return true;
			}
			return false;
		}

		void HmItemClosed(HMImageController imageController, bool clicked) {
			DebugLog("HmItemClosed: " + clicked);
			// Only full images report the place as finished; corners close without it.
			if( !imageController.isCorner ) {
				AdFinished(imageController.placeId);
			}
			hmItems.Remove(imageController);

			string action = null;
			string actionId = null;
			// A click runs the action value split into name and argument; a plain close runs the
			// item's close value, taken whole with no argument.
			if( clicked ) {
				string[] actionArray = imageController.imageData["action"].Split(':');
				action = actionArray[0];
				if( actionArray.Length > 1 ) {
					actionId = string.Join(":", actionArray, 1, actionArray.Length-1);
				}
			} else {
				action = (imageController.imageData.ContainsKey("close") ? imageController.imageData["close"] : null);
			}

			string hmItemId = imageController.imageData["hmItemId"];
			if( action != null ) {
				if( action == "close" ) {
					return;
				}

				if( action == "disable" ) {
					// A -1 run mark makes HasHmItemToShow skip the item from now on.
					PlayerPrefs.SetInt("am.kAdsSettingsHappyImageRuns_" + hmItemId, -1);
					return;
				}

				if( action == "delay" ) {
					// Defers the item by delayTime place runs, 3 with no argument; e.g. place runs
					// at 10 and delay:5 make it eligible again at 15.
					int delayTime = (string.IsNullOrEmpty(actionId) ? 3 : int.Parse(actionId));
					int savedRuns = PlayerPrefs.GetInt("am.kAdsSettingsHappyImageRuns_" + imageController.placeId);
					PlayerPrefs.SetInt("am.kAdsSettingsHappyImageRuns_" + hmItemId, savedRuns + delayTime);
					return;
				}

				bool do_action = false;

				if( action == "url" && !string.IsNullOrEmpty(actionId) ) {
					DebugLog("Open url: " + actionId);
					// Adds the at and ct parameters unless the URL has them, preferring the item's
					// token over the settings' one; both are appended with "&", so the URL should
					// already carry a query.
					if( !actionId.Contains("&at=") ) {
						string at = null;
						if( imageController.imageData.ContainsKey("affTkn") ) {
							at = imageController.imageData["affTkn"];
						} else if( _hmSettings.ContainsKey("affTkn") ) {
							at = _hmSettings["affTkn"];
						}
						if( at != null ) {
							actionId = actionId + "&at=" + at;
						}
					}
					if( !actionId.Contains("&ct=") ) {
						string ct = null;
						if( imageController.imageData.ContainsKey("cmpTkn") ) {
							ct = imageController.imageData["cmpTkn"];
						} else if( _hmSettings.ContainsKey("cmpTkn") ) {
							ct = _hmSettings["cmpTkn"];
						}
						if( ct != null ) {
							actionId = actionId + "&ct=" + ct;
						}
					}
					Application.OpenURL(actionId);
					do_action = true;
				} else if( action == "message" && !string.IsNullOrEmpty(actionId) ) {
					do_action = true;
				} else if( action == "image" && !string.IsNullOrEmpty(actionId) ) {
					// Shows the linked image item directly, bypassing the HasHmItemToShow filters
					// and counters; its close comes back to this method.
					List<Dictionary<string, string>> imageDataArray = (_hmData.ContainsKey("image") ? _hmData["image"] : null);
					if( imageDataArray != null ) {
						foreach (var aData in imageDataArray) {
							string imageId = (aData.ContainsKey("hmItemId") ? aData["hmItemId"] : null);
							if (actionId == imageId) {
								string hmItemBasePath = AdsManager.Instance.basePath + aData["pic"];
								var newController = HMImageController.ShowImage(hmItemBasePath);
								if( newController != null ) {
									newController.imageData = aData;
									newController.placeId = imageController.placeId;
									newController.imageClosedCallback = HmItemClosed;
								}
								break;
							}
						}
					}
					do_action = true;
				} else if( action == "place" && !string.IsNullOrEmpty(actionId) ) {
					AdsManager.Instance.StartAdAtPlace(actionId);
					do_action = true;
				}

				// After a performed action the item is disabled when disable is 1 (item value
				// first, else settings); otherwise it is deferred by a positive delay in place
				// runs.
				if( do_action ) {
					bool disable = false;
					if( imageController.imageData.ContainsKey("disable") ) {
						disable = (int.Parse(imageController.imageData["disable"]) == 1);
					} else if( _hmSettings.ContainsKey("disable") ) {
						disable = (int.Parse(_hmSettings["disable"]) == 1);
					}
					if( disable ) {
						PlayerPrefs.SetInt("am.kAdsSettingsHappyImageRuns_" + hmItemId, -1);
					} else {
						int delay = 0;
						if( imageController.imageData.ContainsKey("delay") ) {
							delay = int.Parse(imageController.imageData["delay"]);
						} else if( _hmSettings.ContainsKey("delay") ) {
							delay = int.Parse(_hmSettings["delay"]);
						}
						if( delay > 0 ) {
							int savedRuns = PlayerPrefs.GetInt("am.kAdsSettingsHappyImageRuns_" + imageController.placeId);
							PlayerPrefs.SetInt("am.kAdsSettingsHappyImageRuns_" + hmItemId, savedRuns + delay);
						}
					}
				}
			}
		}
	}
}
