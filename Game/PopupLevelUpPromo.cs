/*
 * Offers one discounted shop entry after a level-up or a retry. ShowPopup reads a target, two
 * method names and a level-up flag, then filters the entries tagged IsAPotentialLevelUpItem with
 * ShouldBeRemoved or ShouldBeRemovedRetry. It sorts them with the matching comparer and takes the
 * first. On level-up it swaps that entry's promo for a temporary percentage promo, which
 * CallOnFinish undoes on every close path, and it fills a PromoInfo for the PromoItem view from
 * the entry's name and tags.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Valbezo;

public class PopupLevelUpPromo : AbstractValbezoPopup
{
	[SerializeField]
	private PromoItem _promoItem;
	
	private string _functionName = string.Empty;
	private string _functionNameOnOk = string.Empty;
	private GameObject _target;
	
	private bool _levelUp;
	/// <summary>
	/// Promo the chosen entry had before the level-up promo replaced it; may be null.
	/// </summary>
	private PricePromo _oldPromo;
	
	private ShopEntry _chosenEntry;
	
    public override void ShowPopup(params object[] args)
    {
        // Arguments are cast by position without checks: target, armory method name, level-up
        // flag, OK method name; a missing or mistyped argument throws.
        _target = (GameObject) args[0];
        _functionName = (string) args[1];
		_levelUp = (bool) args[2];
		_functionNameOnOk = (string) args[3];
		
		List<ShopEntry> shopEntries = Shop.Instance.GetShopEntriesWithTag("IsAPotentialLevelUpItem").ToList();
	
		if(_levelUp)
		{
	        shopEntries.RemoveAll(ShouldBeRemoved);
	        shopEntries.Sort(SortFunction);
		}
		else
		{
			shopEntries.RemoveAll(ShouldBeRemovedRetry);
	        shopEntries.Sort(SortFunctionRetry);
		}
			
        // The sort puts the offered entry at the head; if the filter removed every entry, First
        // throws InvalidOperationException.
        _chosenEntry = shopEntries.First();
		
		if(_levelUp && _chosenEntry.EntryAsBuyableWithVirtualMoney != null)
		{
			// Saved so CallOnFinish can put it back once the popup closes.
			_oldPromo = _chosenEntry.EntryAsBuyableWithVirtualMoney.Promo;
			_chosenEntry.EntryAsBuyableWithVirtualMoney.Promo = null;
			
			int moneyOwned = Shop.Instance.GetShopItem(Shop.Instance.MoneyName).OwnedCount;
	        // For a base price of 1000, owning 400 coins makes 500 > 400 and selects 50f, while
	        // owning 600 selects 75f.
	        bool forceHalfPrice = (_chosenEntry.EntryAsBuyableWithVirtualMoney.BasePrice * 0.5f > moneyOwned);
			
			PricePromo levelUpPromo = new PercentagePricePromo(forceHalfPrice ? 50f : 75f);
			levelUpPromo.SetPromo(_chosenEntry);
		}
				
		string shopEntryName = _chosenEntry.Name;
		
		PromoItem.PromoInfo promoInfo = new PromoItem.PromoInfo();
		promoInfo.shopEntryName = shopEntryName;
		
		float fontSize;
		// Each label key is the entry name plus a suffix. The size comes from the matching tag
		// parsed with the invariant culture, so "1.5" reads the same on any device; a missing or
		// unparsable tag gives -1.
		promoInfo.title = new PromoItem.LabelInfo(shopEntryName + "_Title",
		                                          _chosenEntry.HasTag("TitleFontSize") &&
		                                          float.TryParse(_chosenEntry.GetTagValue("TitleFontSize"),
		                                        				 NumberStyles.Any, NumberFormatInfo.InvariantInfo,
		                                                         out fontSize)
		                                          ? fontSize
			                                      : -1f);
		
		promoInfo.subtitle = new PromoItem.LabelInfo(shopEntryName + "_SubTitle",
		                                             _chosenEntry.HasTag("SubTitleFontSize") &&
		                                             float.TryParse(_chosenEntry.GetTagValue("SubTitleFontSize"),
		                                                           NumberStyles.Any, NumberFormatInfo.InvariantInfo,
		                                                            out fontSize)
		                                             	? fontSize
			                                         	: -1f);
				
		promoInfo.description = new PromoItem.LabelInfo(shopEntryName + "_Desc",
		                                                _chosenEntry.HasTag("DescFontSize") &&
		                                                float.TryParse(_chosenEntry.GetTagValue("DescFontSize"),
		                                                               NumberStyles.Any, NumberFormatInfo.InvariantInfo,
		                                                               out fontSize)
													 	? fontSize
			                                        : -1f);
		
		// Every tag starting with OffersMenuSprite adds an extra sprite; tags that FromTag rejects
		// are logged there and skipped here.
		foreach(string tag in _chosenEntry.Tags.Where(tag => tag.StartsWith("OffersMenuSprite")))
		{
			PromoItem.SpriteInfo spriteInfo = PromoItem.SpriteInfo.FromTag(_chosenEntry.GetTagValue(tag));	
			if(spriteInfo != null)
			{
				promoInfo.additionalSprites.Add(spriteInfo);
			}
		}
		
		// Page and page count of 0 make any Label_Page child read "0/0".
		_promoItem.Init(0, 0, promoInfo);
    }
	
	/// <summary>
	/// Level-up filter: removes entries with unsatisfied dependencies, owned non-consumables,
	/// AirSupportFieldRepair, and any item the player can afford at three quarters of its base
	/// price, except AllAirSupportX5PromoLevelUp. With 350 coins, a base price of 400 gives 300
	/// &lt; 350, so the entry is removed; with 250 coins it stays.
	/// </summary>
	private static bool ShouldBeRemoved(ShopEntry shopEntry)
	{
		int moneyOwned = Shop.Instance.GetShopItem(Shop.Instance.MoneyName).OwnedCount;
		
        bool dependenciesAreNotSatisfied = !shopEntry.DependenciesAreSatisfied;
        bool nonConsumableAndOwned = shopEntry.NonConsumableAndOwned;
        bool isLevelUpPromoPack = (shopEntry.Name == "AllAirSupportX5PromoLevelUp");
		bool isFieldRepair = shopEntry.Name == "AirSupportFieldRepair";
        bool affordable = (shopEntry.EntryAsItem != null) && (shopEntry.EntryAsItem.BasePrice * 0.75f < moneyOwned);
		
        return dependenciesAreNotSatisfied || nonConsumableAndOwned || isFieldRepair || (!isLevelUpPromoPack && affordable);
	}
	/// <summary>
	/// Retry filter: keeps only equipped weapon upgrades and AirSupportFieldRepair, and still drops
	/// those with unsatisfied dependencies or owned as non-consumables.
	/// </summary>
	private static bool ShouldBeRemovedRetry(ShopEntry shopEntry)
	{
        bool dependenciesAreNotSatisfied = !shopEntry.DependenciesAreSatisfied;
        bool nonConsumableAndOwned = shopEntry.NonConsumableAndOwned;
		bool isAnEquippedWeaponUpgrade = IsAnEquippedWeaponUpgrade(shopEntry);
        bool isFieldRepair = shopEntry.Name == "AirSupportFieldRepair";
		
        return dependenciesAreNotSatisfied || nonConsumableAndOwned || (!isAnEquippedWeaponUpgrade && !isFieldRepair);
	}
	/// <summary>
	/// True when the name matches an upgrade listed under some weapon info and
	/// AbstractWeapon.GetInstance returns an instance for that weapon; a name in no upgrade list
	/// gives false.
	/// </summary>
	private static bool IsAnEquippedWeaponUpgrade(ShopEntry shopEntry)
	{
		AbstractWeapon.WeaponInfo weaponInfo =  AbstractWeapon.weaponInfoByWeaponType.FirstOrDefault(
				weaponInfoToCheck =>weaponInfoToCheck.ToList().Any(
						upgradeInfo => upgradeInfo.name == shopEntry.Name));

		if(weaponInfo == null)
		{
			return false;
		}

		var weapon = AbstractWeapon.GetWeaponByName(weaponInfo.name);
		var inGameWeapon = AbstractWeapon.GetInstance(weapon);
		
		return (inGameWeapon != null);
	}
	
	/// <summary>
	/// Matches the entry name against the weapon names themselves, not their upgrades.
	/// </summary>
	private static bool IsAWeapon(ShopEntry shopEntry)
	{
		return AbstractWeapon.weaponInfoByWeaponType.Any(weaponInfo => weaponInfo.name == shopEntry.Name);
	}
	
	private static bool IsAWeaponUpgrade(ShopEntry shopEntry)
	{
		return AbstractWeapon.weaponInfoByWeaponType.Any(
						weaponInfoToCheck =>weaponInfoToCheck.ToList().Any(
						upgradeInfo => upgradeInfo.name == shopEntry.Name));
	}
			
	/// <summary>
	/// Level-up ordering in tiers: equipped weapon upgrades, then weapons, then other weapon
	/// upgrades, then the rest; within a tier the cheaper base price comes first. An equipped
	/// upgrade at 800 precedes a weapon at 200 because tiers are compared before prices. A pair in
	/// one tier lacking an item price logs an error and compares equal.
	/// </summary>
	private static int SortFunction(ShopEntry x, ShopEntry y)
	{

		Func<ShopEntry, bool> isEquippedUpgrade = IsAnEquippedWeaponUpgrade;
		
		bool isEquippedWeaponUpgrade = isEquippedUpgrade(x);
		bool isOtherEquippedWeaponUpgrade = isEquippedUpgrade(y);
		if(isEquippedWeaponUpgrade || isOtherEquippedWeaponUpgrade)
		{
			if(!isOtherEquippedWeaponUpgrade) return -1;
			if(!isEquippedWeaponUpgrade) return 1;
			
			if(x.EntryAsItem != null && y.EntryAsItem != null)
			{
				int xPrice = x.EntryAsItem.BasePrice;
				int yPrice = y.EntryAsItem.BasePrice;
				
				// Compares instead of subtracting, so large prices cannot overflow the result.
				return (xPrice < yPrice) ? -1 : ((xPrice == yPrice) ? 0 : 1);
			}
			
			Debug.LogError("[PopupLevelUpPromo] Both shopEntries are equipped-weapons' upgrades but at least one of them is not a shopItem.");
			return 0;
		}

		Func<ShopEntry, bool> isWeapon = IsAWeapon;
		
		bool isSomeWeapon = isWeapon(x);
		bool isSomeOtherWeapon = isWeapon(y);
		
		if(isSomeWeapon || isSomeOtherWeapon)
		{
			if(!isSomeOtherWeapon) return -1;
			if(!isSomeWeapon) return 1;
			
			if(x.EntryAsItem != null && y.EntryAsItem != null)
			{
				int xPrice = x.EntryAsItem.BasePrice;
				int yPrice = y.EntryAsItem.BasePrice;
				
				return (xPrice < yPrice) ? -1 : ((xPrice == yPrice) ? 0 : 1);
			}
			
			Debug.LogError("[PopupLevelUpPromo] Both shopEntries are weapons but at least one of them is not a shopItem.");
			return 0;
		}
		
		Func<ShopEntry, bool> isUpgrade = IsAWeaponUpgrade;
		
		bool isSomeWeaponUpgrade = isUpgrade(x);
		bool isSomeOtherWeaponUpgrade = isUpgrade(y);
		if(isSomeWeaponUpgrade || isSomeOtherWeaponUpgrade)
		{
			if(!isSomeOtherWeaponUpgrade) return -1;
			if(!isSomeWeaponUpgrade) return 1;
			
			if(x.EntryAsItem != null && y.EntryAsItem != null)
			{
				int xPrice = x.EntryAsItem.BasePrice;
				int yPrice = y.EntryAsItem.BasePrice;
				
				return (xPrice < yPrice) ? -1 : ((xPrice == yPrice) ? 0 : 1);
			}
			
			Debug.LogError("[PopupLevelUpPromo] Both shopEntries are upgrades but at least one of them is not a shopItem.");
			return 0;
		}
		
		if(x.EntryAsBuyableWithVirtualMoney != null && y.EntryAsBuyableWithVirtualMoney != null)
		{
		    int xPrice = x.EntryAsBuyableWithVirtualMoney.BasePrice;
		    int yPrice = y.EntryAsBuyableWithVirtualMoney.BasePrice;
		
		    return (xPrice < yPrice) ? -1 : ((xPrice == yPrice) ? 0 : 1);		
		}
		
		Debug.LogError("[PopupLevelUpPromo] Both shopEntries are neither upgrades, nor weapons but at least one of them is not a shopItem.");
		return 0;
	}
	
	/// <summary>
	/// Retry ordering: non-consumable items come first, cheapest first among them; then entries
	/// buyable with virtual money, by price; then those not buyable that way.
	/// </summary>
	private static int SortFunctionRetry(ShopEntry x, ShopEntry y)
	{
		bool xIsNonConsumable = (x.EntryAsItem != null) && (!x.EntryAsItem.Consumable);
		bool yIsNonConsumable = (y.EntryAsItem != null) && (!y.EntryAsItem.Consumable);
		
		if(xIsNonConsumable || yIsNonConsumable)
		{
			if(!yIsNonConsumable)
			{
				return -1;
			}
			
			if(!xIsNonConsumable)
			{
				return 1;
			}
			
			// Both flags are true here, so both EntryAsItem values are non-null.
			int xPrice = x.EntryAsItem.BasePrice;
			int yPrice = y.EntryAsItem.BasePrice;
			
			return (xPrice < yPrice) ? -1 : ((xPrice == yPrice) ? 0 : 1);
		}
		
		if(x.EntryAsBuyableWithVirtualMoney != null && y.EntryAsBuyableWithVirtualMoney != null)
		{
		    int xPrice = x.EntryAsBuyableWithVirtualMoney.BasePrice;
		    int yPrice = y.EntryAsBuyableWithVirtualMoney.BasePrice;
		
		    return (xPrice < yPrice) ? -1 : ((xPrice == yPrice) ? 0 : 1);		
		}
		
		if(x.EntryAsBuyableWithVirtualMoney != null)
		{
			return -1;
		}
		if(y.EntryAsBuyableWithVirtualMoney != null)
		{
			return 1;
		}
		
		return 0;
	}
	
    /// <summary>
    /// Mirrors the condition in ShowPopup: drops the temporary promo, restores _oldPromo if there
    /// was one, then closes. Both buttons and the back action come through here, so the level-up
    /// discount does not outlive the popup.
    /// </summary>
    private void CallOnFinish()
    {
		if(_levelUp && _chosenEntry.EntryAsBuyableWithVirtualMoney != null)
		{
			_chosenEntry.EntryAsBuyableWithVirtualMoney.Promo = null;
			
			if(_oldPromo != null)
			{
				_oldPromo.SetPromo(_chosenEntry);
			}
		}

        OnFinish();
    }
	
	public override void OnBackActionCalled()
	{
		OnClickOk();
	}
	
	private void OnClickOk()
	{		
		// The message is sent before the promo is restored and the popup closes; a missing
		// receiver is ignored.
		_target.SendMessage(_functionNameOnOk, SendMessageOptions.DontRequireReceiver);
		CallOnFinish();
	}
	
	private void OnClickArmory()
	{			
		// Sent with Unity's default options, so a target without a receiver logs an error, unlike
		// the OK path.
		_target.SendMessage(_functionName);
		CallOnFinish();
	}
}
