/**
 * Used as a bridge between Unity and Google Play Services Java Lib.
 * Google Play Services will send message back to this object via SendMessage method of Unity.
 */
using UnityEngine;
using System;
using Valbezo;

/// <summary>
/// Receiver for messages sent from the Java side; its public method names must match the names the
/// plugin sends.
/// </summary>
public class ValbezoGooglePlayServiceAndroidManager : MonoBehaviour
{
    public static System.Action<EUserGameCenterResult> _callbackOnSignIn = null;
    public static System.Action<EUserGameCenterResult> _callbackOnSubmitRanking = null;

    public static UserGameCenterGooglePlayServiceAndroid _driver = null;


    public void OnSignIn(string status)
    {
        Debug.Log("[ValbezoGooglePlayServiceAndroidManager] OnSignIn result: " + status);
        if (_callbackOnSignIn != null)
        {
            EUserGameCenterResult result = EUserGameCenterResult.Success;
            // Any status other than the exact string "success" counts as a failed sign-in.
            if (status != "success")
            {
                result = EUserGameCenterResult.ErrorSignInFailed;
            }
            _callbackOnSignIn(result);
            // Cleared after use so each sign-in request is answered once; a second message without
            // a new request is ignored.
            _callbackOnSignIn = null;
        }
    }
    public void OnSubmitRanking(string status)
    {
        Debug.Log("[ValbezoGooglePlayServiceAndroidManager] OnSubmitRanking result: " + status);
        if (_callbackOnSubmitRanking != null)
        {
            EUserGameCenterResult result = EUserGameCenterResult.Success;
            if (status != "success")
            {   
                //not an error, just that the score is -wasn't- submitted
                result = EUserGameCenterResult.ErrorBlacklisted;
            }
            _callbackOnSubmitRanking(result);
            _callbackOnSubmitRanking = null;
        }
    }
}
