using System.Collections.Generic;
using UnityEngine;

namespace Valbezo {
    public class AnalyticsDriverFlurryAndroid : AnalyticsDriver
    {
       private AndroidJavaObject _flurryPlugin = null;

        public AnalyticsDriverFlurryAndroid()
        {
#if UNITY_ANDROID && !UNITY_EDITOR
            AndroidJavaClass pluginClass = new AndroidJavaClass("com.valbezo.flurry.FlurryPlugin");
            _flurryPlugin = pluginClass.CallStatic<AndroidJavaObject>("instance");
            pluginClass.Dispose();
#endif
        }

        public void LogEvent(string sEventName, Dictionary<string, string> oDict)
        {
            if (_flurryPlugin != null)
            {
                string sDict = string.Empty;

                if (null != oDict)
                {
                    foreach (KeyValuePair<string, string> kvp in oDict)
                    {
                        sDict += kvp.Key;
                        sDict += ";";
                        sDict += kvp.Value;
                        sDict += "|";
                    }
                }

                if ((sEventName != null) && (0 != sEventName.Length))
                {
                    Debug.Log("[Flurry] JNI call LogEvent");
#if UNITY_ANDROID && !UNITY_EDITOR
                    _flurryPlugin.Call("logEvent", sEventName, sDict);
#endif
                }
                else
                {
                    Debug.LogError("[AnalyticsFlurry] LogEvent: Calling with no eventName!");
                }
            }
        }
    }

}
