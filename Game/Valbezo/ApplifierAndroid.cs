using System;
using UnityEngine;

namespace Valbezo {

    public class ApplifierAndroid : IAdsOfferProvider
    {
        private AndroidJavaObject _javaInstance = null;
        private static string _gameObjectName = "ValbezoApplifierAndroidManager";
        private GameObject _gameObject = null;

        public ApplifierAndroid()
        {

#if UNITY_ANDROID && !UNITY_EDITOR
            AndroidJavaClass cls = new AndroidJavaClass("com.valbezo.applifier.ApplifierPlugin");
            _javaInstance = cls.CallStatic<AndroidJavaObject>("instance");
            cls.Dispose();
#endif

            _gameObject = new GameObject(_gameObjectName);
            _gameObject.AddComponent<ValbezoApplifierAndroidManager>();
            UnityEngine.Object.DontDestroyOnLoad(_gameObject);

            ValbezoApplifierAndroidManager._driver = this;

            OfferInitialize();
        }

        public void OfferInitialize()
        {
        }
       
        public void ShowOfferwall(Action<bool> completionAction)
        {
            Debug.Log("[Applifier][ShowOfferwall] Not implemented");
            if (completionAction != null)
            {
                completionAction(false);
            }
        }

        public void CheckOfferwallCoins(Action<OfferData> completionAction)
        {
            Debug.Log("[Applifier][CheckOfferwallCoins]");

            if (null != _javaInstance)
            {
                Debug.Log("[Applifier] JNI call CheckOfferwallCoins");
                ValbezoApplifierAndroidManager._currentOfferwallCoinsReceived = completionAction;
                _javaInstance.Call("checkOfferwallCoins");
            }
            else if (completionAction != null)
            {
                completionAction(new OfferData(0, "not initialized", this, string.Empty));
            }
        }

        public void ShowOffer(Action<bool> completionAction)
        {
            Debug.Log("[Applifier][ShowOffer]");

            if (null != _javaInstance)
            {
                Debug.Log("[Applifier] JNI call ShowOffer");
                ValbezoApplifierAndroidManager._callbackShowOffer = completionAction;
                _javaInstance.Call("showOffer");
            }
            else if (completionAction != null)
            {
                completionAction(false);
            }
        }

        public bool IsOfferAvailable()
        {
            if (null != _javaInstance)
            {
                Debug.Log("[Applifier] JNI call IsOfferAvailable");
                return _javaInstance.Call<bool>("isOfferAvailable");
            }
            return false;
        }

        public void CacheOffer(Action<bool> completionAction)
        {
            Debug.LogWarning("[Applifier][CacheOffer] Not needed yet");
            if (completionAction != null)
            {
                completionAction(true);
            }
        }

        public ERewardedAdsType GetFeatures()
        {
            return ERewardedAdsType.E_REWARDED_ADS_TYPE_OFFER_VIDEO;
        }

        public void SpendCoins(string context, int amount)
        {
            Debug.LogWarning("[Applifier][SpendCoins]");
            if (_javaInstance != null)
            {
                Debug.Log("[Applifier] JNI call SpendCoins");
                //for the moment, we have no idea of the value of an applifier offer
                _javaInstance.Call("spendCoins", string.Empty);
            }
        }
    }
}
