using System;
using System.Collections.Generic;
using System.Linq;

namespace Valbezo
{
    /// <summary>
    /// What the shop sells: an item, a pack of items or an in-app (bought with real money).
    /// Entries carry dependencies (all must be satisfied to buy) and tags ("Key=Value" or a bare "Key").
    /// </summary>
    public abstract class ShopEntry
    {
        public enum EShopEntryType
        {
            E_SHOP_ELEMENT_TYPE_ITEM,
            E_SHOP_ELEMENT_TYPE_PACK,
            E_SHOP_ELEMENT_TYPE_IN_APP
        }

        /// <summary>Raised by items with the new owned count.</summary>
        public event Action<ShopItem, int> OwnedCountHasChanged;

        protected ShopEntry(string name, EShopEntryType shopEntryType)
        {
            Name = name;
            ShopEntryType = shopEntryType;
        }

        public string Name { get; private set; }
        public EShopEntryType ShopEntryType { get; private set; }

        /// <summary>The subscribers of OwnedCountHasChanged, so a shop reload can hand them to the new entry.</summary>
        public Action<ShopItem, int> registeredOnOwnedCount { get { return OwnedCountHasChanged; } }

        protected void RaiseOwnedCountHasChanged(ShopItem item, int newCount)
        {
            if (OwnedCountHasChanged != null)
                OwnedCountHasChanged(item, newCount);
        }

        #region Dependencies
        public List<Dependency> Dependencies { get { return _dependencies; } }

        /// <summary>A null dependency (a malformed one, see Dependency.CreateGameplayDependency) is left out.</summary>
        public void AddDependency(Dependency dependency)
        {
            if (dependency != null)
                _dependencies.Add(dependency);
        }

        public void CheckDependenciesIntegrity()
        {
            foreach (Dependency dependency in _dependencies)
                dependency.CheckIntegrity();
        }

        public bool DependenciesAreSatisfied { get { return _dependencies.All(d => d.IsDependencySatisfied()); } }
        #endregion

        #region Tags
        public void AddTag(string tag)
        {
            int separator = tag.IndexOf('=');
            if (separator < 0)
                _tags[tag.Trim()] = string.Empty;
            else
                _tags[tag.Substring(0, separator).Trim()] = tag.Substring(separator + 1).Trim();
        }

        public bool HasTag(string key) { return _tags.ContainsKey(key); }

        public string GetTagValue(string key)
        {
            string value;
            return _tags.TryGetValue(key, out value) ? value : null;
        }

        public IEnumerable<string> Tags { get { return _tags.Keys; } }
        #endregion

        public virtual bool NonConsumableAndOwned { get { return false; } }
        public ShopItem EntryAsItem { get { return this as ShopItem; } }
        public IShopEntryBuyableWithVirtualMoney EntryAsBuyableWithVirtualMoney { get { return this as IShopEntryBuyableWithVirtualMoney; } }

        private List<Dependency> _dependencies = new List<Dependency>();
        private Dictionary<string, string> _tags = new Dictionary<string, string>();
    }

    /// <summary>Items and packs: bought with the shop's money (coins).</summary>
    public interface IShopEntryBuyableWithVirtualMoney
    {
        int BasePrice { get; }
        /// <summary>The price to pay now: BasePrice with the promo applied.</summary>
        int Price { get; }
        PricePromo Promo { get; set; }
        QuantityPromo QuantityPromo { get; set; }
        bool CanBeBought { get; }
        bool Buy();
    }

    /// <summary>An item of a pack or an in-app, with how many of it the pack gives.</summary>
    public class ShopItemInfoWithinPack
    {
        public ShopItemInfoWithinPack(string itemName, int number, bool reducePriceIfAlreadyBought, bool takePromoIntoAccount, bool ignoreGameplayDependencies)
        {
            ItemName = itemName;
            Quantity = number;
            ReducePriceIfAlreadyBought = reducePriceIfAlreadyBought;
            TakePromoIntoAccount = takePromoIntoAccount;
            IgnoreGameplayDependencies = ignoreGameplayDependencies;
        }

        public string ItemName { get; private set; }
        public int Quantity { get; private set; }
        public bool ReducePriceIfAlreadyBought { get; private set; }
        public bool TakePromoIntoAccount { get; private set; }
        public bool IgnoreGameplayDependencies { get; private set; }

        /// <summary>The item in the current shop, null if it has none of that name.</summary>
        public ShopItem Item { get { return Shop.Instance.GetShopItem(ItemName); } }

        /// <summary>The item's share of a pack's price: nothing for a non-consumable already owned when reducePriceIfAlreadyBought.</summary>
        public int Price
        {
            get
            {
                ShopItem item = Item;
                if (item == null || (ReducePriceIfAlreadyBought && item.NonConsumableAndOwned))
                    return 0;
                return (TakePromoIntoAccount ? item.Price : item.BasePrice) * Quantity;
            }
        }

        /// <summary>The item exists and its gameplay dependencies are met, unless the pack ignores them.</summary>
        public bool CanBeGiven
        {
            get
            {
                ShopItem item = Item;
                return item != null && (IgnoreGameplayDependencies || item.Dependencies.All(d => !d.IsGameplayDependency || d.IsDependencySatisfied()));
            }
        }
    }

    /// <summary>
    /// A what-if save: owned counts to use instead of the real ones (for a promo screen asking what
    /// dependencies would give). Items not in it read their real count.
    /// </summary>
    public class VirtualShopSave
    {
        public Dictionary<string, int> ownedCounts = new Dictionary<string, int>();
    }
}
