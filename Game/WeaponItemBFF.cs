/*
 * Drives one weapon card in the weapon menu. The card finds its child widgets by name once, then
 * derives a WeaponState from several inputs: the shop item for eWeapon, its four upgrade items,
 * the weapon equipped in that slot, whether a mission is running, and the upgrade tutorial. From
 * that state it sets colours, stars, price, lock overlay and the action button. Start, and later
 * InitOrRefresh, run Init the first time and Refresh afterwards. InitOrRefresh does nothing before
 * Start, so early calls from the panel are ignored. While enabled, the card refreshes on every
 * equipment change, and ActionButtonClick acts on the last computed state.
 */
using UnityEngine;

public class WeaponItemBFF : MonoBehaviour
{
    /// <summary>
    /// Supplies the background and button-text colours that Refresh and RefreshButton apply.
    /// </summary>
    public WeaponPanelBFF weaponScreenEvents;
    /// <summary>
    /// Assigned by WeaponPanelBFF.Init rather than in the inspector; it is opened when the
    /// upgradable or fully upgraded button is clicked.
    /// </summary>
    [HideInInspector]
    public UpgradeScreenBFF upgradePanel;
    public UIPanel parentPanel;
    /// <summary>
    /// Shown over the card when a mission is running and this weapon is not equipped. It is also
    /// shown during the upgrade tutorial for every weapon except the simple rifle.
    /// </summary>
    public UIPanel hiddingPanel;
    [SerializeField]
    private AbstractWeapon.EWeapon eWeapon = AbstractWeapon.EWeapon.E_NONE;

    WeaponItemStarButtonBFF _stars;
    WeaponItemLockedBFF _locked;    // UI element that appears when the weapon is locked, informs about the rank to unlock it
    SerializedPriceEntry _price;
    UILabel _titleLabel;
    UISprite _weaponSprite;
    UISprite _background;
    UISprite _checkBoxSprite;
    UIButton _buyButton;
    UISprite _buyButtonBG;
    UILabel _buyButtonLabel;

    /// <summary>
    /// Set at the end of Init, whose early return keeps the name-based widget lookup to a single
    /// pass.
    /// </summary>
    private bool _hasBeenInitiliazed = false;
    /// <summary>
    /// Set only in Start; until then InitOrRefresh does nothing.
    /// </summary>
    private bool _hasBeenStarted = false;

    private enum WeaponState
    {
        E_LOCKED,
        E_BUYABLE,
        E_UPGRADABLE,
        E_FULLY_UPGRADED,
        E_NOT_EQUIPPED
    }

    /// <summary>
    /// Written by Refresh and read by RefreshButton and ActionButtonClick, so a click acts on the
    /// state from the most recent Refresh.
    /// </summary>
    private WeaponState weaponState;

    public void InitOrRefresh()
    {
        if (_hasBeenStarted)
        {
            if (_hasBeenInitiliazed)
                Refresh();
            else
                Init();
        }
    }

    private void OnEnable()
    {
        // The handler is attached only while the card is enabled. A card disabled during an
        // equipment change keeps its old look until InitOrRefresh runs again.
        MissionVariables.equipmentHasChanged += EquipmentHasChanged;
    }

    private void OnDisable()
    {
        MissionVariables.equipmentHasChanged -= EquipmentHasChanged;
    }

    private void Start()
    {
        _hasBeenStarted = true;
        if (_hasBeenInitiliazed)
            Refresh();
        else
            Init();
    }

    /// <summary>
    /// Null items count as not owned. For example, if upgrades 1 and 3 are owned, 2 is missing from
    /// the shop and 4 is unowned, the result is 2; positions do not matter.
    /// </summary>
    private int CountUpgrades(Valbezo.ShopItem upgrade1, Valbezo.ShopItem upgrade2, Valbezo.ShopItem upgrade3, Valbezo.ShopItem upgrade4)
    {
        int levelCount = 0;
        if (upgrade1 != null && upgrade1.IsOwned)
            levelCount++;
        if (upgrade2 != null && upgrade2.IsOwned)
            levelCount++;
        if (upgrade3 != null && upgrade3.IsOwned)
            levelCount++;
        if (upgrade4 != null && upgrade4.IsOwned)
            levelCount++;
        return levelCount;
    }

