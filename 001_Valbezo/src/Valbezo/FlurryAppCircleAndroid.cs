using System;
using UnityEngine;

namespace Valbezo
{
    public class FlurryAppCircleAndroid : IAdsOfferProvider
    {
        private AndroidJavaObject _javaInstance = null;
        private static string _gameObjectName = "ValbezoFlurryAppCircleAndroidManager";
        private GameObject _gameObject = null;

        public FlurryAppCircleAndroid()
        {
            Debug.Log("[FlurryAppCircleAndroid] Ctor");
            
#if UNITY_ANDROID && !UNITY_EDITOR
            AndroidJavaClass cls = new AndroidJavaClass("com.valbezo.flurry.FlurryPlugin");
            _javaInstance = cls.CallStatic<AndroidJavaObject>("instance");
            cls.Dispose();
#endif

            _gameObject = new GameObject(_gameObjectName);
            _gameObject.AddComponent<ValbezoFlurryAppCircleAndroidManager>();
            UnityEngine.Object.DontDestroyOnLoad(_gameObject);

            ValbezoFlurryAppCircleAndroidManager._driver = this;

			OfferInitialize();
        }

		public void OfferInitialize()
		{
        	Debug.Log("[FlurryAppCircleAndroid] Initialize");
			
            if (_javaInstance != null)
            {
                Debug.Log("[FlurryAppCircleAndroid] JNI call Initialize");
                _javaInstance.Call("initializeCircle");
            }
		}
		
        public void ShowOfferwall(Action<bool> completionAction)
        {
            if (null != _javaInstance)
            {
                Debug.Log("[FlurryAppCircleAndroid] JNI call ShowOfferwall");
                ValbezoFlurryAppCircleAndroidManager._callbackShowOffer = completionAction;

                _javaInstance.Call("showCircle");
            }
        }

        public void CheckOfferwallCoins(Action<OfferData> completionAction)
        {
            Debug.Log("[Ads] FlurryAppCircleAndroid.CheckOfferwallCoins not supported ");
            if (completionAction != null)
            {
                completionAction(new OfferData(0, "not available", this, string.Empty));
            }
        }

        public void ShowOffer(Action<bool> completionAction)
        {
            ShowOfferwall(completionAction);
        }

        public bool IsOfferAvailable()
        {
            if (null != _javaInstance)
            {
                Debug.Log("[FlurryAppCircleAndroid] JNI call IsOfferAvailable");
                return _javaInstance.Call<bool>("isCircleAvailable");
            }
            
            return false;
        }

        public void CacheOffer(Action<bool> completionAction)
        {
            if (_javaInstance != null)
            {
                Debug.Log("[FlurryAppCircleAndroid] JNI call CacheOffer");
                ValbezoFlurryAppCircleAndroidManager._callbackCacheOffer = completionAction;
                _javaInstance.Call("cacheCircle");

                /* for the moment circle is not used and we want only landscape, so always return false
                 answer with false which triggers the 100% cache failure lookup*/
                if (completionAction != null)
                {
                    completionAction(false);
                }
            }
        }

        public ERewardedAdsType GetFeatures()
        {
            ERewardedAdsType feature = ERewardedAdsType.E_REWARDED_ADS_TYPE_OFFERWALL;

            if ((null != _javaInstance) && (_javaInstance.Call<bool>("hasVideoOffer")))
            {
                Debug.Log("[FlurryAppCircleAndroid] has video");
                feature |= ERewardedAdsType.E_REWARDED_ADS_TYPE_OFFER_VIDEO;
            }

            return feature;
        }

        public void SpendCoins(string context, int amount)
        {
        }
    }
}
