/*
 * Unity-side receiver for Applifier plugin answers. It holds the pending callbacks that
 * ApplifierAndroid stores in its static fields before each JNI call. Each handler invokes the
 * stored callback once and then clears it, so an old callback cannot fire again.
 */
using System;
using UnityEngine;

public class ValbezoApplifierAndroidManager : MonoBehaviour
{
	public static Valbezo.ApplifierAndroid _driver;
	public static Action<bool> _callbackShowOffer;

	public static Action<Valbezo.OfferData> _currentOfferwallCoinsReceived = null;

    public void OnOfferwallCoinsReceived(string sSDKAndAmount)
    {
        Debug.Log("[ValbezoApplifierAndroidManager] OnOfferwallCoinsReceived(" + sSDKAndAmount + ")");

        int iAmount = 0;

        string[] sContextAndValue = sSDKAndAmount.Split('/');

        string sContext = sContextAndValue[0];

        // Every segment after the first is added, and one that fails to parse counts as 0. For
        // example, "wall/10/x/5" gives context "wall" and amount 15.
        for (int i = 1; i < sContextAndValue.Length; i++)
        {
            int parsed = 0;
            int.TryParse(sContextAndValue[i], out parsed);

            iAmount += parsed;
        }

        if (_currentOfferwallCoinsReceived != null)
        {
            _currentOfferwallCoinsReceived(new Valbezo.OfferData(iAmount, string.Empty, _driver, sContext));
            _currentOfferwallCoinsReceived = null;
        }
        else
        {
            Debug.LogError("[ValbezoApplifierAndroidManager] OnOfferwallCoinsReceived: no listener");
        }
    }
    
    public void OnShowOffer(string status)
    {

        if (_callbackShowOffer != null)
        {
            // Only the exact string "success" counts as success. Any other status, including a
            // different letter case, gives false.
            bool success = status == "success";

            _callbackShowOffer(success);
            _callbackShowOffer = null;
        }
    }
}