    /// <summary>
    /// A locked weapon becomes a black silhouette with the lock overlay and loses its button and
    /// stars. Refresh may override this afterwards by hiding stars again or recolouring the sprite.
    /// </summary>
    private void Unlock(bool unlocked)
    {
        _buyButton.gameObject.SetActive(unlocked);
        _stars.gameObject.SetActive(unlocked);
        _weaponSprite.color = unlocked ? Color.white : Color.black;
        
        _locked.gameObject.SetActive(!unlocked);
    }

    private void RefreshButton()
    {
        // During the upgrade tutorial only the simple rifle's button can show.
        bool visible = !TutoManager.ShouldDisplayTutoUpgrade || eWeapon == AbstractWeapon.EWeapon.E_SIMPLERIFLE;
        // During a mission only the equipped weapon's button can show.
        visible = visible && !(ValbezoGame.IsInGame() && !IsEquipped);
        switch (weaponState)
        {
            // The locked state hides the button regardless of visible.
            case WeaponState.E_LOCKED:
                _buyButton.gameObject.SetActive(false);
                _checkBoxSprite.gameObject.SetActive(false);
                break;
            case WeaponState.E_NOT_EQUIPPED:
                _buyButtonLabel.KeyLoc = "Menu_Equip";
                _buyButtonLabel.color = weaponScreenEvents.equipTextColor;
                _buyButtonBG.spriteName = "MainMenu_BtnEquip";
                _buyButton.gameObject.SetActive(visible);
                _checkBoxSprite.gameObject.SetActive(false);
                break;
            case WeaponState.E_BUYABLE:
                _buyButtonLabel.KeyLoc = "Menu_Buy";
                _buyButtonLabel.color = weaponScreenEvents.buyTextColor;
                _buyButtonBG.spriteName = "MainMenu_BtnBuy";
                _buyButton.gameObject.SetActive(visible);
                _checkBoxSprite.gameObject.SetActive(false);
                break;
            case WeaponState.E_UPGRADABLE:
                _buyButtonLabel.KeyLoc = "Menu_Upgrade";
                _buyButtonLabel.color = weaponScreenEvents.upgradeTextColor;
                _buyButtonBG.spriteName = "MainMenu_BtnUpgrade";
                _buyButton.gameObject.SetActive(visible);
                // The check mark appears only for the two upgrade states, which Refresh assigns
                // only to the equipped weapon.
                _checkBoxSprite.gameObject.SetActive(true);
                break;
            case WeaponState.E_FULLY_UPGRADED:
                _buyButtonLabel.KeyLoc = "Menu_MaxLevel";
                _buyButtonLabel.color = weaponScreenEvents.fullTextColor;
                _buyButtonBG.spriteName = "MainMenu_MasteredLabel";
                _buyButton.gameObject.SetActive(visible);
                _checkBoxSprite.gameObject.SetActive(true);
                break;
        }

    }

