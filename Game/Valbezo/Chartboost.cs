/*
 * Passes interstitial requests through a lazily created singleton to a Chartboost driver. The
 * driver is an Android one only when the platform bridge reports the Chartboost plugin as enabled.
 * Every call checks for the driver first. Without a driver, Initialize, IsInterstitialCached,
 * ShowInterstitial and CacheInterstitial log an error and OnBackPressed stays silent.
 * ShowInterstitial and CacheInterstitial then leave their completion action uncalled. A null
 * location is changed to an empty string before it reaches the driver.
 */
using UnityEngine;
using System;

namespace Valbezo
{
    public class Chartboost : IAdsInterstialProvider
    {
        ChartboostDriver _driver;

        public Chartboost()
        {
            if (PlatformBridge.Instance.IsPluginEnabled("com.valbezo.chartboost"))
            {
                _driver = new ChartboostAndroid();
            }

            // The missing driver is reported once per instance, at construction. Each later call
            // that needs the driver logs again.
            if (_driver == null)
            {
                Debug.LogError("[Chartboost] Chartboost is DISABLED.");
            }
        }

        static Chartboost _instance = null;
        public static Chartboost Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Chartboost();
                }
                return _instance;
            }
        }
        
        public void Initialize()
        {
            if (_driver != null)
            {
                _driver.Initialize();
            }
            else
            {
                Debug.LogError("[Chartboost] Chartboost driver not found!");
            }

        }

        public void OnBackPressed()
        {
            if (_driver != null)
            {
                _driver.OnBackPressed();
            }
        }

        public bool IsInterstitialCached(string sLocation)
        {
            if (_driver != null)
            {
                // Null becomes an empty string here, so the driver and the Java call behind it
                // receive a string on this path.
                if (null == sLocation)
                {
                    sLocation = string.Empty;
                }

                return _driver.IsInterstitialCached(sLocation);
            }
            else
            {
                Debug.LogError("[Chartboost] Chartboost driver not found!");
            }
            // Reached only without a driver, which is treated as having no cached ad.
            return false;
        }

        public void ShowInterstitial(string sLocation, Action<bool> completionAction)
        {
            if (_driver != null)
            {
                if (null == sLocation)
                {
                    sLocation = string.Empty;
                }

                _driver.ShowInterstitial(sLocation, completionAction);
            }
            else
            {
                Debug.LogError("[Chartboost] Chartboost driver not found!");
            }
        }

        public void CacheInterstitial(string sLocation, Action<bool> completionAction)
        {
            if (_driver != null)
            {
                if (null == sLocation)
                {
                    sLocation = string.Empty;
                }

                _driver.CacheInterstitial(sLocation, completionAction);
            }
            else
            {
                Debug.LogError("[Chartboost] Chartboost driver not found!");
            }
        }

    }
}
