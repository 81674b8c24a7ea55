/*
 * Interstitial and banner provider that forwards every call to a Java plugin instance fetched once
 * in the constructor. When that instance is missing, each call does nothing or returns 0. This
 * class uses no manager object, so completions are never deferred.
 */
using System;
using UnityEngine;
namespace Valbezo
{
	public class MoPubAndroid : IAdsInterstialProvider, IAdsBannerProvider
	{
		private AndroidJavaObject _javaInstance;
		
		public MoPubAndroid()
		{
			using (var pluginClass = new AndroidJavaClass("com.valbezo.mopub.MoPubPlugin"))
			{
				_javaInstance = pluginClass.CallStatic<AndroidJavaObject>("instance");
			}	
		}
		#region IAdProvider members
		public void CacheInterstitial(string sLocation, Action<bool> completionAction)
		{
			// The completion reports true at once, before the Java call and regardless of it, so
			// it says nothing about whether an ad was cached.
			if(completionAction != null)
			{
				completionAction(true);
			}
			if(_javaInstance != null)
			{
				Debug.Log("[Mopub] JNI call cacheInterstitial");
				_javaInstance.Call("cacheInterstitial", new object[] { sLocation });
			}
		}
		public bool IsInterstitialCached(string sLocation)
		{
			// Returns false for any location.
			Debug.LogWarning("not implemented yet");
			return false;
		}
		public void ShowInterstitial(string sLocation, Action<bool> completionAction)
		{
			// Same as caching: true is reported immediately, not after the interstitial is shown.
			if(completionAction != null)
			{
				completionAction(true);
			}
			if(_javaInstance != null)
			{
				Debug.Log("[Mopub] JNI call showInterstitial");
				_javaInstance.Call("showInterstitial", new object[] { sLocation });
			}
		}
		#endregion
		#region IAdsBannerProvider member
		public void ShowBanner(string sLocation)
		{
			if(_javaInstance != null)
			{
				Debug.Log("[Mopub] JNI call showBanner");
				_javaInstance.Call("showBanner", new object[] { sLocation });
			}
		}

		public void HideBanner()
		{
			if(_javaInstance != null)
			{
				Debug.Log("[Mopub] JNI call hideBanner");
				_javaInstance.Call("hideBanner");
			}
		}
		
		public int GetBannerAdsHeightInPixels()
		{
			if(_javaInstance != null)
			{
				Debug.Log("[Mopub] JNI call getBannerAdsHeightInPixels");
				return _javaInstance.Call<int>("getBannerAdsHeightInPixels");
			}
			return 0;
		}
		
		public float GetBannerAdsHeightInRatio()
		{
			if(_javaInstance != null)
			{
				Debug.Log("[Mopub] JNI call getBannerAdsHeightInRatio");
				return _javaInstance.Call<float>("getBannerAdsHeightInRatio");
			}
			return 0.0f;
		}
		#endregion
	}
}
