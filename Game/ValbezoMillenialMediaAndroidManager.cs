/*
 * Receives the Java plugin's string results for interstitials and answers the pending static
 * callbacks.
 */
using System;
using UnityEngine;

public class ValbezoMillenialMediaAndroidManager : MonoBehaviour
{
	public static Action<bool> _callbackShowInterstitial = null;
	public static Action<bool> _callbackCacheInterstitial = null;
	public static Valbezo.MillenialMediaAndroid _driver;

	private void OnShowInterstitial(string status)
	{
		Debug.Log("[Ads] MillenialMedia.OnShowInterstitial returned: " + status);
		if(_callbackShowInterstitial != null)
		{
			// Only the exact status "success" counts; any other string reports false. Each
			// callback fires once and is then cleared.
			bool success = (status == "success");
			_callbackShowInterstitial(success);
			_callbackShowInterstitial = null;
		}
	}
	private void OnCacheInterstitial(string status)
	{
		Debug.Log("[Ads] MillenialMedia.OnCacheInterstitial returned: " + status);
		if(_callbackCacheInterstitial != null)
		{
			bool success = (status == "success");
			_callbackCacheInterstitial(success);
			_callbackCacheInterstitial = null;
		}
	}
}
