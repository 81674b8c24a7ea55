/*
 * Receives Burstly plugin answers for BurstlyAndroid. Coin results and errors go to the pending
 * OfferData callback, and returning to the application completes the pending show callback with
 * true. Each callback is invoked once and then cleared.
 */
using System;
using UnityEngine;

public class ValbezoBurstlyAndroidManager : MonoBehaviour
{
	public static Action<bool> _callbackToCheckCoins;
    public static Action<Valbezo.OfferData> _currentOfferwallCoinsReceived = null;
    public static Valbezo.BurstlyAndroid _driver;

    public void OnOfferwallCoinsReceived(string sSDKAndAmount)
    {
        Debug.Log("OnOfferwallCoinsReceived(" + sSDKAndAmount + ")");

        int iAmount = 0;

        string[] sContextAndValue = sSDKAndAmount.Split('/');

        string sContext = sContextAndValue[0];

        // The input must contain a '/', because index 1 is read directly. For example, "wall/25"
        // gives context "wall" and amount 25, and a non-numeric amount leaves 0.
        int.TryParse(sContextAndValue[1], out iAmount);

        if (_currentOfferwallCoinsReceived != null)
        {
            _currentOfferwallCoinsReceived(new Valbezo.OfferData(iAmount, string.Empty, _driver, sContext));
            _currentOfferwallCoinsReceived = null;
        }
        else
        {
            Debug.LogError("OnOfferwallCoinsReceived: no listener");
        }
    }

    public void OnOfferwallCoinsError(string sError)
    {
        Debug.Log("OnOfferwallCoinsError(" + sError + ")");

        if (_currentOfferwallCoinsReceived != null)
        {
            // Errors answer with amount 0, the error text and an empty context.
            _currentOfferwallCoinsReceived(new Valbezo.OfferData(0, sError, _driver, string.Empty));
            _currentOfferwallCoinsReceived = null;
        }
    }

    /// <summary>
    /// Any return to the application completes a show with true, whatever happened in the ad.
    /// ShowOffer and ShowOfferwall share this one callback slot, so a second show before the return
    /// replaces the first one's callback.
    /// </summary>
    void OnApplicationComeBack()
    {
        Debug.Log("ValbezoBurstlyAndroidManager.OnApplicationComeBack()");

        if (null != _callbackToCheckCoins)
        {
            _callbackToCheckCoins(true);
            _callbackToCheckCoins = null;
        }
    }
}
