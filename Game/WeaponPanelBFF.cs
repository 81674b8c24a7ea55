/*
 * Runs the weapon menu screen. It holds the colours and upgrade panel that its WeaponItemBFF cards
 * read, hands the upgrade panel to each card in Init, and refreshes every card each time the
 * navigation switch reaches its middle. onSwitchMiddle also sets banners, tabs, the continue
 * button after a mission, and the upgrade tutorial, which disables the other tabs;
 * onSwitchStartExit clears the mission flag and hides the tutorial. Init registers
 * ShowBrandBoostItem with GiftItemManager, and CallbackToNewItem grants coins or an item based on
 * the name string the ad offer returns.
 */
using UnityEngine;
using System;

public class WeaponPanelBFF : MonoBehaviour
{
    public UIButton backButton;
    public ButtonContinueBFF buttonContinue;
    /// <summary>
    /// These colours are read by each WeaponItemBFF for card backgrounds and button text.
    /// </summary>
    public Color activeColor;
    public Color inactiveColor;
    public Color equipTextColor;
    public Color buyTextColor;
    public Color upgradeTextColor;
    public Color fullTextColor;
    public UpgradeScreenBFF upgradePanel;

    [SerializeField]
    TutoMenuManagerBFF _tutoMenuManager;

    [SerializeField]
    private UISprite _brandBoostSprite;

    void Start()
    {
        Init();
    }

    void ShowBrandBoostItem()
    {
        Debug.Log("[WeaponPanel] ShowBrandBoostItem. Offer Available: " + Valbezo.Ads.Instance.IsBrandBoostOfferAvailable());
        if (Valbezo.Ads.Instance.IsBrandBoostOfferAvailable())
        {
            _brandBoostSprite.gameObject.SetActive(true);
            // The Android back handler hides the sprite and clears itself. CallbackToNewItem does
            // the same, so whichever runs first leaves no handler behind.
            NavigationManager.Instance.BackNavigationAndroidHandler = () =>
            {
                _brandBoostSprite.gameObject.SetActive(false);
                NavigationManager.Instance.BackNavigationAndroidHandler = null;
            };
            Valbezo.Ads.Instance.ShowBrandBoostOffer(CallbackToNewItem);
        }
    }

    void CallbackToNewItem(string itemName)
    {
        Debug.Log("[WeaponPanel] Received item: " + itemName);
        _brandBoostSprite.gameObject.SetActive(false);
        NavigationManager.Instance.BackNavigationAndroidHandler = null;

        // A cancelled offer grants nothing, but the sprite and handler are already cleared above.
        if (itemName == "cancelled")
            return;

        // A name without the prefix is only logged. It still reaches the item branch, where
        // Replace removes nothing and the whole name is looked up.
        if (!itemName.StartsWith("BrandBoost_"))
            Debug.LogError("[WeaponPanel] Item doesn't start with BrandBoost while we expected it to");

        if (itemName.StartsWith("BrandBoost_FreeCoins"))
        {
            int amount = 0;
            // "BrandBoost_FreeCoins250" grants 250. If the suffix is not a number, TryParse leaves
            // amount at 0, so 0 coins are given.
            int.TryParse(itemName.Replace("BrandBoost_FreeCoins", string.Empty), out amount);
            Debug.Log("[WeaponPanel] Will give " + amount + " free coins");
            Valbezo.Shop.Instance.GetShopItem(Valbezo.Shop.Instance.MoneyName).Give(amount);
            Valbezo.Game.UserSettings.Instance.Synchronize();
            CoinsPopupManager.DisplayShopResultPopup(Valbezo.PrivateShopInternalFacade.EPurchaseResult.SUCCESS);
        }
        else
        {
            // Replace removes every occurrence of "BrandBoost_", not only the leading one;
            // "BrandBoost_X" looks up "X".
            Valbezo.ShopItem item = Valbezo.Shop.Instance.GetShopItem(itemName.Replace("BrandBoost_", string.Empty));
            if (item == null)
            {
                Debug.LogError("[WeaponPanel] No such item: " + itemName.Replace("BrandBoost_", string.Empty));
                CoinsPopupManager.DisplayShopResultPopup(Valbezo.PrivateShopInternalFacade.EPurchaseResult.INVALID_ITEM);
            }
            else
            {
                item.Give(1);
                Valbezo.Game.UserSettings.Instance.Synchronize();
                CoinsPopupManager.DisplayShopResultPopup(Valbezo.PrivateShopInternalFacade.EPurchaseResult.SUCCESS); // Pretend this is a "shop" purchase even if it's not
            }
        }
    }