    private void Refresh()
    {
        // Reads four upgrade entries from weaponInfo. Each one is looked up in the shop separately
        // and may come back null, which CountUpgrades tolerates.
        AbstractWeapon.WeaponInfo weaponInfo = AbstractWeapon.weaponInfoByWeaponType[(int)eWeapon];
        Valbezo.ShopItem shopItem = Valbezo.Shop.Instance.GetShopItem(weaponInfo.name);
        Valbezo.ShopItem shopItemUpgrade_1 = Valbezo.Shop.Instance.GetShopItem(weaponInfo[0].name);
        Valbezo.ShopItem shopItemUpgrade_2 = Valbezo.Shop.Instance.GetShopItem(weaponInfo[1].name);
        Valbezo.ShopItem shopItemUpgrade_3 = Valbezo.Shop.Instance.GetShopItem(weaponInfo[2].name);
        Valbezo.ShopItem shopItemUpgrade_4 = Valbezo.Shop.Instance.GetShopItem(weaponInfo[3].name);
        int levelCount = CountUpgrades(shopItemUpgrade_1, shopItemUpgrade_2, shopItemUpgrade_3, shopItemUpgrade_4);
        // Stars are set before the null check, so they update even when the weapon itself is not
        // in the shop.
        _stars.SetWeaponLevel(levelCount);
        // With no shop item, every widget except the stars keeps its previous state and
        // weaponState is left unchanged.
        if (shopItem == null)
        {
            Debug.Log("[WeaponItem] Error, this weapon is not present in the shop!");
            return;
        }

        bool thisWeaponIsEquipped = IsEquipped;

        hiddingPanel.gameObject.SetActive(ValbezoGame.IsInGame() && !thisWeaponIsEquipped);

        // Re-enabled on every refresh because the tutorial branch below may have disabled it on an
        // earlier pass.
        _buyButton.isEnabled = true;
        _background.color = thisWeaponIsEquipped ? weaponScreenEvents.activeColor : weaponScreenEvents.inactiveColor;

        // If player has satisfied dependencies for this weapon, allow him to buy it.
        if (shopItem.DependenciesAreSatisfied || shopItem.IsOwned)
        {
            _price.ShopEntry = shopItem;
        }
                
        // Player hasn't bought weapon.
        if (!shopItem.IsOwned)
        {
            if (shopItem.DependenciesAreSatisfied)
            {
                weaponState = WeaponState.E_BUYABLE;
                // The price shows only outside a mission, and during the tutorial only for the
                // simple rifle.
                _price.gameObject.SetActive((!TutoManager.ShouldDisplayTutoUpgrade || eWeapon == AbstractWeapon.EWeapon.E_SIMPLERIFLE) && !ValbezoGame.IsInGame());
                Unlock(true);
                // Unlock(true) turned the stars on, but a weapon not yet bought has no upgrades to
                // show, so they are hidden again.
                _stars.gameObject.SetActive(false);
            }
            else
            {
                weaponState = WeaponState.E_LOCKED;
                _price.gameObject.SetActive(false);
                _locked.SetShopItem(shopItem);
                Unlock(false);
            }
        }
        else // Weapon is satisfying dependencies and player has it.
        {
            // Show "Equip"
            if (!thisWeaponIsEquipped && !ValbezoGame.IsInGame())
            {
                weaponState = WeaponState.E_NOT_EQUIPPED;
            }
            else if (thisWeaponIsEquipped)
            {
                // With three of the four upgrades owned the state is E_UPGRADABLE; with all four
                // it is E_FULLY_UPGRADED.
                if (levelCount == 4)// all upgrades are owned, so this weapon is fully upgraded
                {
                    weaponState = WeaponState.E_FULLY_UPGRADED;
                }
                else // weapon can be upgraded
                {
                    weaponState = WeaponState.E_UPGRADABLE;
                }
            }
            else
            {
                //Not equipped, not buyable, not upgradable because ingame 
                weaponState = WeaponState.E_LOCKED;
            }

            _price.gameObject.SetActive(false);
            Unlock(true);

            // Owned weapons that are not equipped are tinted with the inactive colour and shown at
            // 70% scale.
            _weaponSprite.color = thisWeaponIsEquipped ? Color.white : weaponScreenEvents.inactiveColor;
            _weaponSprite.transform.parent.transform.localScale = new Vector3(thisWeaponIsEquipped ? 1 : 0.7f, thisWeaponIsEquipped ? 1 : 0.7f, 1);
        }

        // This override runs last, so it wins over every state above. E_NOT_EQUIPPED with visible
        // false makes RefreshButton hide the button and check mark, and the hiding panel covers
        // the card.
        if (TutoManager.ShouldDisplayTutoUpgrade && eWeapon != AbstractWeapon.EWeapon.E_SIMPLERIFLE)
        {
            weaponState = WeaponState.E_NOT_EQUIPPED;

            _buyButton.isEnabled = false;

            hiddingPanel.gameObject.SetActive(true);
        }

        RefreshButton();
    }

