using UnityEngine;
using Valbezo;

/// <summary>
/// Price and buy widget of one shop entry (an item or a pack), named in the inspector or set by
/// its screen. Its buy button sends OnBuyButtonClick; after a successful buy ExtraBuyButtonClick
/// lets a subclass use what was bought. Not enough coins opens the coins popup.
/// </summary>
public class SerializedPriceEntry : MonoBehaviour
{
    [SerializeField]
    private string _shopEntryName = string.Empty;
    [SerializeField]
    private UILabel _priceLabel;

    private ShopEntry _shopEntry;

    public string ShopEntryName
    {
        get { return _shopEntryName; }
        set { _shopEntryName = value; _shopEntry = null; Refresh(); }
    }

    public ShopEntry ShopEntry
    {
        get
        {
            if (_shopEntry == null && !string.IsNullOrEmpty(_shopEntryName) && Shop.Instance != null)
                _shopEntry = Shop.Instance.GetShopEntry(_shopEntryName);
            return _shopEntry;
        }
        set { _shopEntry = value; _shopEntryName = value != null ? value.Name : string.Empty; Refresh(); }
    }

    protected ShopItem EntryAsItem { get { return ShopEntry != null ? ShopEntry.EntryAsItem : null; } }

    void Start()
    {
        Refresh();
    }

    /// <summary>
    /// Shows the current price (promo included); an owned non-consumable shows none.
    /// </summary>
    public void Refresh()
    {
        UILabel label = _priceLabel != null ? _priceLabel : GetComponentInChildren<UILabel>();
        if (label == null)
            return;
        IShopEntryBuyableWithVirtualMoney entry = ShopEntry != null ? ShopEntry.EntryAsBuyableWithVirtualMoney : null;
        label.text = entry == null || ShopEntry.NonConsumableAndOwned ? string.Empty : entry.Price.ToString();
    }

    void OnBuyButtonClick()
    {
        IShopEntryBuyableWithVirtualMoney entry = ShopEntry != null ? ShopEntry.EntryAsBuyableWithVirtualMoney : null;
        if (entry == null)
        {
            Debug.LogError("[SerializedPriceEntry] No shop entry to buy: " + _shopEntryName);
            return;
        }

        if (entry.CanBeBought && entry.Buy())
        {
            Debug.Log("[SerializedPriceEntry] Bought " + _shopEntryName);
            ExtraBuyButtonClick();
        }
        else if (Shop.Instance.CurrentMoney < entry.Price)
        {
            CoinsPopupManager.DisplayCoinsPopup();
        }
        else
        {
            Debug.LogError("[SerializedPriceEntry] " + _shopEntryName + " cannot be bought.");
        }
        Refresh();
    }

    /// <summary>
    /// Runs after a successful buy.
    /// </summary>
    protected virtual void ExtraBuyButtonClick()
    {
    }
}
