using System;
using System.Collections.Generic;
using System.Linq;

namespace Valbezo
{
    /// <summary>
    /// Items sold for real money through the store (PrivateShopInternalFacade); the name is the store's
    /// product id. The items are given when the store answers SUCCESS.
    /// </summary>
    public class ShopInApp : ShopEntry
    {
        public event Action<ShopInApp, PrivateShopInternalFacade.EPurchaseResult> PurchaseCompleteEvent;

        public ShopInApp(string name, ShopItemInfoWithinPack[] items)
            : base(name, EShopEntryType.E_SHOP_ELEMENT_TYPE_IN_APP)
        {
            _items = items;
            PrivateShopInternalFacade.Instance.PurchaseCompleted += OnPurchaseCompleted;
        }

        public IEnumerable<ShopItemInfoWithinPack> Items { get { return _items; } }
        public int GetItemCount() { return _items.Length; }
        public ShopItemInfoWithinPack GetItemAt(int index) { return _items[index]; }

        public bool IsNonConsumableOnly()
        {
            return _items.All(i => i.Item != null && !i.Item.Consumable);
        }

        /// <summary>The store's price text (empty without a store).</summary>
        public string DisplayedPrice { get { return PrivateShopInternalFacade.Instance.GetItemPriceAsString(Name); } }

        /// <summary>Asks the store; false (and a FAILED answer) when it can't.</summary>
        public bool Buy()
        {
            return PrivateShopInternalFacade.Instance.BuyItem(Name);
        }

        private void OnPurchaseCompleted(string inAppName, PrivateShopInternalFacade.EPurchaseResult result)
        {
            // An entry of an earlier load of the shop (or of a downloaded shop under test) stays subscribed: only the live one answers.
            if (inAppName != Name || Shop.Instance.GetShopInApp(Name) != this)
                return;

            if (result == PrivateShopInternalFacade.EPurchaseResult.SUCCESS)
            {
                foreach (ShopItemInfoWithinPack info in _items)
                    if (info.Item != null)
                        info.Item.Give(info.Quantity);
                Game.UserSettings.Instance.Synchronize();
            }

            if (PurchaseCompleteEvent != null)
                PurchaseCompleteEvent(this, result);
        }

        private ShopItemInfoWithinPack[] _items;
    }
}
