/*
 * Connects Chartboost interstitials to a Java plugin singleton on Android. Results come back
 * through a persistent GameObject whose ValbezoChartboostAndroidManager component holds static
 * callbacks. Show and cache requests store their completion action in that manager before the JNI
 * call, and the manager invokes and clears it when the plugin answers. _isShowingInterstitial
 * prevents overlapping shows: it is set here and cleared by the manager when a show result or an
 * activity resume arrives. When the plugin object is missing, requests answer false at once.
 */
using System;
using UnityEngine;

namespace Valbezo
{
    public class ChartboostAndroid : ChartboostDriver
    {
        private AndroidJavaObject _chartboostPlugin = null;
        private static string _gameObjectName = "ValbezoChartboostAndroidManager";
        private GameObject _gameObject = null;
        /// <summary>
        /// This is public so the manager can clear it. While it is true, ShowInterstitial refuses
        /// new requests with false.
        /// </summary>
        public bool _isShowingInterstitial = false;

        public ChartboostAndroid()
        {
            // Off Android the plugin stays null, so every call takes its fallback branch, but the
            // manager object below is still created.
            if (Application.platform == RuntimePlatform.Android)
            {
                // The using block disposes only the class handle. The instance returned by the
                // static call is kept.
                using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.valbezo.chartboost.ChartboostPlugin"))
                {
                    _chartboostPlugin = pluginClass.CallStatic<AndroidJavaObject>("instance");
                }

                if (_chartboostPlugin == null)
                {
                    Debug.LogError("[Chartboost] Android driver is instantiated but could not find Java class com.valbezo.chartboost.ChartboostPlugin.");
                }
            }
            
            // DontDestroyOnLoad keeps the receiver alive across scene loads, so answers that
            // arrive later still reach it. Each construction adds another object with the same
            // name.
            _gameObject = new GameObject(_gameObjectName);
            _gameObject.AddComponent<ValbezoChartboostAndroidManager>();
            UnityEngine.Object.DontDestroyOnLoad(_gameObject);

            // The manager uses this static reference to reset _isShowingInterstitial. A later
            // ChartboostAndroid replaces it.
            ValbezoChartboostAndroidManager._driver = this;
        }

        public void Initialize()
        {

        }

        public void OnBackPressed()
        {
            if (_chartboostPlugin != null)
            {
                Debug.Log("[Chartboost] JNI call OnBackPressed");
                _chartboostPlugin.Call("onBackPressed");
            }
        }

        public void ShowInterstitial(string sLocation, Action<bool> completionAction)
        {
            if (_chartboostPlugin != null)
            {
                if (_isShowingInterstitial)
                {
                    Debug.LogWarning("[Chartboost] Already displaying an interstitial! Aborting");
                    if (completionAction != null)
                    {
                        completionAction(false);
                    }
                }
                else
                {
                    Debug.Log("[Chartboost] JNI call ShowInterstitial");
                    // Set before the JNI call, so a second request made before the result arrives
                    // is refused. Only the accepted show's callback is stored for that result.
                    _isShowingInterstitial = true;
                    ValbezoChartboostAndroidManager._callbackShowInterstitial = completionAction;
                    _chartboostPlugin.Call("showInterstitial", sLocation);
                }
            }
            else
            {
                Debug.LogError("[Chartboost] Android driver is instantiated but could not find Java class com.valbezo.chartboost.ChartboostPlugin.");
                if (completionAction != null)
                {
                    completionAction(false);
                }
            }
        }

        public bool IsInterstitialCached(string sLocation)
        {
            Debug.Log("[Chartboost] IsInterstitialCached");

            if (_chartboostPlugin != null)
            {
                Debug.Log("[Chartboost] JNI call IsInterstitialCached");
                // The plugin's answer is returned directly. The Chartboost wrapper has already
                // replaced a null location with an empty string.
                return _chartboostPlugin.Call<bool>("isInterstitialCached", sLocation);
            }
            return false;
        }

        public void CacheInterstitial(string sLocation, Action<bool> completionAction)
        {
            // The action is stored before the plugin check. There is one cache callback slot, so a
            // second request made before the answer replaces the first request's action.
            ValbezoChartboostAndroidManager._callbackCacheInterstitial = completionAction;

            if (_chartboostPlugin != null)
            {
                Debug.Log("[Chartboost] JNI call CacheInterstitial");
                _chartboostPlugin.Call("cacheInterstitial", sLocation);
            }
            else
            {
                Debug.LogError("[Chartboost] Android driver is instantiated but could not find Java class com.valbezo.chartboost.ChartboostPlugin.");
                if (completionAction != null)
                {
                    completionAction(false);
                }
            }
        }
    }
}
