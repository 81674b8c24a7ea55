/*
 * Drives the "new item" and "promo" badges of a shop tab. The new-item badge shows when one of the
 * listed items that is unowned or consumable unlocks exactly at the player's current level index
 * and the tab has not been visited at that level. The promo badge shows when such an item has a
 * promo and its dependencies are satisfied. VisitMenu stores the visited flag per menu and level,
 * and while the object is enabled, ownership changes on the non-consumable items trigger Refresh.
 */
using UnityEngine;
using System.Collections.Generic;
using Valbezo;
using Game = Valbezo.Game;

public class TabButtonNewItemsOrPromoBFF : MonoBehaviour {

	[SerializeField] private List<string>	_shopItems = new List<string>();
	[SerializeField] private string			_menu = "Armory";
	[SerializeField] private UISprite		_displayedSpriteNewItem;
	[SerializeField] private UISprite		_displayedSpritePromo;
	
	public void VisitMenu()
	{
		// Once user visits a Tab (from Loadout, Armory...) we remove from 
		// the tab button, the "notify" base on level progression (new item)
		
		Game.UserSettings.Instance.SetStoredValue(Valbezo.Game.EEnvDict.Player, "HasVisited" + _menu + "AtLevelIndex" + ScoreManager.LevelIndex, true);		
	}
	
	void OnEnable()
	{
		foreach(string itemName in _shopItems)
		{
			ShopItem itemShop = Shop.Instance.GetShopItem(itemName);
			
			if(itemShop != null && !itemShop.Consumable)
			{
				itemShop.OwnedCountHasChanged += OwnedCountHasChanged;
			}
		}
	}
	
	void OnDisable()
	{
		foreach(string itemName in _shopItems)
		{
			ShopItem itemShop = Shop.Instance.GetShopItem(itemName);
			
			if(itemShop != null && !itemShop.Consumable)
			{
				// Uses the same filter as OnEnable, so each handler added there is removed here.
				itemShop.OwnedCountHasChanged -= OwnedCountHasChanged;
			}
		}
	}
	
	void OwnedCountHasChanged(Valbezo.ShopItem sender, int newCount)
	{
		Refresh();
	}
	
	public void Refresh()
	{
		int playerLevel = ScoreManager.LevelIndex;
		
				bool needsToDisplayNewItemSprite = false;
		bool needsToDisplayPromoSprite = false;
		
		bool	bHasVisited;
		if (Valbezo.Game.UserSettings.Instance.GetStoredValue(
				Valbezo.Game.EEnvDict.Player, 
				"HasVisited" + _menu + "AtLevelIndex" + ScoreManager.LevelIndex, 
				out bHasVisited) && bHasVisited)
		{
			needsToDisplayNewItemSprite = false;
			if (_displayedSpriteNewItem != null)
				_displayedSpriteNewItem.gameObject.SetActive(false);
		}
		
		foreach(string itemName in _shopItems)
		{
			ShopItem itemShop = Shop.Instance.GetShopItem(itemName);
			
			if(itemShop != null && (itemShop.Consumable || !itemShop.IsOwned))
			{
				// new item
				if (!needsToDisplayNewItemSprite && !bHasVisited)
				{
					// Only a GameplayDependency on the save key "playerLevelIndex" counts as the
					// unlock level; an item without one never raises the new-item badge.
					GameplayDependency dependency = (GameplayDependency)(itemShop.Dependencies.Find(delegate (Dependency d) {return d.GetType() == typeof(GameplayDependency) && ((GameplayDependency)d).SaveKey == "playerLevelIndex";}));
						
					if (dependency != null)
					{
						int requiredLevel = dependency.IntCompareValue;
						
						if (dependency.Operation != GameplayDependency.EOperation.E_OPERATION_INT_GREATER && dependency.Operation != GameplayDependency.EOperation.E_OPERATION_INT_GREATER_OR_EQUAL)
							Debug.LogError("[TabButtonNewItemsOrPromo] unexpected dependency operation, assuming E_OPERATION_INT_GREATER_OR_EQUAL.");
						
						// A strict greater-than becomes greater-or-equal by adding one: "> 3"
						// requires level 4, so the badge shows only while the player's level index
						// is exactly 4.
						requiredLevel += dependency.Operation == GameplayDependency.EOperation.E_OPERATION_INT_GREATER ? 1 : 0;
						
						if (requiredLevel == playerLevel)
						{
							needsToDisplayNewItemSprite = true;
						}
					}
				}
				
				if (!needsToDisplayPromoSprite)
				{
					if (itemShop.HasPromo && itemShop.DependenciesAreSatisfied)
					{
						needsToDisplayPromoSprite = true;
					}
				}

				// Stops scanning once both badges are decided; after a visit the new-item badge
				// cannot turn on, so finding a promo is enough.
				if (needsToDisplayPromoSprite && (needsToDisplayNewItemSprite || bHasVisited))
					break;
			}
		}

		// rigth top corner
		if (_displayedSpriteNewItem != null)
			_displayedSpriteNewItem.gameObject.SetActive(needsToDisplayNewItemSprite);
		
		if (_displayedSpritePromo != null)
			_displayedSpritePromo.gameObject.SetActive(needsToDisplayPromoSprite);
	}
}
