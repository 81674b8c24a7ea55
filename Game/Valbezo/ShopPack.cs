/*
 * Sells a group of shop items for the shop's money as one entry. The price is derived from the
 * items' prices, then the price promotion applies to that total. Buying checks every condition
 * first, then takes the money, gives the items, and saves the user settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valbezo
{
    /// <summary>
    /// Several items sold together for money: the price is the sum of its items' prices times
    /// priceRatio; buying gives each item its number.
    /// </summary>
    public class ShopPack : ShopEntry, IShopEntryBuyableWithVirtualMoney
    {
        public ShopPack(string name, float priceRatio, ShopItemInfoWithinPack[] items)
            : base(name, EShopEntryType.E_SHOP_ELEMENT_TYPE_PACK)
        {
            _priceRatio = priceRatio;
            _items = items;
        }

        public IEnumerable<ShopItemInfoWithinPack> Items { get { return _items; } }
        public PricePromo Promo { get; set; }
        public QuantityPromo QuantityPromo { get; set; }

        /// <summary>
        /// For example, items priced 100 and 50 with a ratio of 0.8 give Math.Round(120) = 120.
        /// Math.Round defaults to rounding halves to even, so 2.5 becomes 2.
        /// </summary>
        public int BasePrice { get { return (int)Math.Round(_items.Sum(i => i.Price) * _priceRatio); } }
        public int Price { get { return Promo != null ? Promo.GetPrice(BasePrice) : BasePrice; } }

        public bool CanBeBought
        {
            // The pack can be bought only when its dependencies hold, every item can be given, and
            // the money covers the promoted price.
            get { return DependenciesAreSatisfied && _items.All(i => i.CanBeGiven) && Shop.Instance.CurrentMoney >= Price; }
        }

        public bool Buy()
        {
            if (!CanBeBought)
                return false;

            // The money is taken by giving a negative amount of the shop's money item.
            Shop.Instance.GetShopItem(Shop.Instance.MoneyName).Give(-Price);
            foreach (ShopItemInfoWithinPack info in _items)
                info.Item.Give(info.Quantity * (QuantityPromo != null ? QuantityPromo.Quantity : 1));
            // Progress is saved only after both the money and the items have changed.
            Game.UserSettings.Instance.Synchronize();
            return true;
        }

        private float _priceRatio;
        private ShopItemInfoWithinPack[] _items;
    }
}
