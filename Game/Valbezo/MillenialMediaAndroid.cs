/*
 * Interstitial provider backed by a Java plugin. Construction fetches the plugin instance, creates
 * a persistent scene object carrying ValbezoMillenialMediaAndroidManager, and registers itself as
 * that manager's driver. Cache and show calls park their completion in the manager's static
 * fields, and the manager invokes and clears them when the plugin reports back.
 */
using System;
using Valbezo;
using UnityEngine;
namespace Valbezo
{
	public class MillenialMediaAndroid : IAdsInterstialProvider
	{
		private AndroidJavaObject _javaInstance;
		private GameObject _gameObject;
		private static string _gameObjectName = "ValbezoMillenialMediaAndroidManager";

		public MillenialMediaAndroid()
		{
			using (var pluginClass = new AndroidJavaClass("com.valbezo.millenialmedia.MillenialMediaPlugin"))
			{
				_javaInstance = pluginClass.CallStatic<AndroidJavaObject>("instance");
			}	
			_gameObject = new GameObject(_gameObjectName);
			_gameObject.AddComponent<ValbezoMillenialMediaAndroidManager>();
			GameObject.DontDestroyOnLoad(_gameObject);
			ValbezoMillenialMediaAndroidManager._driver = this;
		}

		#region IAdsInterstialProvider members
		public void CacheInterstitial(string sLocation, Action<bool> completionAction)
		{
			// Stored before the null check. With no Java instance this callback is never answered,
			// and it stays in place until a later call replaces it.
			ValbezoMillenialMediaAndroidManager._callbackCacheInterstitial = completionAction;
			if(_javaInstance != null)
			{
				Debug.Log("[Mmedia] JNI call cacheInterstitial");
				_javaInstance.Call("cacheInterstitial", new object[] { sLocation });
			}
			else
			{
				Debug.LogWarning("[MillenialMediaAndroid] Java instance not found");
			}
		}
		public bool IsInterstitialCached(string sLocation)
		{
			Debug.Log("[MillenialMediaAndroid] IsInterstitialCached");
			if(_javaInstance != null)
			{
				Debug.Log("[Mmedia] JNI call isInterstitialCached");
				// Returns false when the Java instance is missing.
				return _javaInstance.Call<bool>("isInterstitialCached", new object[] { sLocation });
			}
			return false;
		}
		public void ShowInterstitial (string sLocation, Action<bool> completionAction)
		{
			// Same as caching: stored first, then answered only by the manager.
			ValbezoMillenialMediaAndroidManager._callbackShowInterstitial = completionAction;
			if(_javaInstance != null)
			{
				Debug.Log("[Mmedia] JNI call showInterstitial");
				_javaInstance.Call("showInterstitial", new object[] { sLocation } );
			}
			else
			{
				Debug.LogWarning("[MillenialMediaAndroid] Java instance not found");
			}
		}
		#endregion
	}
}
