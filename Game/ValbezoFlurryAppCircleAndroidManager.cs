/*
 * Receives cache and show answers from the Flurry plugin and passes each one to its pending
 * callback once, then clears it. The value is true only for the exact status "success", and an
 * answer with no pending callback is dropped.
 */
using System;
using UnityEngine;

public class ValbezoFlurryAppCircleAndroidManager : MonoBehaviour
{
	public static Valbezo.FlurryAppCircleAndroid _driver;
	public static Action<bool> _callbackCacheOffer;
	public static Action<bool> _callbackShowOffer;

    public void OnCacheOffer(string status)
    {
        if (_callbackCacheOffer != null)
        {
            bool success = status == "success";
            _callbackCacheOffer(success);
            _callbackCacheOffer = null;
        }
    }

    public void OnShowOffer(string status)
    {
        if (_callbackShowOffer != null)
        {
            bool success = status == "success";
            _callbackShowOffer(success);
            _callbackShowOffer = null;
        }
    }
}