    private void Init()
    {
        if (_hasBeenInitiliazed)
            return;

        // Takes the first matching component in the hierarchy and initialises the star and lock
        // helpers before Refresh uses them.
        _stars = GetComponentInChildren<WeaponItemStarButtonBFF>();
        _stars.Init();
        _locked = GetComponentInChildren<WeaponItemLockedBFF>();
        _locked.Init();
        _price = GetComponentInChildren<SerializedPriceEntry>();

        // Widgets are matched by GameObject name; a name that is not found leaves its field null.
        UILabel[] labels = GetComponentsInChildren<UILabel>();
        foreach (UILabel label in labels)
        {
            if (label.name.Equals("Label_BoxTitle"))
            {
                _titleLabel = label;
                continue;
            }

            if (label.name.Equals("Label_Action"))
            {
                _buyButtonLabel = label;
                continue;
            }
        }

        UISprite[] sprites = GetComponentsInChildren<UISprite>();
        foreach (UISprite sprite in sprites)
        {
            if (sprite.name.Equals("Sprite_Weapon"))
            {
                _weaponSprite = sprite;
                continue;
            }

            if (sprite.name.Equals("SlicedSprite_BoxBG"))
            {
                _background = sprite;
                continue;
            }

            if (sprite.name.Equals("BgButton_BoxTitle"))
            {
                _buyButtonBG = sprite;
                continue;
            }

            if (sprite.name.Equals("Sprite_Checked"))
            {
                _checkBoxSprite = sprite;
                continue;
            }
        }

        UIButton[] buttons = GetComponentsInChildren<UIButton>();
        foreach (UIButton button in buttons)
        {
            if (button.name.Equals("Button_Action"))
            {
                _buyButton = button;
                continue;
            }
        }
        // Clears the stars to zero before the first Refresh sets the real count.
        _stars.SetWeaponLevel(0);
        _hasBeenInitiliazed = true;
        Refresh();
    }

    /// <summary>
    /// Both parameters are ignored. Any equipment change refreshes every enabled card, since each
    /// card's state depends on what is equipped.
    /// </summary>
    private void EquipmentHasChanged(AbstractWeapon.EWeaponType weaponType, AbstractWeapon.EWeapon weapon)
    {
        InitOrRefresh();
    }

    bool IsEquipped
    {
        get
        {
            // The weapon counts as equipped when the slot for its weapon type holds exactly this
            // weapon.
            return MissionVariables.GetCurrentEquippedWeapon(AbstractWeapon.GetWeaponTypeByWeapon(eWeapon)) == eWeapon;
        }
    }
    /// <summary>
    /// Attempts to buy, equip or upgrade the weapon depending on its state
    /// </summary>
    private void ActionButtonClick()
    {
        // During a mission, clicks on weapons that are not equipped have no effect.
        if (!IsEquipped && ValbezoGame.IsInGame())
        {
            return;
        }
        switch (weaponState)
        {
            case WeaponState.E_BUYABLE:
                Valbezo.ShopItem buyableItem = Valbezo.Shop.Instance.GetShopItem(AbstractWeapon.weaponInfoByWeaponType[(int)eWeapon].name);
                // When the item cannot be bought, only a shortage of money produces player-facing
                // feedback (the coins popup); other causes are only logged.
                if (buyableItem.CanBeBought == false)
                {
                    if (buyableItem.DependenciesAreSatisfied == false)
                    {
                        Debug.LogError("[WeaponItem] Should not be here, all dependencies are satisfied.");
                    }
                    else
                    {
                        if (!buyableItem.PlayerHasEnoughMoney())
                        {
                            CoinsPopupManager.DisplayCoinsPopup();
                        }
                        else
                        {
                            Debug.LogError("[WeaponItem] Should not be her : Player has enough money and dependencies are satisfied but cannot be bought? Is the weapon buyable : " + buyableItem.Buyable);
                        }
                    }
                }
                else
                {
                    bool bought = buyableItem.Buy();
                    if (!bought)
                        Debug.LogError("[WeaponItem] Should not be her : The shop indicates the item can be bought but buying it returns false...");
                }
                Refresh();
                break;
            case WeaponState.E_UPGRADABLE:
                // Both upgrade states open the same upgrade panel. The panel switch is launched
                // before the panel is initialised with this weapon.
                NavigationManager.Instance.LaunchSwitch(parentPanel, upgradePanel.GetComponent<UIPanel>(), ETransitionType.FromLeft);
                upgradePanel.Init(eWeapon);
                break;
            case WeaponState.E_FULLY_UPGRADED:
                NavigationManager.Instance.LaunchSwitch(parentPanel, upgradePanel.GetComponent<UIPanel>(), ETransitionType.FromLeft);
                upgradePanel.Init(eWeapon);
                break;
            case WeaponState.E_NOT_EQUIPPED:
                MissionVariables.SetCurrentEquippedWeapon(AbstractWeapon.GetWeaponTypeByWeapon(eWeapon), eWeapon);
                break;
            default:
                break;
        }

        // Runs on every path, including states with no action, so the card reflects any purchase
        // or equip change.
        Refresh();
    }
}
