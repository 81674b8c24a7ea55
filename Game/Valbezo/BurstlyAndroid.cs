using System;
using UnityEngine;

namespace Valbezo
{
	public class BurstlyAndroid : IAdsOfferProvider
	{
        AndroidJavaObject _javaInstance = null;
        private static readonly string _gameObjectName = "ValbezoBurstlyAndroidManager";
		private GameObject _gameObject = null;

		public BurstlyAndroid()
		{
            _gameObject = new GameObject( _gameObjectName );

#if UNITY_ANDROID && !UNITY_EDITOR
            AndroidJavaClass cls = new AndroidJavaClass( "com.valbezo.burstly.BurstlyPlugin" );
            _javaInstance = cls.CallStatic<AndroidJavaObject>( "instance" );
            cls.Dispose();
#endif
            _gameObject.AddComponent<ValbezoBurstlyAndroidManager>();
            UnityEngine.Object.DontDestroyOnLoad( _gameObject );

            ValbezoBurstlyAndroidManager._driver = this;
		}

        public void OfferInitialize()
        {
        }

        public bool IsOfferAvailable()
        {
            return true;
        }

        public void CacheOffer(Action<bool> completionAction)
        {
            if (completionAction != null)
            {
                completionAction(true);
            }
        }

        public ERewardedAdsType GetFeatures()
        {
            return ERewardedAdsType.E_REWARDED_ADS_TYPE_WALL;
        }

        public void ShowOfferwall(Action<bool> completionAction)
        {
            if (null != _javaInstance)
            {
                Debug.Log("[Burstly] JNI call ShowOfferwall");
                ValbezoBurstlyAndroidManager._callbackToCheckCoins = completionAction;
                _javaInstance.Call("showOfferwall");
            }
            else if (completionAction != null)
            {
                completionAction(false);
            }
        }

        public void ShowOffer(Action<bool> completionAction)
        {
            if (null != _javaInstance)
            {
                Debug.Log("[Burstly] JNI call ShowOffer");
                ValbezoBurstlyAndroidManager._callbackToCheckCoins = completionAction;
                _javaInstance.Call("showOffer");
            }
            else if (completionAction != null)
            {
                completionAction(false);
            }
        }

        public void CheckOfferwallCoins(Action<OfferData> completionAction)
        {
            if (null != _javaInstance)
            {
                Debug.Log("[Burstly] JNI call CheckOfferwallCoins");
                ValbezoBurstlyAndroidManager._currentOfferwallCoinsReceived = completionAction;
                _javaInstance.Call("checkOfferwallCoins");
            }
            else if (completionAction != null)
            {
                completionAction(new OfferData(0, "not initialized", this, string.Empty));
            }
        }

        public void SpendCoins(string context, int amount)
        {
            if (_javaInstance != null)
            {
                Debug.Log("[Burstly] JNI call SpendCoins");
                _javaInstance.Call("spendCoins", context + "/" + amount);
            }
        }
    }
}