    void onSwitchMiddle()
    {
        _brandBoostSprite.gameObject.SetActive(false);
        NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.TopBanner, true);
        if (!ValbezoGame.IsInGame())
        {
            NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.BottomBanner, true);
            TabManagerBFF.Instance.SetCurrentTabButton("Button_Weapons");
        }
        MapMenuScreenBFF.RaiseSceneIsReadyEvent();

        // Init is guarded, so only the first switch does the setup. Every switch still refreshes
        // each card through InitOrRefresh.
        Init();

        WeaponItemBFF[] items = GetComponentsInChildren<WeaponItemBFF>();
        foreach (WeaponItemBFF item in items)
        {
            item.InitOrRefresh();
        }

        if (MainMenuScreenBFF.fromMissions)
        {
            buttonContinue.gameObject.SetActive(true);
            // Back from a mission: the interstitial decides first, the brand-boost offer checks it.
            InterstitialManager.Instance.BackFromInGame();
            GiftItemManager.Instance.BackFromInGame();
        }

        if (TutoManager.ShouldDisplayTutoUpgrade)
        {
            _tutoMenuManager.Activate();
            _tutoMenuManager.DisplayTuto(TutoMenuManagerBFF.ETuto.E_WEAPON_TO_UPGRADE);

            // During the tutorial these tabs are disabled, and the continue button is disabled too
            // when it is shown after a mission.
            TabManagerBFF.Instance.DisableTabButtonByName("Button_Back");
            TabManagerBFF.Instance.DisableTabButtonByName("Button_AirSupport");
            TabManagerBFF.Instance.DisableTabButtonByName("Button_Cup");
            TabManagerBFF.Instance.DisableTabButtonByName("Button_Option");
            if (MainMenuScreenBFF.fromMissions)
            {
                TabManagerBFF.Instance.DisableTabButton(buttonContinue.GetComponent<TabButtonBFF>());
            }
        }

        // The back button appears only during a mission; outside one, the bottom banner request is
        // sent again.
        if (ValbezoGame.IsInGame())
        {
            backButton.gameObject.SetActive(true);
        }
        else
        {
            backButton.gameObject.SetActive(false);
            NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.BottomBanner, true);
        }
    }

    void onSwitchStartExit()
    {
        if (MainMenuScreenBFF.fromMissions)
        {
            buttonContinue.gameObject.SetActive(false);
            // The static flag is cleared on exit, so the next visit that does not come from a
            // mission keeps the continue button hidden.
            MainMenuScreenBFF.fromMissions = false;
        }
        if (TutoManager.ShouldDisplayTutoUpgrade)
        {
            TutoMenuManagerBFF.Instance.HideTuto(TutoMenuManagerBFF.ETuto.E_WEAPON_TO_UPGRADE);
        }
    }

    /// <summary>
    /// Set at the end of Init, so later calls, including the one from onSwitchMiddle, return
    /// immediately.
    /// </summary>
    bool bInitialised = false;
    public void Init()
    {
        if (bInitialised)
        {
            return;
        }

        if (ValbezoGame.IsInGame())
        {
            backButton.gameObject.SetActive(true);
        }
        else
        {
            backButton.gameObject.SetActive(false);
        }

        WeaponItemBFF[] items = GetComponentsInChildren<WeaponItemBFF>();
        for (int i = 0; i < items.Length; i++)
        {
            // The panel is assigned before InitOrRefresh. Cards that have not started yet ignore
            // that call and initialise in their own Start.
            items[i].upgradePanel = upgradePanel;
            items[i].InitOrRefresh();
        }

        // Registered once per panel, on the first Init.
        GiftItemManager.Instance.ShowBrandBoostItem = ShowBrandBoostItem;

        bInitialised = true;
    }
}
