using System;
using UnityEngine;

namespace Valbezo {
    public class GartaroAdsAndroid : IAdsInterstialProvider, IAdsBannerProvider, IAdsOfferProvider
    {
        private AndroidJavaObject _javaInstance = null;
        private static string _gameObjectName = "ValbezoGartaroAdsAndroidManager";
        private GameObject _gameObject = null;

        public GartaroAdsAndroid()
        {

#if UNITY_ANDROID && !UNITY_EDITOR
            AndroidJavaClass cls = new AndroidJavaClass("com.valbezo.ads.AdsPlugin");
            _javaInstance = cls.CallStatic<AndroidJavaObject>("instance");
            cls.Dispose();
#endif


            _gameObject = new GameObject(_gameObjectName);
            _gameObject.AddComponent<ValbezoGartaroAdsAndroidManager>();
            UnityEngine.Object.DontDestroyOnLoad(_gameObject);

            ValbezoGartaroAdsAndroidManager._driver = this;
        }

        public void CacheInterstitial(string sLocation, Action<bool> completionAction)
        {
            if (null != _javaInstance)
            {
                Debug.Log("[GartaroAds] JNI call CacheInterstitial");
                _javaInstance.Call("cacheInterstitial", sLocation);
            }
            // The plugin sends no cache result, so the answer is whether the request was made.
            if (completionAction != null)
            {
                completionAction(null != _javaInstance);
            }
        }

        public bool IsInterstitialCached(string sLocation)
        {
            return true;
        }

        public void ShowInterstitial(string sLocation, Action<bool> completionAction)
        {
            if (null != _javaInstance)
            {
                Debug.Log("[GartaroAds] JNI call ShowInterstitial");
                // Answered with true when the application comes back from the ad.
                ValbezoGartaroAdsAndroidManager._callbackToCheckCoins = completionAction;
                _javaInstance.Call("showInterstitial", sLocation);
            }
            else if (completionAction != null)
            {
                completionAction(false);
            }
        }

        public void ShowBanner(string sLocation)
        {
            if (null != _javaInstance)
            {
                Debug.Log("[GartaroAds] JNI call ShowBanner");
                _javaInstance.Call("showBanner", sLocation);
            }
        }

        public void HideBanner()
        {
            if (null != _javaInstance)
            {
                Debug.Log("[GartaroAds] JNI call HideBanner");
                _javaInstance.Call("hideBanner");
            }
        }

        public void OfferInitialize()
        {
        }

        public int GetBannerAdsHeightInPixels()
        {
            if (null != _javaInstance)
            {
                Debug.Log("[GartaroAds] JNI call GetBannerAdsHeightInPixels");
                return _javaInstance.Call<int>("getBannerAdsHeightInPixels");
            }
            return 0;
        }
        
        public float GetBannerAdsHeightInRatio()
        {
            if (null != _javaInstance)
            {
                Debug.Log("[GartaroAds] JNI call GetBannerAdsHeightInRatio");
                return _javaInstance.Call<float>("getBannerAdsHeightInRatio");
            }
            return 0;
        }

        public void ShowOfferwall(Action<bool> completionAction)
        {
            if (null != _javaInstance)
            {
                Debug.Log("[GartaroAds] JNI call ShowOfferwall");
                ValbezoGartaroAdsAndroidManager._callbackToCheckCoins = completionAction;
                _javaInstance.Call("showOfferwall");
            }
            else if (completionAction != null)
            {
                completionAction(false);
            }
        }

        public void ShowOffer(Action<bool> completionAction)
        {
            ShowOfferwall(completionAction);
        }

        public void CheckOfferwallCoins(Action<OfferData> completionAction)
        {
            if (null != _javaInstance)
            {
                Debug.Log("[GartaroAds] JNI call CheckOfferwallCoins");
                ValbezoGartaroAdsAndroidManager._currentOfferwallCoinsReceived = completionAction;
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
                Debug.Log("[GartaroAds] JNI call SpendCoins");
                _javaInstance.Call("spendCoins", context + "/" + amount);
            }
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

    }
}
