using UnityEngine;
using System;

/// <summary>
/// Static slots that GartaroAdsAndroid writes before each interstitial show or offer call; a newer call
/// replaces the stored callback.
/// </summary>
public class ValbezoGartaroAdsAndroidManager : MonoBehaviour {
	
	public static Valbezo.GartaroAdsAndroid _driver;
	public static Action<bool> _callbackToCheckCoins;
	public static Action<Valbezo.OfferData> _currentOfferwallCoinsReceived = null;

	public void OnOfferwallCoinsReceived(string sSDKAndAmount)
	{
		Debug.Log("OnOfferwallCoinsReceived(" + sSDKAndAmount + ")");
		
		// The message is expected as "context/amount". Text with no '/' throws an index exception.
		// An amount that fails to parse becomes 0, and that result is then dropped by the caller.
		string[] contextAndAmount=sSDKAndAmount.Split(new char[]{'/'}); 
		string context = contextAndAmount[0];
		int amount = 0;
		int.TryParse(contextAndAmount[1], out amount);

		if(_currentOfferwallCoinsReceived != null)
		{
			_currentOfferwallCoinsReceived(new Valbezo.OfferData(amount, string.Empty, _driver, context));
			// This is a one-shot listener, cleared after one delivery, so a second native message
			// without a new request is only logged.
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
		if(_currentOfferwallCoinsReceived != null)
		{
			_currentOfferwallCoinsReceived(new Valbezo.OfferData(0, sError, _driver, string.Empty));
			_currentOfferwallCoinsReceived = null;
		}
	}

	void OnApplicationPause(bool bPause)
	{
		// When the app resumes, the waiting show or coin check is answered once and is then cleared.
		if(bPause == false && _callbackToCheckCoins != null)
		{
			_callbackToCheckCoins(true);
			_callbackToCheckCoins = null;
		}
	}
}
