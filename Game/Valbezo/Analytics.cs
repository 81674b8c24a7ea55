/*
 * Sends analytics events to an Android Flurry driver through a lazily created singleton. The
 * driver is built only when the platform bridge reports the Flurry plugin as enabled; without it,
 * LogEvent does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Valbezo {
    
    public class Analytics
    {
        private AnalyticsDriver _driver;
        
        private Analytics()
        {
            if (PlatformBridge.Instance.IsPluginEnabled("com.valbezo.flurry"))
            {
                _driver = new AnalyticsDriverFlurryAndroid();
            }
        }

        private static Analytics _instance = null;
        /// <summary>
        /// The instance is created on first read, without locking, so the plugin check in the
        /// constructor runs only at that moment.
        /// </summary>
        public static Analytics instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Analytics();
                }
                return _instance;
            }
        }

        public void LogEvent(string sEventName, Dictionary<string, string> oDict)
        {
            if (_driver != null)
            {
                _driver.LogEvent(sEventName, oDict);
            }
        }

    }

}
