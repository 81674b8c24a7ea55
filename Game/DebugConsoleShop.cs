/*
 * Debug-console commands for the shop: they initialise it, buy items, grant free currency, query
 * prices and state, and restore purchases, logging each return value. Purchase results arrive
 * later through the PurchaseCompleted event, which this component listens to while it exists.
 */
using UnityEngine;

using Valbezo;
using Valbezo.Game;
using Valbezo.Utils;

// DebugConsole for handling shop events
public class DebugConsoleShop  : MonoBehaviour
{
	public void Awake()
	{
		// Subscribed in Awake and removed in OnDestroy, so the facade's event stops calling this
		// component once it is destroyed.
		PrivateShopInternalFacade.Instance.PurchaseCompleted += OnPurchaseCompleted;
	}

	public void OnDestroy()
	{
		PrivateShopInternalFacade.Instance.PurchaseCompleted -= OnPurchaseCompleted;
	}

	public void OnPurchaseCompleted(string sItemId, PrivateShopInternalFacade.EPurchaseResult eResult)
	{
		Debug.Log("[DebugConsoleShop] Item " + sItemId + " purchase has completed with result: " + eResult);
	}
       
    public void ShopInit(object[] args)
    {		
		bool lIsInit = Shop.Instance.Init();
		Debug.Log("Shop.Init() returned: " + lIsInit);
    }
    
    //Just Buy     
    public void ShopBuy(object[] args)
    {
    	if(args.Length <= 0)
		{
			Debug.LogError("Not enough args");
			return;
		}
		
		// A non-string argument yields null here rather than an exception.
		string lItemId = args[0] as string;
		bool lBuyOk = PrivateShopInternalFacade.Instance.BuyItem(lItemId);
		Debug.Log("Shop.BuyItem() returned: " + lBuyOk);
    }
    
     //Give free money     
    public void FreeMoneyShop(object[] args)
    {
    	if(args.Length <= 0)
		{
			Debug.LogError("Not enough args");
			return;
		}
		
		string lItem = Shop.Instance.MoneyName;
		ShopItem lItemShop = Shop.Instance.GetShopItem(lItem);

		// Only a boxed long converts; an int, a string or null gives a null value, and the int
		// cast below then throws.
		long? val = args[0] as long?;

			int iVal = (int)val;
		
		// The currency item is looked up by Shop.Instance.MoneyName and given the amount; the log
		// shows the original long.
		bool lBuyOk = lItemShop.Give(iVal, false);
		Debug.Log("Shop.FreeMoney() returned: " + lBuyOk + " for " + val.Value);
    }
    
    //Get price in string    
    public void ShopGetItemPrice(object[] args)
    {
    	if(args.Length <= 0)
		{
			Debug.LogError("Not enough args");
			return;
		}
    	
    	string lItemId = args[0] as string;
		string lItemPrice = PrivateShopInternalFacade.Instance.GetItemPriceAsString(lItemId);
		Debug.Log("Shop.GetItemPriceAsString() returned: " + lItemPrice);
    }
     
     //Get is enabled  
	public void ShopIsEnabled(object[] args)
    {
    	bool lIsEnabled = PrivateShopInternalFacade.Instance.Enabled;
		Debug.Log("Shop.IsEnabled() returned: " + lIsEnabled);
    }
 
    public void RestoreItems(object[] args)
    {
    	PrivateShopInternalFacade.Instance.RestoreItems();
    }
}
