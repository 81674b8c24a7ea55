/*
 * Fills one pack in the currency purchase popup from the shop in-app named by inAppName and starts
 * its purchase on click. Init shows the paid quantity, any bonus taken from the "FreeMoney" tag
 * and the store price. ActionClick looks the in-app up again and, depending on whether the shop is
 * enabled or already buying, shows a no-shop, busy or buying popup before calling Buy.
 */
using UnityEngine;
using Valbezo;

public class DollarPurchaseItem : MonoBehaviour
{
    [SerializeField]
    private UILabel _amountLabel;

    [SerializeField]
    private UILabel _freeAmountLabel;

    [SerializeField]
    private UILabel _freeLabel;

    [SerializeField]
    private UILabel _realMoneyPrice;

    [SerializeField]
    private string inAppName = string.Empty;

    private PopupDollar _enclosingPopup;

    /// <summary>
    /// Example: a first item of quantity 1200 with FreeMoney "200" shows 1000 and "+200"; a
    /// FreeMoney value that is not an integer hides both bonus labels and shows the full 1200.
    /// </summary>
    public void Init(PopupDollar popup)
    {
        Valbezo.ShopInApp shopInApp = Valbezo.Shop.Instance.GetShopInApp(inAppName);
        _enclosingPopup = popup;

        if (shopInApp != null)
        {
            if (shopInApp.GetItemCount() != 1)
                Debug.LogError("[DollarPurchaseItem] Bad configuration! A dollar pack has seral items... defaulting to the first one.");

            int freeDollars = 0;

            if (shopInApp.HasTag("FreeMoney"))
            {
                string freeDollarsStr = shopInApp.GetTagValue("FreeMoney");
                if (int.TryParse(freeDollarsStr, out freeDollars))
                {
                    _freeAmountLabel.text = "+" + shopInApp.GetTagValue("FreeMoney");
                    _freeAmountLabel.gameObject.SetActive(true);
                    _freeLabel.gameObject.SetActive(true);
				}
                else
                {
                    // TryParse leaves 0 on failure; the reset keeps the paid amount equal to the
                    // full quantity.
                    freeDollars = 0;
                    _freeAmountLabel.gameObject.SetActive(false);
                    _freeLabel.gameObject.SetActive(false);
                }
            }
            else
            {
                _freeAmountLabel.gameObject.SetActive(false);
                _freeLabel.gameObject.SetActive(false);
            }

            // Only the first item counts, even when the pack holds several.
            _amountLabel.text = (shopInApp.GetItemAt(0).Quantity - freeDollars).ToString();

            if (_realMoneyPrice != null)
            {
                _realMoneyPrice.text = shopInApp.DisplayedPrice;
            }
        }
        else
        {
            Debug.LogError("[DollarPurchaseItem] Unable to find the shop in-app " + inAppName);
        }
    }

    private void ActionClick()
    {
        Valbezo.ShopInApp shopInApp = Valbezo.Shop.Instance.GetShopInApp(inAppName);

        if (shopInApp == null)
        {
            Debug.LogError("[DollarPurchaseItem] Should not be here. in-app can't be null.");
            return;
        }

        if (!Valbezo.PrivateShopInternalFacade.Instance.Enabled)
        {
            CoinsPopupManager.DisplayShopNoShopPopup();
        }
        else if (Valbezo.PrivateShopInternalFacade.Instance.Buying)
        {
            CoinsPopupManager.DisplayShopBusyPopup();
        }
        else
        {
            // The buying popup opens before Buy is called, so it is already showing while the
            // purchase starts.
            CoinsPopupManager.DisplayShopBuyingPopup(shopInApp);
            if (!shopInApp.Buy())
            {
                Debug.LogError("[DollarPurchaseItem] Should not be here. A coins in-app should always be available");
            }
        }
    }
}
