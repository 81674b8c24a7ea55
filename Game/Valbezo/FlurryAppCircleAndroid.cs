using System;
using UnityEngine;

namespace Valbezo
{
    /// <summary>
    /// Construction; the offer members are in FlurryAppCircleAndroid.OfferProvider.cs.
    /// </summary>
    public partial class FlurryAppCircleAndroid : IAdsOfferProvider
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
    }
}
