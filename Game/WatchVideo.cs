/*
 * Click handler for rewarded videos that pay coins. The first click shows a tutorial popup whose
 * OK button calls OnTutoOkClick by name, and that method stores a flag. Later clicks go straight
 * to the offerwall or the free ad, chosen by _offerWall. Every ad result triggers a check for
 * pending rewarded coins. CallbackToSaveCoins grants each positive offer, updates stored totals,
 * logs analytics and, only when the save succeeds, reports the offers as spent.
 */
using UnityEngine;
using System.Collections.Generic;
using Valbezo;
using Valbezo.Game;
	
public class WatchVideo : MonoBehaviour
{
	private void OnWatchVideoClick()
	{
		//For the tuto we need to init free xstore stock
		bool hasWatchFreeCoins;
		// A missing flag counts as not yet watched.
		if (UserSettings.Instance.GetStoredValue(EEnvDict.E_PRODUCTION, kHasAlreadyWatchFreeCoinsTuto, out hasWatchFreeCoins) == false || hasWatchFreeCoins == false)
		{
			string[] popupArgs = new string[2];
			// The popup calls back through this object's full name and the method name, so
			// renaming OnTutoOkClick breaks the tutorial.
			popupArgs[0] = this.GetFullName();
			popupArgs[1] = "OnTutoOkClick";
			NotificationsManager.AskForPopup(_tutoFree, popupArgs, true);
		}
		else //Alreay watch before
		{
			if (_offerWall) //OfferWall
			{
				Ads.Instance.ShowRewardedAds(ERewardedAdsType.E_OFFERWALL_ADS, true, CallbackToCheckCoins);
			}
			else
			{
				Ads.Instance.ShowRewardedAds(ERewardedAdsType.E_FREE_ADS, true, CallbackToCheckCoins);
			}
		}
	}
	
	void OnEnable()
	{
		// Only hides the object. Nothing here makes it active again.
		bool couldStockFreeCoins = Ads.Instance.IsRewardedAdsAvailable(ERewardedAdsType.E_XSTORE_ADS);
		if (_toBeSetInactiveIfNoFreeCoins != null && couldStockFreeCoins == false)
		{
			_toBeSetInactiveIfNoFreeCoins.SetActive(false);
		}
	}
	
	private void OnTutoOkClick()
	{
		UserSettings.Instance.SetStoredValue(EEnvDict.E_PRODUCTION, kHasAlreadyWatchFreeCoinsTuto, true);
		
		if (_offerWall) //OfferWall
		{
			Ads.Instance.ShowRewardedAds(ERewardedAdsType.E_OFFERWALL_ADS, true, CallbackToCheckCoins);
		}
		else //FreeAds
		{
			Ads.Instance.ShowRewardedAds(ERewardedAdsType.E_FREE_ADS, true, CallbackToCheckCoins);
		}
	}
	
	private void CallbackToCheckCoins(bool result)
	{
		// The coin check runs whether or not the ad succeeded.
		Ads.Instance.CheckRewardedCoinsOnAds(ERewardedAdsType.E_XSTORE_ADS,
		                                     CallbackToSaveCoins);
	}

	/// <summary>
	/// Static so it works without a live component. offers must not be null.
	/// </summary>
	public static void CallbackToSaveCoins(List<OfferData> offers)
	{
		foreach(OfferData offer in offers) 
		{
			if (offer.Amount > 0)
			{
				Shop.Instance.GetShopItem(Shop.Instance.MoneyName).Give(offer.Amount, false);
				
				int transactionsCount = 0;
				int moneyEarned = 0;
				// Missing totals start at 0. Example: stored 2 and 150 with an offer of 50 become
				// 3 and 200.
				if (!UserSettings.Instance.GetStoredValue(EEnvDict.E_PRODUCTION, kTotalNumberOfFreeTransactions, out transactionsCount))
				{
					transactionsCount = 0;
				}
				
				if (!UserSettings.Instance.GetStoredValue(EEnvDict.E_PRODUCTION, kTotalNumberOfCoinsEarnedInFreeTransactions, out moneyEarned))
				{
					moneyEarned = 0;
				}
				
				transactionsCount++;
				moneyEarned += offer.Amount;		
				
				UserSettings.Instance.SetStoredValue(EEnvDict.E_PRODUCTION, kTotalNumberOfFreeTransactions, transactionsCount);
				UserSettings.Instance.SetStoredValue(EEnvDict.E_PRODUCTION, kTotalNumberOfCoinsEarnedInFreeTransactions, moneyEarned);
				
				// analytics:
				Dictionary<string, string> event_params = new Dictionary<string, string>();
				
				event_params.Add("CoinsEarned", offer.Amount.ToString());
				event_params.Add("CurrentMission", ScoreManager.CurrentMissionNumber().ToString());
				event_params.Add("XPLevel", ScoreManager.GetCurrentLevel().ToString());
				event_params.Add("TotalNumberOfFreeTransactions", transactionsCount.ToString());
				event_params.Add("TotalNumberOfCoinsEarnedInFreeTransactions", moneyEarned.ToString());
				
				Analytics.instance.LogEvent ("freeCoinTransactionPurchase", event_params);
				
				CoinsPopupManager.DisplayHasWatchVideo(offer.Amount);
			}

			// ErrorString must not be null.
			if (offer.ErrorString.Length > 0)
			{
				Debug.Log("AdsOfferwall: " + "error = " + offer.ErrorString);
			}
		}

		// The offers are reported as spent only after the save succeeds. Otherwise they stay
		// unspent.
		ESaveValbezoError eSaveError = UserSettings.Instance.Synchronize();
		if (ESaveValbezoError.E_NO_ERROR == eSaveError)
		{
			Ads.Instance.SpendRewardCoins(offers);
		}
	}

	private const string kHasAlreadyWatchFreeCoinsTuto = "HasAlreadyWatchFreeCoinsTuto";
	private const string kTotalNumberOfFreeTransactions = "totalNumberOfFreeTransactions";
	private const string kTotalNumberOfCoinsEarnedInFreeTransactions = "totalNumberOfCoinsEarnedInFreeTransactions";

	[SerializeField] private bool _offerWall;
	[SerializeField] private AbstractValbezoPopup _tutoFree;
	[SerializeField] private GameObject _toBeSetInactiveIfNoFreeCoins;
}
