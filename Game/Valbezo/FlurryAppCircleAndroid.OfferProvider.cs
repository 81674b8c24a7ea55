/*
 * Android half of an offer-wall provider that talks JSON-RPC over HTTP to a rewards server to
 * create a profile, look up rewards and acknowledge them, and sends show, cache and availability
 * queries to a Java plugin. OfferInitialize must run first. It loads a stored id and token, or
 * asks for a new profile whose reply NewProfileTreatment saves, and only then is
 * isInitializedSuccessfully set. Every server call builds a body with GetJsonRequest and runs
 * GetRequest as a coroutine on the manager component, which hands the parsed result to a treatment
 * method. The isAlreadyChecking flag and the static listener tie CheckOfferwallCoins,
 * RewardTreatment and SpendCoins together: a nonzero reward keeps the flag set until SpendCoins
 * acknowledges it.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using Valbezo;
using UnityEngine;
using Valbezo.Game;
namespace Valbezo
{
	public partial class FlurryAppCircleAndroid : IAdsOfferProvider
	{
		#region implemented abstract members of IAdsOfferProvider
		/// <summary>
		/// Placeholders until OfferInitialize overwrites both from stored settings. An empty id or
		/// token there starts profile creation.
		/// </summary>
		public string _flurryUserID = "0";
		public string _flurryUserToken = "0";		
		string _url = "https://offers.example/service/json/";
		bool isInitializedSuccessfully = false;
		bool isAlreadyChecking = false;
		/// <summary>
		/// Static, so it holds one pending reward listener shared by all instances. Each new check
		/// replaces it, and whichever path answers it sets it back to null so it fires only once.
		/// </summary>
		private static Action<OfferData> _currentOfferwallCoinsReceived = null;

		public void OfferInitialize ()
		{
			UserSettings.Instance.GetStoredValue(EEnvDict.Player, "flurryUserID", out _flurryUserID);
			UserSettings.Instance.GetStoredValue(EEnvDict.Player, "flurryUserToken", out _flurryUserToken);

			// Either value empty means there is no profile yet. isInitializedSuccessfully stays
			// false until NewProfileTreatment gets an id and token back.
			if (_flurryUserID.Length == 0 || _flurryUserToken.Length == 0)
			{
				Debug.Log("[GetRewardFromServer] Need to create a profile on website");
				
				Dictionary<string, object> custom = new Dictionary<string, object>();
				custom["id"] = string.Empty;
				custom["token"] = string.Empty;
				custom["os"] = "ANDROID";
				// createProfile sends empty credentials and no params.
				string jsonString = GetJsonRequest("createProfile",
				                                   new Dictionary<string, object>(),
				                                   custom);
				_gameObject.GetComponent<ValbezoFlurryAppCircleAndroidManager>().StartCoroutine(GetRequest(jsonString, 
				                                                     NewProfileTreatment));
			}
			else
			{
				Debug.Log("[OfferInitialize] ID: " + _flurryUserID);
				// With stored credentials the provider is ready at once, and the Java side is
				// given the id for its cookies.
				isInitializedSuccessfully = true;
				if (_javaInstance != null)
				{
					Debug.Log("[Flurry] JNI call initializeCookies");
					_javaInstance.Call("initializeCookies", new object[] { _flurryUserID });
				}	
			}
		}
		public void ShowOfferwall(Action<bool> completionAction)
		{
			Debug.LogWarning("Not implemented, will showOffer");
			ShowOffer(completionAction);
		}

		public void CheckOfferwallCoins(Action<OfferData> completionAction)
		{
			// Only one reward lookup or pending acknowledgement runs at a time. A rejected caller
			// gets a zero reward with a message instead of waiting.
			if (isAlreadyChecking)
			{
				Debug.LogWarning("[CheckOfferwallCoins] Another check is already in progress, aborting this one");
				if (completionAction != null)
				{
					completionAction(new OfferData(0 , "already checking", this, "") );
				}
				return;
			}
			  
			if (isInitializedSuccessfully)
			{
				// The listener is stored before the credential check. In the not-ready branch it
				// is answered directly and also left in place.
				_currentOfferwallCoinsReceived = completionAction;
				if (_flurryUserID.Length == 0 || _flurryUserToken.Length == 0)
				{
					Debug.LogError("[CheckOfferwallCoins] Can't CheckOfferwallCoins since it's not yet initialized ");
					if (completionAction != null)
					{
						completionAction(new OfferData(0 , "not ready", this, "error") );
					}
					return;
				}

				Dictionary<string, object> methodArgs = new Dictionary<string, object>();
				Dictionary<string, object> custom = new Dictionary<string, object>();
				custom["id"] = _flurryUserID;
				custom["token"] = _flurryUserToken;
				custom["os"] = "ANDROID";
				string jsonString = GetJsonRequest("getMyRewards",
				                                   methodArgs,
				                                   custom);
				_gameObject.GetComponent<ValbezoFlurryAppCircleAndroidManager>().StartCoroutine(GetRequest(jsonString, 
				                                                     RewardTreatment));
				// StartCoroutine runs GetRequest up to its first yield before returning, so the
				// flag is raised while the request is in flight, and GetRequest clears it when the
				// reply arrives. Without a listener no flag is set.
				if (completionAction != null)
				{
					isAlreadyChecking = true;
				}
			}
			else
			{
				Debug.LogError("[SpendCoins] Can't CheckOfferwallCoins since it's not yet initialized ");
				if (completionAction != null)
				{
					completionAction(new OfferData(0 , "not initialized", this, "") );
				}
			}
		}
		public void ShowOffer(Action<bool> completionAction)
		{
			if (isInitializedSuccessfully)
			{
				// The result is not reported here when the Java call is made. It arrives later
				// through this static callback on the manager. Only the null-instance and
				// not-initialized paths answer false directly.
				ValbezoFlurryAppCircleAndroidManager._callbackShowOffer = completionAction;
				if(_javaInstance != null)
				{
					Debug.Log("[Flurry] JNI call showOffer");
					_javaInstance.Call("showOffer", new object[] { "" });
				}
				else
				{
					Debug.LogWarning ("[Flurry][ShowOffer] JavaInstance is null");
					if(completionAction != null)
					{
						completionAction(false);
					}
				}
			}
			else
			{
				Debug.LogWarning ("[Flurry][ShowOffer] Flurry was not initialized, aborting");
				if(completionAction != null)
				{
					completionAction(false);
				}
			}
		}
		public bool IsOfferAvailable()
		{
			// Returns false unless the provider is initialized and the Java instance exists;
			// otherwise the plugin's answer is returned.
			if (isInitializedSuccessfully)
			{
				if(_javaInstance != null)
				{
					Debug.Log("[Flurry] JNI call isOfferAvailable");
					return _javaInstance.Call<bool>("isOfferAvailable");
				}
				else
				{
					Debug.LogWarning ("[Flurry][IsOfferAvailable] JavaInstance is null");
				}
			}
			else
			{	
				Debug.LogWarning ("[Flurry][IsOfferAvailable] Flurry was not initialized, aborting");
			}
			return false;
		}
		public void CacheOffer(Action<bool> completionAction)
		{
			if(isInitializedSuccessfully)
			{
				// As with ShowOffer, the plugin's answer comes back through the manager's static
				// callback.
				ValbezoFlurryAppCircleAndroidManager._callbackCacheOffer = completionAction;
				if(_javaInstance != null)
				{
					Debug.Log("[Flurry] JNI call cacheOffer");
					_javaInstance.Call("cacheOffer");
				}
				else
				{
					Debug.LogWarning ("[Flurry][CacheOffer] JavaInstance is null");
					if(completionAction != null)
					{
						completionAction(false);
					}
				}
			}
			else
			{
				Debug.LogWarning ("[Flurry][CacheOffer] Flurry was not initialized, aborting");
				if(completionAction != null)
				{
					completionAction(false);
				}
			}
		}
		public ERewardedAdsType GetFeatures()
		{
			return ERewardedAdsType.E_REWARDED_ADS_TYPE_OFFER_VIDEO;
		}
		/// <summary>
		/// Acknowledges a reward to the server by sending context as the reward id under the
		/// ackReward method.
		/// </summary>
		public void SpendCoins(string context, int amount)
		{
			if (!isAlreadyChecking)
			{
				Debug.LogWarning("[SpendCoins] isAlreadyChecking is false and we are spendingCoins!!!");
			}
			if (isInitializedSuccessfully)
			{
				Dictionary<string, object> reward = new Dictionary<string, object>();
				reward["id"] = context;

				Dictionary<string, object> custom = new Dictionary<string, object>();
				custom["id"] = _flurryUserID;
				custom["token"] = _flurryUserToken;
				custom["os"] = "ANDROID";
				string jsonString = GetJsonRequest("ackReward",
				                                   reward,
				                                   custom);
				_gameObject.GetComponent<ValbezoFlurryAppCircleAndroidManager>().StartCoroutine(GetRequest(jsonString, 
				                                                     WaitForACKResponse));
			}
			else
			{
				Debug.LogError("[SpendCoins] Can't SpendCoins since it's not yet initialized ");
			}
			// Cleared whether or not the request was sent, which ends the hold RewardTreatment
			// placed for a nonzero reward.
			isAlreadyChecking = false;
		}
		#endregion

		/// <summary>
		/// Wraps a method name, its params and a custom block carrying the player's id, token and
		/// os into a JSON-RPC 2.0 envelope with a fixed id of 1. For getMyRewards the envelope
		/// holds jsonrpc 2.0, method getMyRewards, params {}, custom {id, token, os ANDROID} and id
		/// 1.
		/// </summary>
		string GetJsonRequest(string method, Dictionary<string, object> methodArgs, Dictionary<string, object> custom)
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			dict["jsonrpc"] = 2.0;
			dict["method"] = method;
			dict["params"] = methodArgs;
			dict["custom"] = custom;
			dict["id"] = 1;
			dict["jsonrpc"] = 2.0;
			return Json.Serialize(dict);
		}


		/// <summary>
		/// Posts the UTF-8 body to _url. After the reply it passes result to backTreatment only
		/// when result.success is true, result.error is null and result has a data key.
		/// </summary>
		IEnumerator GetRequest(string jsonString, BackTreatment backTreatment)
		{
			Debug.Log("[FlurryAppCircle] GetRequest will request url: " + _url);
			var encoding = new System.Text.UTF8Encoding();			
			Hashtable postHeader = new Hashtable();
			postHeader.Add("Content-Type", "text/json");
			postHeader.Add("Content-Length", jsonString.Length);
			
			WWW www = new WWW(_url, encoding.GetBytes(jsonString), postHeader);
			
			yield return www;
			string json = www.text;
			www.Dispose();
			// Cleared before the treatment runs, so RewardTreatment can raise it again for a
			// reward that is waiting for SpendCoins.
			isAlreadyChecking = false;
			if (json != null && json.Length > 0)
			{
				Debug.Log("[FlurryAppCircle] GetRequest completed. Json returned, length: " + json.Length);
				var oDict = (Dictionary<string, object>)(Json.Deserialize(json));
				if (oDict != null && oDict.ContainsKey("result"))
				{
					Dictionary<string, object> result = (Dictionary<string, object>)oDict["result"];
					if (result != null && (bool)result["success"] && result["error"] == null)
					{
						// Leaving here also skips the listener fallback at the end, so a
						// successful reply without data answers no reward listener.
						if (!result.ContainsKey("data"))
							yield break;
						if(backTreatment != null)
						{
							backTreatment(result);
						}
					}
					else
					{
						Debug.LogWarning("[HandleReward] Problem with reward): " + (result == null ? "no result" : "success=" + result["success"] + " and error=" + result["error"]));
					}
				}
			}
			else
			{
				Debug.LogError("[FlurryAppCircle] GetRequest completed but returned json is null/empty");
			}
			// A reward check whose reply failed still answers its listener, with the error.
			if (backTreatment == RewardTreatment && _currentOfferwallCoinsReceived != null)
			{
				_currentOfferwallCoinsReceived(new OfferData(0, "request failed", this, string.Empty));
				_currentOfferwallCoinsReceived = null;
			}
		}

		/// <summary>
		/// Answers the pending listener from the data list, and an empty list reports zero.
		/// Otherwise only the first item is reported when a listener exists. An item {id r1,
		/// rewardData "50"} gives OfferData(50, "", this, r1) and keeps isAlreadyChecking set until
		/// SpendCoins. An item missing either key, or whose rewardData fails to parse, reports 0
		/// with an empty id.
		/// </summary>
		void RewardTreatment (Dictionary<string, object> result)
		{
			var data = result["data"] as IList;
			if (data.Count == 0)
			{
				if (_currentOfferwallCoinsReceived != null)
				{
					_currentOfferwallCoinsReceived(new OfferData(0, string.Empty, this, string.Empty) );
					_currentOfferwallCoinsReceived = null;
				}
				return;
			}

			foreach (var item in data)
			{
				int rewardCount = 0;
				Dictionary<string, object> reward = (Dictionary<string, object>)item;
				string id = string.Empty;
				if (reward.ContainsKey("rewardData") && reward.ContainsKey("id"))
				{
					id = (string)reward["id"];
					int.TryParse((string)reward["rewardData"], out rewardCount);
					Debug.Log("[HandleReward] Count: " + rewardCount + " id: " + id);
				}
				if (_currentOfferwallCoinsReceived != null)
				{
					if(rewardCount != 0)
					{
						isAlreadyChecking = true;
						Debug.Log("Will wait for _currentOfferwallCoinsReceived response (should call Spendcoins function)");
					}
					_currentOfferwallCoinsReceived(new OfferData(rewardCount, string.Empty, this, id) );
					_currentOfferwallCoinsReceived = null;
					return;
				}
				else
				{
					// With no listener, each item only logs an error and the hold is dropped.
					isAlreadyChecking = false;
				}
				Debug.LogError("OnOfferwallCoinsReceived: no listener");
			}
		}

		/// <summary>
		/// Completes the profile request from OfferInitialize. A reply missing data, id or token is
		/// ignored, which leaves the provider uninitialized. Otherwise the credentials are adopted,
		/// the flag is set, the Java side is told, and both values are stored for the next launch.
		/// </summary>
		void NewProfileTreatment (Dictionary<string, object> result)
		{
			Dictionary<string, object> data = (Dictionary<string, object>) result["data"];
			if (data == null)
				return;
			
			if (!data.ContainsKey("id") || !data.ContainsKey("token"))
				return;
			
			_flurryUserID = (string)data["id"];
			_flurryUserToken = (string)data["token"];
			Debug.Log ("[NewProfileTreatment] ID: " + _flurryUserID);
			isInitializedSuccessfully = true;
			if (_javaInstance != null)
			{
				Debug.Log("[Flurry] JNI call initializeCookies");
				_javaInstance.Call("initializeCookies", new object[] { _flurryUserID });
			}	
			
			UserSettings.Instance.SetStoredValue(EEnvDict.Player, "flurryUserID", _flurryUserID);
			UserSettings.Instance.SetStoredValue(EEnvDict.Player, "flurryUserToken", _flurryUserToken);
		}

		/// <summary>
		/// Only logs the outcome of the ackReward call, and clears isAlreadyChecking again.
		/// </summary>
		void WaitForACKResponse (Dictionary<string, object> result)
		{
			isAlreadyChecking = false;
			Dictionary<string, object> data = (Dictionary<string, object>) result["data"];
			if (data == null || !data.ContainsKey("ackReward"))
			{
				Debug.LogError("[WaitForACKResponse] Problem with the ACK response");
			}
			else
			{
				if(data.ContainsKey("ackReward"))
				{
					Debug.Log("[WaitForACKResponse] ACK successfully transmitted to the server");
				}
				else
				{
					Debug.LogWarning("[WaitForACKResponse] ACK was not received by the server");
				}
			}
		}

		/// <summary>
		/// Signature of the treatments that GetRequest calls with the server's result object.
		/// </summary>
		private delegate void BackTreatment (Dictionary<string, object> result); 
	}
}
