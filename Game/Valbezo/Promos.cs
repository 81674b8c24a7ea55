using System;
using System.Globalization;
using UnityEngine;

namespace Valbezo
{
    /// <summary>
    /// A promo of the shop XML: &lt;Promo type="Percentage:75" date="2014-12-20/2014-12-31" ids="A,B"/&gt;.
    /// type is "Percentage:&lt;share of the price paid&gt;" or "Quantity:&lt;count given per purchase&gt;";
    /// date is the first and last day it runs; ids are the items and packs it applies to.
    /// </summary>
    public abstract class AbstractPromo
    {
        public static AbstractPromo CreatePromo(string type, string date, string ids)
        {
            string[] typeAndValue = type.Split(':');
            string[] days = date.Split('/');
            float value;
            DateTime firstDay = DateTime.MinValue, lastDay = DateTime.MinValue;
            AbstractPromo promo = null;
            if (typeAndValue.Length == 2 && days.Length == 2
             && float.TryParse(typeAndValue[1], NumberStyles.Float, CultureInfo.InvariantCulture, out value) && value > 0
             && DateTime.TryParse(days[0], CultureInfo.InvariantCulture, DateTimeStyles.None, out firstDay)
             && DateTime.TryParse(days[1], CultureInfo.InvariantCulture, DateTimeStyles.None, out lastDay))
            {
                if (typeAndValue[0] == "Percentage")
                    promo = new PercentagePricePromo(value);
                else if (typeAndValue[0] == "Quantity")
                    promo = new QuantityPromo((int)value);
            }

            if (promo == null)
            {
                Debug.LogError("[Shop] Malformed promo: type=" + type + " date=" + date);
                return null;
            }
            promo._firstDay = firstDay.Date;
            promo._lastDay = lastDay.Date;
            promo._ids = ids.Split(',');
            promo._description = type + " " + date + " on " + ids;
            return promo;
        }

        /// <summary>Applies the promo to its entries when today is within its days; true if applied.</summary>
        public bool ActivatePromoIfNecessary()
        {
            DateTime today = DateTime.Now.Date;
            if (_ids == null || today < _firstDay || today > _lastDay)
                return false;

            foreach (string id in _ids)
            {
                IShopEntryBuyableWithVirtualMoney entry = Shop.Instance.GetShopEntryBuyableWithVirtualMoney(id.Trim());
                if (entry != null)
                    Apply(entry);
                else
                    Debug.LogError("[Shop] A promo names " + id + ", which is no item or pack of the shop.");
            }
            return true;
        }

        protected abstract void Apply(IShopEntryBuyableWithVirtualMoney entry);

        public override string ToString() { return GetType().Name + " " + _description; }

        private DateTime _firstDay, _lastDay;
        private string[] _ids;
        private string _description;
    }

    /// <summary>A promo that changes the price of an item or a pack.</summary>
    public abstract class PricePromo : AbstractPromo
    {
        public abstract int GetPrice(int basePrice);

        /// <summary>Installs this promo as the entry's Promo (items and packs only).</summary>
        public void SetPromo(ShopEntry entry)
        {
            if (entry.EntryAsBuyableWithVirtualMoney != null)
                Apply(entry.EntryAsBuyableWithVirtualMoney);
        }

        protected override void Apply(IShopEntryBuyableWithVirtualMoney entry) { entry.Promo = this; }
    }

    /// <summary>The price becomes percent % of the base price (75 = a quarter off).</summary>
    public class PercentagePricePromo : PricePromo
    {
        public PercentagePricePromo(float percent) { _percent = percent; }

        public override int GetPrice(int basePrice) { return (int)Math.Round(basePrice * _percent / 100f); }

        private float _percent;
    }

    /// <summary>Each purchase gives Quantity units (or times a pack's numbers) for the same price.</summary>
    public class QuantityPromo : AbstractPromo
    {
        public QuantityPromo(int quantity) { Quantity = quantity; }

        public int Quantity { get; private set; }

        protected override void Apply(IShopEntryBuyableWithVirtualMoney entry) { entry.QuantityPromo = this; }
    }
}
