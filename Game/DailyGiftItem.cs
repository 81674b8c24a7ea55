/*
 * Shows one day's slot in a daily gift row and keeps its state in UserSettings under keys built
 * from dailyGiftName. Init reuses a stored gift and air support drop type. If either is missing,
 * InitNewGift draws a new pair, stores it and shows it. Both gifts are drawn by cumulative weight
 * from the two probability components. The Given key holds the day's mark, which UpdatePreviousDay
 * and AlreadyCameThatDay read and rewrite.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Valbezo.Game;

public class DailyGiftItem : MonoBehaviour {

	/// <summary>
	/// Values are stored as ints under the dailyGiftName key, so renumbering them changes the
	/// meaning of saved data.
	/// </summary>
	public enum DailyGiftBFF
	{
		E_SMALL_LOTTERY = 0,
		E_BIG_LOTTERY = 1,
		E_DOLLARS = 2,
		E_AIR_SUPPORT = 3,
	}

	/// <summary>
	/// Prefix for the three stored keys: the name alone holds the gift, the name plus AirSupport
	/// holds the drop type, and the name plus Given holds the day's mark.
	/// </summary>
	public string dailyGiftName;
	public DailyGiftProbability dailyGiftPercentage;
	public AirSupportDailyGiftProbablity airSupportPercentage;
	
	public UISprite background;
	public UILabel giftName;
	public UISprite checkSprite;
	public UISprite crossSprite;
	public UISprite smallLotterySprite;
	public UISprite bigLotterySprite;
	public UISprite dollars;

	public UISprite airSupportSuppliesSprite;
	public UISprite airSupportAmmoSprite;
	public UISprite airSupportExplosiveSprite;
	public UISprite airSupportBurningSprite;
	public UISprite airSupportHealthSprite;
	
	private DailyGiftBFF _dailyGift;
	private AirSupportManager.EDropType _airSupportGift;

	void Start () {
	}


	public void Init()
	{
		// DisplayGift only turns sprites on, so every icon and mark is hidden first, leaving at
		// most one gift icon visible.
		checkSprite.enabled = false;
		crossSprite.enabled = false;
		smallLotterySprite.enabled = false;
		bigLotterySprite.enabled = false;
		dollars.enabled = false;
		airSupportSuppliesSprite.enabled = false;
		airSupportAmmoSprite.enabled = false;
		airSupportExplosiveSprite.enabled = false;
		airSupportBurningSprite.enabled = false;
		airSupportHealthSprite.enabled = false;

		int gift;
		bool giftFound = UserSettings.Instance.GetStoredValue(EEnvDict.E_ME_ONLY, dailyGiftName, out gift);
		
		int airSupportGift;
		bool airSupportGiftFound = UserSettings.Instance.GetStoredValue(EEnvDict.E_ME_ONLY, dailyGiftName + "AirSupport", out airSupportGift);
		
		int given;
		bool giftAlreadyGiven = UserSettings.Instance.GetStoredValue(EEnvDict.E_ME_ONLY, dailyGiftName + "Given", out given);
		// A stored pair is reused only when both values exist; if either is missing, a fresh pair
		// is drawn, stored and shown.
		if (giftFound && airSupportGiftFound)
		{
			_dailyGift = (DailyGiftBFF)gift;
			_airSupportGift = (AirSupportManager.EDropType)airSupportGift;
			DisplayGift(_dailyGift);
		}
		else
		{
			InitNewGift();
			// InitNewGift has just stored Given as -1, so any older Given read above is ignored
			// and the slot shows no mark.
			given = -1;
		}

		if (giftAlreadyGiven)
		{
			SetChecked(given);	
		}
		else
		{
			SetChecked(-1);	
		}
	}

	/// <summary>
	/// Closes a past day: a stored 1 stays and shows the check, while a missing key or any other
	/// value, such as -1, is saved as 0 and shows the cross.
	/// </summary>
	public void UpdatePreviousDay()
	{
		int given;
		if ( ! UserSettings.Instance.GetStoredValue(EEnvDict.E_ME_ONLY, dailyGiftName+"Given", out given ))
			given = 0;
		if ( given != 1 )
			given = 0 ;
		UserSettings.Instance.SetStoredValue(EEnvDict.E_ME_ONLY, dailyGiftName+"Given", given);
		SetChecked(given);	
	}

	/// <summary>
	/// Returns true only when Given is stored as 1. A missing key is created as -1 and false is
	/// returned, so later calls find a pending day.
	/// </summary>
	public bool AlreadyCameThatDay()
	{
		int given;
		if ( ! UserSettings.Instance.GetStoredValue(EEnvDict.E_ME_ONLY, dailyGiftName+"Given", out given ))
		{
			given = -1;
			UserSettings.Instance.SetStoredValue(EEnvDict.E_ME_ONLY, dailyGiftName+"Given", given);
			return false;
		}
		if ( given == 1 )
		    return true;
		return false;
	}

	/// <summary>
	/// Draws a drop type even when the gift is not air support, and resets Given to -1 so the new
	/// slot starts pending.
	/// </summary>
	public void InitNewGift()
	{
		checkSprite.enabled = false;
		crossSprite.enabled = false;
		smallLotterySprite.enabled = false;
		bigLotterySprite.enabled = false;
		dollars.enabled = false;
		airSupportSuppliesSprite.enabled = false;
		airSupportAmmoSprite.enabled = false;
		airSupportExplosiveSprite.enabled = false;
		airSupportBurningSprite.enabled = false;
		airSupportHealthSprite.enabled = false;
		_dailyGift = DetermineGift();
		_airSupportGift = DetermineAirSupportGift();
		
		UserSettings.Instance.SetStoredValue(EEnvDict.E_ME_ONLY,dailyGiftName, (int)_dailyGift);
		UserSettings.Instance.SetStoredValue(EEnvDict.E_ME_ONLY,dailyGiftName+"AirSupport", (int)_airSupportGift);
		UserSettings.Instance.SetStoredValue(EEnvDict.E_ME_ONLY,dailyGiftName+"Given", -1);
		
		DisplayGift(_dailyGift);
	}

	/// <summary>
	/// Mark codes: 0 shows the cross, -1 shows neither, and any other value, such as 1, shows the
	/// check.
	/// </summary>
	public void SetChecked(int check)
	{
		//Check the daily gift box sprite if player got the item
		if ( check == 0 ) {
			checkSprite.enabled = false;
			crossSprite.enabled = true;
		} else {
			if (check == -1) { 
				checkSprite.enabled = false;
				crossSprite.enabled = false;
			}
			else {
				checkSprite.enabled = true;
				crossSprite.enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Cumulative-weight draw. With weights 50, 30, 20 the total is 100 and Range(0, 100) gives 0
	/// to 99. A roll of 65 passes 50 but is below 80, so index 1 is cast to the drop type. The sum
	/// check only logs, so weights totalling 90 act as relative weights over 0 to 89.
	/// </summary>
	AirSupportManager.EDropType DetermineAirSupportGift()
	{
		List<int> probabilites = airSupportPercentage.GetPropabilities();
		
		int totalProbabiliy = 0;
		for(int i=0;i< probabilites.Count;++i)
		{
			totalProbabiliy +=probabilites[i];
		}
		if (totalProbabiliy != 100)
		{
			Debug.Log("[DailyGift] Sum should be 100.");
		}
		
		int rand = UnityEngine.Random.Range(0,totalProbabiliy);
		int acc = 0;
		for(int i=0;i< probabilites.Count;++i)
		{
			acc +=probabilites[i];
			if (rand < acc) {
				return (AirSupportManager.EDropType)i;	
			}
		}
		
		return (AirSupportManager.EDropType)probabilites[probabilites.Count-1];
	}
	
	/// <summary>
	/// Sets the label key and enables one sprite. The air support case reads the _airSupportGift
	/// field, so that field must be set first; drop types without a case leave the label and
	/// sprites unchanged.
	/// </summary>
	void DisplayGift(DailyGiftBFF dailygift)
	{
		switch(dailygift)
		{
		case DailyGiftBFF.E_SMALL_LOTTERY:
			giftName.KeyLoc = StaticGameData.smallLottery+"Name";
			smallLotterySprite.enabled = true;
			break;
		case DailyGiftBFF.E_BIG_LOTTERY:
			giftName.KeyLoc = StaticGameData.bigLottery+"Name";
			bigLotterySprite.enabled = true;
			break;
		case DailyGiftBFF.E_DOLLARS:
			giftName.KeyLoc = StaticGameData.dollars+"Name";
			dollars.enabled = true;
			break;
		case DailyGiftBFF.E_AIR_SUPPORT:
			switch(_airSupportGift)
			{
			case AirSupportManager.EDropType.E_DROP_TYPE_BOMBS_EXPLOSIVE:
				giftName.KeyLoc = StaticGameData.airSupportAreaBombing;
				airSupportExplosiveSprite.enabled = true;
				break;
			case AirSupportManager.EDropType.E_DROP_TYPE_BOMBS_NAPALM:
				giftName.KeyLoc = StaticGameData.airSupportIncendiaryBombing;
				airSupportBurningSprite.enabled = true;
				break;
			case AirSupportManager.EDropType.E_DROP_TYPE_CRATE_AMMO:
				giftName.KeyLoc = StaticGameData.airSupportAmmoRecovery;
				airSupportAmmoSprite.enabled = true;
				break;
			case AirSupportManager.EDropType.E_DROP_TYPE_CRATE_HEALTH:
				giftName.KeyLoc = StaticGameData.airSupportFieldRepair;
				airSupportHealthSprite.enabled = true;
				break;
			case AirSupportManager.EDropType.E_DROP_TYPE_CRATE_NORMAL:
				giftName.KeyLoc = StaticGameData.airSupportSupplies;
				airSupportSuppliesSprite.enabled = true;
				break;
			}
			break;
		}

	}
	
	/// <summary>
	/// Same cumulative-weight draw as DetermineAirSupportGift, where index i maps to DailyGiftBFF
	/// value i. The weight order must match the enum order, 0 to 3.
	/// </summary>
	DailyGiftBFF DetermineGift()
	{
		List<int> probabilites = dailyGiftPercentage.GetPropabilities();
		
		int totalProbabiliy = 0;
		for(int i=0;i< probabilites.Count;++i)
		{
			totalProbabiliy +=probabilites[i];
		}
		if (totalProbabiliy != 100)
		{
			Debug.Log("[DailyGift] Sum should 100.");
		}
		
		int rand = UnityEngine.Random.Range(0,totalProbabiliy);
		int acc = 0;
		for(int i=0;i< probabilites.Count;++i)
		{
			acc +=probabilites[i];
			if (rand < acc) {
				return (DailyGiftBFF)i;	
			}
		}
		
		return (DailyGiftBFF)probabilites[probabilites.Count-1];
	}
}
