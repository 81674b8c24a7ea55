/*
 * Calls needing the plugin are skipped when no Java instance exists, and callbacks are parked in
 * static fields of ValbezoTapjoyAndroidManager before the Java call so replies can reach them.
 */
using UnityEngine;
using System;

namespace Valbezo
{
/// <summary>
/// Android provider that forwards each call over JNI to the Java plugin singleton. Results come
/// back through the ValbezoTapjoyAndroidManager component.
/// </summary>
public partial class TapjoyAndroid : IAdsOfferProvider
{
    /**
     * IAdsOfferProvider interface.
     */

    public void OfferInitialize()
    {
    }

    public void ShowOfferwall(Action<bool> completionAction)
    {
        if (_javaInstance != null)
        {
            Debug.Log("[Tapjoy] JNI call ShowOfferwall");
            // One pending callback is kept; a second call before the reply replaces the first.
            ValbezoTapjoyAndroidManager._callbackToCheckCoins = completionAction;
            _javaInstance.Call("showOfferwall");
        }
    }

    public void ShowOffer(Action<bool> completionAction)
    {
        ShowOfferwall(completionAction);
    }

    public void CheckOfferwallCoins(Action<OfferData> completionAction)
    {
        if (_javaInstance != null)
        {
            Debug.Log("[Tapjoy] JNI call CheckOfferwallCoins");
            ValbezoTapjoyAndroidManager._currentOfferwallCoinsReceived = completionAction;
            _javaInstance.Call("checkOfferwallCoins");
        }
    }

    public void SpendCoins(string context, int amount)
    {
        if (_javaInstance != null)
        {
            Debug.Log("[Tapjoy] JNI call SpendCoins");
            // Both values travel in one string as context/amount, for example shop/50.
            _javaInstance.Call("spendCoins", context + "/" + amount);
        }
    }

    public bool IsOfferAvailable()
    {
        if (_javaInstance != null)
        {
            Debug.Log("[Tapjoy] JNI call IsOfferAvailable");
            return _javaInstance.Call<bool>("isOfferAvailable");
        }

		// Without a Java instance an offer is reported as available.
		return true;
    }

    public void CacheOffer(Action<bool> completionAction)
    {
        // Reports success at once with no Java call; a null callback is ignored.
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
