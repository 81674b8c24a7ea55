using System;
using UnityEngine;
using Valbezo;
using Valbezo.Game;
namespace Valbezo
{
	/// <summary>
	/// Offer-wall and interstitial provider. Results return through the
	/// ValbezoTapjoyAndroidManager object, whose static fields hold one pending callback of each
	/// kind. The offer members are in TapjoyAndroid.OfferProvider.cs.
	/// </summary>
	public partial class TapjoyAndroid : IRewardedAdProvider
	{
		private AndroidJavaObject _javaInstance;
		private GameObject _gameObject;
		private static string _gameObjectName = "ValbezoTapjoyAndroidManager";

		public TapjoyAndroid()
		{
			using (var pluginClass = new AndroidJavaClass("com.valbezo.tapjoy.TapjoyPlugin"))
			{
				_javaInstance = pluginClass.CallStatic<AndroidJavaObject>("instance");
			}	
			_gameObject = new GameObject(_gameObjectName);
			_gameObject.AddComponent<ValbezoTapjoyAndroidManager>();
			GameObject.DontDestroyOnLoad(_gameObject);
			ValbezoTapjoyAndroidManager._driver = this;
		}
		
		#region IAdsOfferProvider and IAdProvider implementation
		public void CacheInterstitial(string sLocation, Action<bool> completionAction)
		{// Always cached : no cache actually
			if(completionAction != null)
			{
				completionAction(true);
			}
		}
		public bool IsInterstitialCached(string sLocation)
		{//Always return true : the provider handle his interstitial without using our cache services.
			return true;
		}

		public void ShowInterstitial (string sLocation, Action<bool> completionAction)
		{
			// Completion is not invoked here. It fires on the next application resume, even when
			// the Java instance is missing.
			ValbezoTapjoyAndroidManager._callbackToCheckCoins = completionAction;
			if(_javaInstance != null)
			{
				Debug.Log("[Tapjoy] JNI call showInterstitial");
				_javaInstance.Call("showInterstitial", new object[] { sLocation } );
			}
		}
		#endregion

	}
}
