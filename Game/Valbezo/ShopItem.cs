using System;
using Valbezo.Game;

namespace Valbezo
{
    /// <summary>
    /// A thing the player owns a count of: the money, a weapon, an upgrade, an air support...
    /// The count is stored as an int in UserSettings (E_ENV_RUN, key = the item's name); a non-consumable
    /// has 0 or 1.
    /// </summary>
    public class ShopItem : ShopEntry, IShopEntryBuyableWithVirtualMoney
    {
        public ShopItem(string name, bool consumable, bool canBeBoughtAlone, int price)
            : base(name, EShopEntryType.E_SHOP_ELEMENT_TYPE_ITEM)
        {
            Consumable = consumable;
            _canBeBoughtAlone = canBeBoughtAlone;
            BasePrice = price;
        }

        public bool Consumable { get; private set; }
        public int BasePrice { get; private set; }
        public PricePromo Promo { get; set; }
        public QuantityPromo QuantityPromo { get; set; }
        public bool HasPromo { get { return Promo != null || QuantityPromo != null; } }
        public int Price { get { return Promo != null ? Promo.GetPrice(BasePrice) : BasePrice; } }

        #region Owned count
        public int OwnedCount
        {
            get
            {
                int ownedCount;
                UserSettings.Instance.GetStoredValue(EEnvDict.E_ENV_RUN, Name, out ownedCount);
                return ownedCount;
            }
        }

        public bool IsOwned { get { return OwnedCount > 0; } }
        public override bool NonConsumableAndOwned { get { return !Consumable && IsOwned; } }

        public bool IsVirtuallyOwned(VirtualShopSave virtualSave)
        {
            int ownedCount;
            return virtualSave.ownedCounts.TryGetValue(Name, out ownedCount) ? ownedCount > 0 : IsOwned;
        }

        /// <summary>Stores the count (kept to 0 or 1 for a non-consumable) and raises OwnedCountHasChanged if it changed.</summary>
        public void SetOwnedCount(int ownedCount)
        {
            ownedCount = Math.Max(0, Consumable ? ownedCount : Math.Min(ownedCount, 1));
            if (ownedCount == OwnedCount)
                return;

            UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_RUN, Name, ownedCount);
            RaiseOwnedCountHasChanged(this, ownedCount);
        }

        public bool Give(int count)
        {
            return Give(count, false);
        }

        /// <summary>Adds count (a negative count spends); refused if fewer are owned. synchronize saves the settings file.</summary>
        public bool Give(int count, bool synchronize)
        {
            int ownedCount = OwnedCount + count;
            if (ownedCount < 0)
                return false;

            SetOwnedCount(ownedCount);
            if (synchronize)
                UserSettings.Instance.Synchronize();
            return true;
        }

        /// <summary>Takes one; false for a non-consumable or when none is owned.</summary>
        public bool UseConsumable()
        {
            if (!Consumable || OwnedCount <= 0)
                return false;

            SetOwnedCount(OwnedCount - 1);
            return true;
        }
        #endregion

        #region Buying
        public bool Buyable { get { return _canBeBoughtAlone && (Consumable || !IsOwned); } }

        public bool PlayerHasEnoughMoney()
        {
            return Shop.Instance.CurrentMoney >= Price;
        }

        public bool CanBeBought { get { return Buyable && DependenciesAreSatisfied && PlayerHasEnoughMoney(); } }

        /// <summary>Pays the current price in money and gives one (or the quantity promo's count), then saves.</summary>
        public bool Buy()
        {
            if (!CanBeBought)
                return false;

            Shop.Instance.GetShopItem(Shop.Instance.MoneyName).Give(-Price);
            Give(QuantityPromo != null ? QuantityPromo.Quantity : 1, true);
            return true;
        }
        #endregion

        private bool _canBeBoughtAlone;
    }
}
