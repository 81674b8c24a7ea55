/*
 * Shows shop and reward feedback through static methods that reach the single scene instance set
 * in Awake: the coins popup, the buying popup, and localized floating texts for shop states and
 * purchase results. Each method logs an error and shows nothing while no instance exists. Floating
 * texts also need the prefab. Everything is parented under the AnchorCenter found below the UI
 * main camera, and NotificationsManager does the actual display.
 */
using UnityEngine;


public class CoinsPopupManager : MonoBehaviour
{

    [SerializeField] private AbstractValbezoPopup           _coinsPopup;
    [SerializeField] private SkippableFloatingText        _floatingTextPrefab;
    [SerializeField] private PopupBuyingInApp             _buyingPopup;
    /// <summary>
    /// These are localization keys that LocManager resolves only at display time, so editing them
    /// in the inspector changes the text that is shown.
    /// </summary>
    [SerializeField] private string            _shopSuccessKeyLoc = "Menu_InAppPopup_Success"; 
    [SerializeField] private string            _shopCancelKeyLoc = "Menu_InAppPopup_Cancel";
    [SerializeField] private string            _shopBusyKeyLoc = "Menu_InAppPopup_ErrorBusy";
    [SerializeField] private string            _shopNoShopKeyLoc = "Menu_InAppPopup_ErrorNoShop";
    [SerializeField] private string            _shopErrorKeyLoc = "Menu_InAppPopup_ErrorUnknown";
    [SerializeField] private string            _HasWatchVideoKeyLoc = "Menu_FreeCoinsPopup_Success";

    /// <summary>
    /// Awake sets this, and a later Awake overwrites it, so the static methods use whichever
    /// instance awoke last.
    /// </summary>
    static CoinsPopupManager _instance = null;
    void Awake ()
    {
        _instance = this;
    }

    /// <summary>
    /// Shared by the shop messages: it resolves the key to text at call time and shows it as
    /// floating text under the AnchorCenter.
    /// </summary>
    static void DisplayFloatingText (string keyLoc)
    {
        if (_instance != null)
        {
            if (_instance._floatingTextPrefab != null)
            {
                NotificationsManager.AskForFloatingText(_instance._floatingTextPrefab, UICamera.mainCamera.GetComponentInChildren<AnchorCenter>().transform, LocManager.GetLocalisation(keyLoc));
            }
            else
            {
                Debug.LogError("[CoinsPopupManager] Cannot display null floating text.");
            }
        }
        else
        {
            Debug.LogError("[CoinsPopupManager] Cannot display floating text since the manager is not yet instantiated.");
        }
    }

    /// <summary>
    /// Unlike DisplayFloatingText, this checks only the popup and not the instance, so callers
    /// check the instance first.
    /// </summary>
    static void DisplayPopup (AbstractValbezoPopup popup)
    {
        if (popup != null)
        {
            NotificationsManager.AskForPopup(popup, UICamera.mainCamera.GetComponentInChildren<AnchorCenter>().transform);
        }
        else
        {
            Debug.LogError("[CoinsPopupManager] Cannot display null popup.");
        }
    }

    public static void DisplayCoinsPopup ()
    {
        if (_instance == null)
        {
            Debug.LogError("[CoinsPopupManager] No instance!");
            return;
        }
        DisplayPopup(_instance._coinsPopup); 
    }

    public static void DisplayShopBusyPopup ()
    {
        if (_instance == null)
        {
            Debug.LogError("[CoinsPopupManager] No instance!");
            return;
        }
        DisplayFloatingText(_instance._shopBusyKeyLoc); 
    }

    public static void DisplayShopNoShopPopup ()
    {
        if (_instance == null)
        {
            Debug.LogError("[CoinsPopupManager] No instance!");
            return;
        }
        DisplayFloatingText(_instance._shopNoShopKeyLoc); 
    }

    public static void DisplayShopBuyingPopup (Valbezo.ShopInApp inApp)
    {
        if (_instance == null)
        {
            Debug.LogError("[CoinsPopupManager] No instance!");
            return;
        }

        // The purchase item is handed to the popup as its single parameter. It shows at once, in
        // front of the coins popup, so it is listening before the store answers.
        object[] oParms = new object[] {inApp};

        NotificationsManager.AskForPopup(_instance._buyingPopup, UICamera.mainCamera.GetComponentInChildren<AnchorCenter>().transform, oParms, true);
    }

    public static void DisplayShopResultPopup (Valbezo.PrivateShopInternalFacade.EPurchaseResult ePurchaseResult)
    {
        if (_instance == null)
        {
            Debug.LogError("[CoinsPopupManager] No instance!");
            return;
        }

        // SUCCESS and ALREADY_BOUGHT both show the success text, and INVALID_ITEM and FAILED both
        // show the generic error. Any other result shows nothing.
        switch (ePurchaseResult)
        {
            case Valbezo.PrivateShopInternalFacade.EPurchaseResult.SUCCESS:
            case Valbezo.PrivateShopInternalFacade.EPurchaseResult.ALREADY_BOUGHT:
                DisplayFloatingText(_instance._shopSuccessKeyLoc);
            break;
            case Valbezo.PrivateShopInternalFacade.EPurchaseResult.CANCEL:
                DisplayFloatingText(_instance._shopCancelKeyLoc);
            break;
            case Valbezo.PrivateShopInternalFacade.EPurchaseResult.INVALID_ITEM:
            case Valbezo.PrivateShopInternalFacade.EPurchaseResult.FAILED:
                DisplayFloatingText(_instance._shopErrorKeyLoc);
            break;
            default:
            break;
        }
    }

    public static void DisplayHasWatchVideo(int amount)
    {
        if (_instance != null)
        {
            if (_instance._floatingTextPrefab != null)
            {
                // The key is compared only with the empty string, so a field cleared to empty in
                // the inspector logs an error and shows nothing.
                if (_instance._HasWatchVideoKeyLoc == string.Empty)
                {
                    Debug.LogError("[CoinsPopupManager] _HasWatchVideoKeyLoc undefined ! ");
                    return;
                }

                string locName = LocManager.GetLocalisation(_instance._HasWatchVideoKeyLoc);
                // The amount replaces every @Number@ in the localized text; for example, an amount
                // of 50 turns "@Number@ coins" into "50 coins".
                locName = locName.Replace("@Number@", amount.ToString());

                NotificationsManager.AskForFloatingText(_instance._floatingTextPrefab, UICamera.mainCamera.GetComponentInChildren<AnchorCenter>().transform, locName);
            }
            else
            {
                Debug.LogError("[CoinsPopupManager] Cannot display null floating text.");
            }
        }
        else
        {
            Debug.LogError("[CoinsPopupManager] Cannot display floating text since the manager is not yet instantiated.");
        }
    }
}
