/*
 * Drives one air-support shop entry. It reads the named ShopItem, decides whether the entry is
 * locked, buyable or callable, and sets the action label, price, crate tint and lock overlay to
 * match. Init must run first: it caches child components by type and by name, then calls Refresh,
 * and the panel refreshes the entry again whenever it switches in. A button click either buys and
 * then calls the strike, or just calls it, through AirSupportManager. Refresh runs after every
 * click so the state follows the new owned count.
 */
using Valbezo;
using UnityEngine;

public class AirSupportItemBFF : MonoBehaviour
{
    public AirSupportManager.EDropType airSupportType;
    public string airSupportName;

    private UIButton _buyButton;
    private UILabel _buyLabel;
    private UISprite _crateSprite;
    private SerializedPriceEntry _price;
    private WeaponItemLockedBFF _locked;

    [SerializeField]
    private UILabel _labelNormalPrice;
    [SerializeField]
    private UISprite _spriteDollar;

    /// <summary>
    /// Callable means an owned unit can be launched now. Buyable means a unit must be bought first.
    /// Locked means the item's shop dependencies aren't met.
    /// </summary>
    private enum AirSupportState
    {
        E_CALLABLE,
        E_BUYABLE,
        E_LOCKED,
    }

    private AirSupportState _airSupportState;

    /// <summary>
    /// A locked entry hides the buy button and price, blacks out the crate sprite and shows the
    /// lock overlay. An unlocked entry does the reverse.
    /// </summary>
    private void Unlock(bool unlocked)
    {
        _buyButton.gameObject.SetActive(unlocked);
        _crateSprite.color = unlocked ? Color.white : Color.black;
        _locked.gameObject.SetActive(!unlocked);
        _price.gameObject.SetActive(unlocked);
    }

    public void Refresh()
    {
        ShopItem item = Shop.Instance.GetShopItem(airSupportName);

        if (item != null)
        {
            _labelNormalPrice.enabled =true;
            _spriteDollar.enabled = true;

            // The price widget is bound only when dependencies are met or the item is owned, so a
            // locked, unowned item keeps whatever binding it had.
            if (item.DependenciesAreSatisfied || item.IsOwned)
            {
                if (_price != null)
                {
                    _price.ShopEntry = item;
                }
                else
                {
                    Debug.LogError("[AirSupportItem] _price ( SerializedShopEntry ) is null!!! (1)");
                }
            }

            if (!item.DependenciesAreSatisfied)
            {
                // An owned item with unmet dependencies stays callable in game, so a unit already
                // held can still be used. Outside the game the same item shows as locked.
                if (item.IsOwned && ValbezoGame.IsInGame())
                {
                    _airSupportState = AirSupportState.E_CALLABLE;
                    BuyLabelKeyLoc = "Menu_Call";
                    _labelNormalPrice.enabled = false;
                    _spriteDollar.enabled = false;
                    Unlock(true);
                    if (_price != null)
                    {
                        _price.gameObject.SetActive(true);
                    }
                    else
                    {
                        Debug.LogError("[AirSupportItem] _price ( SerializedShopEntry ) is null!!! (2)");
                    }
                }
                else
                {
                    _airSupportState = AirSupportState.E_LOCKED;
                    if (_locked != null)
                    {
                        _locked.SetShopItem(item);
                    }
                    else
                    {
                        Debug.LogError("[AirSupportItem] _locked ( WeaponItemLocked ) is null!!!");
                    }
                    Unlock(false);
                }
            }
            else
            {
                Unlock(true);
                if (ValbezoGame.IsInGame())
				{
                    // In game, an owned unit turns the button into a plain call with the price
                    // hidden. With none owned, one click buys and then calls.
                    if (item.OwnedCount > 0)
                    {
                        _airSupportState = AirSupportState.E_CALLABLE;
                        BuyLabelKeyLoc = "Menu_Call";
                        _labelNormalPrice.enabled = false;
                        _spriteDollar.enabled = false;
                    }
                    else
                    {
                        _airSupportState = AirSupportState.E_BUYABLE;
                        BuyLabelKeyLoc = "Menu_BuyAndCall";
                    }
                }
                else
				{
                    // Outside the game nothing can be launched, so the entry only offers a
                    // purchase.
                    _airSupportState = AirSupportState.E_BUYABLE;
                    BuyLabelKeyLoc = "Menu_Buy";
                }
            }
        }
    }

