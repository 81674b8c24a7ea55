/*
 * Wraps an optional billing driver behind a lazily created singleton, so callers can buy, restore
 * and price in-app products whether or not a driver exists. BuyItem sets the _buying flag, and the
 * result comes back through OnPurchaseCompleted. That method grants qualifying purchases through
 * Shop, clears the flag and raises PurchaseCompleted. Without a driver, every call reports failure
 * or returns an empty value. Money is read and written through the shop item named by
 * Shop.MoneyName.
 */
using System;
using UnityEngine;

namespace Valbezo
{
    public class PrivateShopInternalFacade
    {
        #region Constructors
        private PrivateShopInternalFacade()
        {
            // The driver exists only when the platform reports this plugin as enabled. Otherwise
            // _driver stays null and every method below falls back to a failure or empty result.
            if (PlatformBridge.Instance.IsPluginEnabled("com.valbezo.billinghub"))
                _driver = new BillingHubShop();

            _enabled = _driver != null;
            _buying = false;
        }

        private static PrivateShopInternalFacade _instance = null;
        public  static PrivateShopInternalFacade  Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new PrivateShopInternalFacade();

                return _instance;
            }
        }
        #endregion
        
        #region Data

        /// <summary>
        /// OnPurchaseCompleted receives these as ints in declaration order: 0 SUCCESS, 1 CANCEL, 2
        /// INVALID_ITEM, 3 ALREADY_BOUGHT, 4 FAILED.
        /// </summary>
        public enum EPurchaseResult
        {
            SUCCESS = 0,
            CANCEL,
            INVALID_ITEM,
            ALREADY_BOUGHT,
            FAILED
        };

        #endregion
        
        #region Methods

        public event Action<string, EPurchaseResult> PurchaseCompleted;

        public bool Init()
        {
            return _driver != null && _driver.init();
        }

        public bool Buying
        { get { return _buying; } }

        public bool Enabled 
        { 
            get { return _enabled; }
        }

        /// <summary>
        /// Only one purchase runs at a time; a call made while one is pending reports FAILED for
        /// the new name and returns false.
        /// </summary>
        public bool BuyItem(string inAppName)
        {
            if (_buying)
            {
                OnPurchaseCompleted(inAppName, (int)EPurchaseResult.FAILED);
                return false;
            }

            // Set before asking the driver, so OnPurchaseCompleted can tell a purchase in flight
            // from an unsolicited ALREADY_BOUGHT. A refusal from the driver clears it again.
            _buying = true;
	        bool success = _driver != null && _driver.buyItem(inAppName);
            if (!success)
            {
                OnPurchaseCompleted(inAppName, (int)EPurchaseResult.FAILED);
                _buying = false;
            }
            return success;
        }

        public bool RestoreItems()
        {
            if (_driver != null)
            {
                _driver.RestoreItems();
                return true;
            }
            else
                return false;
        }

        public bool InAppsCanBeRestored
        {
            get
            {
                return _driver != null && _driver.CanRestoreItems;
            }
        }

        public string GetItemPriceAsString(string inAppName)
        {
            if (_driver != null)
                return _driver.getItemPriceAsString(inAppName);

            return string.Empty;
        }

        public void OnPurchaseCompleted(string inAppName, int iResult)
        {
            var eResult = (EPurchaseResult)iResult;
            // SUCCESS always grants. ALREADY_BOUGHT grants only when no purchase is pending, so
            // iResult 3 arriving with _buying false restores the in-app through
            // Shop.RestoreNonConsumable.
            if ((!_buying && eResult == EPurchaseResult.ALREADY_BOUGHT) || eResult == EPurchaseResult.SUCCESS)
            {
	            Shop.Instance.RestoreNonConsumable(inAppName);
            }
            else
            {
                Debug.Log("[Shop] Shop.cs OnPurchaseCompleted " + inAppName + " " + iResult);
            }

            // Cleared for every result; listeners then get the enum value rather than the raw int.
            _buying = false;
            if (PurchaseCompleted != null)
                PurchaseCompleted(inAppName, eResult);
        }
        
        public int CurrentMoney
        {
            get
            {
                // Reads the OwnedCount of the money item, or 0 when the money name matches no
                // item.
                ShopItem money = Shop.Instance.GetShopItem(Shop.Instance.MoneyName);
                if (money != null)
                    return money.OwnedCount;
                else
                    return 0;
            }
            private set
            {
                ShopItem money = Shop.Instance.GetShopItem(Shop.Instance.MoneyName);
                if (money != null)
                    money.Give(value - money.OwnedCount, false);
            }
        }

        public bool SpendMoney(int amount)
        {
            if (CurrentMoney >= amount)
            {
                CurrentMoney -= amount;
                return true;
            }
            else
                return false;
        }
        #endregion

        #region Members
        private ShopDriver _driver;
        private bool _enabled;
        private bool _buying;
        #endregion
    }
}
