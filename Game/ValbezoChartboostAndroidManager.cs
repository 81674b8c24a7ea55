/*
 * Receives Chartboost plugin answers for ChartboostAndroid. It clears the showing flag and
 * invokes, then clears, the pending show or cache callback, passing true only for the status
 * "success". _driver must already be set by ChartboostAndroid's constructor.
 */
using System;
using UnityEngine;

public class ValbezoChartboostAndroidManager : MonoBehaviour
{
    public static Action<bool> _callbackShowInterstitial;
    public static Action<bool> _callbackCacheInterstitial;
    public static Valbezo.ChartboostAndroid _driver;

    /// <summary>
    /// A resume ends the showing state without answering the show callback, so the next show
    /// request is accepted.
    /// </summary>
    void OnActivityResume(string status)
    {
        _driver._isShowingInterstitial = false;
    }

    void OnShowInterstitial(string status)
    {
        _driver._isShowingInterstitial = false;

        Debug.Log("[Ads] CharboostAndroid.OnShowInterstitial returned: " + status);
        if (_callbackShowInterstitial != null)
        {
            bool success = status == "success";
            _callbackShowInterstitial(success);
            _callbackShowInterstitial = null;
        }
    }

    void OnCacheInterstitial(string status)
    {
        Debug.Log("[Ads] CharboostAndroid.OnCacheInterstitial returned: " + status);
        if (_callbackCacheInterstitial != null)
        {
            bool success = status == "success";
            _callbackCacheInterstitial(success);
            _callbackCacheInterstitial = null;
        }
    }
}
