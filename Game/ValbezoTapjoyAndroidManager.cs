/*
 * Scene-side receiver for the Tapjoy plugin's results. Offer-wall rewards arrive as a string and
 * answer the single static listener. Interstitial completion is signalled when the app resumes
 * from pause.
 */
using System;
using UnityEngine;
using Valbezo;
using Valbezo.Game;
public class ValbezoTapjoyAndroidManager : MonoBehaviour
{
	public static Action<bool> _callbackToCheckCoins;

	public static Action<Valbezo.OfferData> _currentOfferwallCoinsReceived = null;
	public static Valbezo.TapjoyAndroid _driver;

	public ValbezoTapjoyAndroidManager()
	{		
	}
	
	public void OnOfferwallCoinsReceived(string sSDKAndAmount)
	{
		Debug.Log("OnOfferwallCoinsReceived(" + sSDKAndAmount + ")");
		int rewardCount = 0;
		// Expects "id/amount": "r7/25" gives id r7 and 25 coins, and an amount that fails to parse
		// gives 0.
		string[] sSDKAndAmountTb = sSDKAndAmount.Split('/');
		string id = sSDKAndAmountTb[0];
		int.TryParse( sSDKAndAmountTb[1], out rewardCount);
		if(_currentOfferwallCoinsReceived != null)
		{	
			_currentOfferwallCoinsReceived(new OfferData(rewardCount , string.Empty, _driver, id) );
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
			// An error answers the listener with zero coins and the error text, then clears it.
			_currentOfferwallCoinsReceived(new OfferData(0 , sError, _driver, string.Empty) );
			_currentOfferwallCoinsReceived = null;
		}
	}
	private void OnApplicationPause(bool bPause)
	{
		// Resuming after the interstitial answers its callback with true, once.
		if (bPause == false)
		{
			if(_callbackToCheckCoins != null)
			{
				_callbackToCheckCoins(true);
				_callbackToCheckCoins=null;
			}
		}
	}
}