    /// <summary>
    /// Setting the key with no cached label only logs an error. Reading it needs _buyLabel to have
    /// been set by Init.
    /// </summary>
    private string BuyLabelKeyLoc
    {
        get { return _buyLabel.KeyLoc; }
        set
        {
            if(_buyLabel != null)
            {
                _buyLabel.KeyLoc = value;
            }
            else
            {
                Debug.LogError("[AirSupportItem] _buyLabel ( UILabel ) is null!!!");
            }
        }
    }

    public void Init()
    {
        _price = GetComponentInChildren<SerializedPriceEntry>();
        _locked = GetComponentInChildren<WeaponItemLockedBFF>();
        _locked.Init();
        _buyButton = GetComponentInChildren<UIButton>();

        // If several labels or sprites share the looked-up name, the last one found is kept.
        UILabel[] labels = GetComponentsInChildren<UILabel>();
        for (int i = 0; i < labels.Length; i++)
        {
            if (labels[i].name.Equals("Label_ActionText"))
            {
                _buyLabel = labels[i];
            }
        }

        UISprite[] sprites = GetComponentsInChildren<UISprite>();
        for (int i = 0; i < sprites.Length; i++)
        {
            if (sprites[i].name.Equals("Sprite_Crate"))
            {
                _crateSprite = sprites[i];
            }
        }

        Refresh();
    }
    private void CallAirSupport(ShopItem airSupport)
    {
        // Outside the game the call is refused and the entry falls back to buyable.
        if (!ValbezoGame.IsInGame())
        {
            _airSupportState = AirSupportState.E_BUYABLE;
            Refresh();
            return;
        }

        // A strike launches only when none is already launched or waiting and a unit can be
        // consumed. Otherwise nothing happens here, and a unit bought just before stays owned.
        if (!AirSupportManager.Instance.LaunchedOrWaiting)
        {
            if (airSupport.UseConsumable())
            {
                AirSupportManager.Instance.LaunchAirSupport(airSupportType);
                NavigationManager.LaunchSwitchStatic(transform.parent.GetComponent<UIPanel>(), null, ETransitionType.None);
                // These two types unlock the achievement when their strike is launched.
                if (airSupport.Name.Equals(StaticGameData.airSupportIncendiaryBombing) || airSupport.Name.Equals(StaticGameData.airSupportAreaBombing))
                {
                    UserGameCenterBFF.Instance.UnlockAchievements(EAchievementsBFF.E_ACHIEVEMENT_02);
                }
            }
        }
    }

    void ActionButtonClick()
    {
        ShopItem airSupportObject = Shop.Instance.GetShopItem(airSupportName);

        if (_airSupportState == AirSupportState.E_BUYABLE)
        {
            // When a purchase is refused, the cause is checked in order. Lacking money opens the
            // coins popup; unmet dependencies and the remaining case only log an error.
            if (!airSupportObject.CanBeBought)
            {
                if (!airSupportObject.DependenciesAreSatisfied)
                {
                    Debug.LogError("[AirSupportItem] Should not be here, all dependencies are satisfied.");
                }
                else if (!airSupportObject.PlayerHasEnoughMoney())
                {
                    CoinsPopupManager.DisplayCoinsPopup();
                }
                else
                {
                    Debug.LogError("[AirSupportItem] Should not be her : Player has enough money and dependencies are satisfied but cannot be bought? Is the air support buyable : " + airSupportObject.Buyable);
                }
            }
            else
            {
                // A successful buy goes straight on to the call, so in game one click both buys
                // and launches the strike.
                bool bought = airSupportObject.Buy();

                if (!bought)
                {
                    Debug.LogError("[WeaponItem] Should not be her : The shop indicates the item can be bought but buying it returns false...");
                }
                else
                {
                    CallAirSupport(airSupportObject);
                }
            }
        }
        else if(_airSupportState == AirSupportState.E_CALLABLE)
        {
            CallAirSupport(airSupportObject);
        }

        // Refreshing here picks up the new owned count, so calling the last unit turns a callable
        // entry back into buy-and-call.
        Refresh();
    }
}
