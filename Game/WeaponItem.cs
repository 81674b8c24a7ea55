/*
 * Drives one weapon tile on the weapon screen. It reads the weapon's shop entry and its four
 * upgrade entries, works out whether the weapon is locked, buyable, not equipped, upgradable or
 * fully upgraded, and styles the tile and its action button to match. Child widgets are found
 * once, by GameObject name, in Init, which must run before Refresh; Start and InitOrRefresh
 * enforce that order with two flags. ActionButtonClick acts on the stored state (buy, equip or
 * open the upgrade panel) and then refreshes. While enabled, the tile also refreshes whenever
 * MissionVariables reports an equipment change.
 */
using UnityEngine;
using System;
using Valbezo;

public class WeaponItem : MonoBehaviour
{
    #region Init functions
    // Use this for initialization
    void Start()
    {
        // InitOrRefresh does nothing until this flag is set, so widget lookup never happens before
        // Start.
        hasBeenStarted = true;
        if (hasBeenInitiliazed)
        {
            this.Refresh();
        }
        else
        {
            this.Init();
        }
    }

    public void InitOrRefresh()
    {
        if (hasBeenStarted)
        {
            if (hasBeenInitiliazed)
            {
                Refresh();
            }
            else
            {
                this.Init();
            }
        }
    }

    /// <summary>
    /// A null entry counts as not owned. The result, 0 to 4, is the star level, and 4 means fully
    /// upgraded.
    /// </summary>
    private int CountUpgrades(Valbezo.ShopItem upgrade1, Valbezo.ShopItem upgrade2, Valbezo.ShopItem upgrade3, Valbezo.ShopItem upgrade4)
    {
        int upgradesCount = 0; 

        if (upgrade1 != null && upgrade1.IsOwned) 
            upgradesCount++; 
        if (upgrade2 != null && upgrade2.IsOwned) 
            upgradesCount++; 
        if (upgrade3 != null && upgrade3.IsOwned) 
            upgradesCount++; 
        if (upgrade4 != null && upgrade4.IsOwned) 
            upgradesCount++; 

        return upgradesCount;
    }

    /// <summary>
    /// Unlocked shows the buy button and stars with a white sprite; locked hides them, blacks the
    /// sprite out and shows the lock panel. Refresh overrides parts of this afterwards.
    /// </summary>
    private void Unlock(bool unlocked)
    {
        buyButton.gameObject.SetActive(unlocked);
        stars.gameObject.SetActive(unlocked);

        weaponSprite.color = unlocked ? Color.white : Color.black;

        weaponLocked.gameObject.SetActive(!unlocked);

    }

    private void RefreshButton()
    {

        // Example: in game with another weapon equipped gives false; in the menu with the tutorial
        // off gives true. While the upgrade tutorial runs, only the simple rifle can be visible.
        bool visible = (!( TutoManager.ShouldDisplayTutoUpgrade ) || eWeapon == AbstractWeapon.EWeapon.E_SIMPLERIFLE) &&  
                     ( !ValbezoGame.IsInGame() || IsEquipped );

        switch (weaponState)
        {
            // A locked tile never shows the button, whatever visible says.
            case WeaponState.E_LOCKED:
                buyButton.gameObject.SetActive(false);
                checkBoxSprite.gameObject.SetActive(false);
                break;
            
            case WeaponState.E_NOT_EQUIPPED:
                buyButtonLabel.KeyLoc = "Menu_Equip";
                buyButtonLabel.color = weaponScreenEvents.equipTextColor;
                buyButtonBG.spriteName = "MainMenu_BtnEquip";

                buyButton.gameObject.SetActive(visible);
                checkBoxSprite.gameObject.SetActive(false);
                break;

            case WeaponState.E_BUYABLE:
                buyButtonLabel.KeyLoc = "Menu_Buy";
                buyButtonLabel.color = weaponScreenEvents.buyTextColor;
                buyButtonBG.spriteName = "MainMenu_BtnBuyLong";

                buyButton.gameObject.SetActive(visible);
                checkBoxSprite.gameObject.SetActive(false);
                break;

            case WeaponState.E_UPGRADABLE:
                buyButtonLabel.KeyLoc = "Menu_Upgrade";
                buyButtonLabel.color = weaponScreenEvents.upgradeTextColor;
                buyButtonBG.spriteName = "MainMenu_BtnUpgrade";

                buyButton.gameObject.SetActive(visible);
                // The check box shows only in the two states that Refresh assigns to an equipped
                // weapon.
                checkBoxSprite.gameObject.SetActive(true);
                break;
            
            case WeaponState.E_FULLY_UPGRADED:
                buyButtonLabel.KeyLoc = "Menu_MaxLevel";
                buyButtonLabel.color = weaponScreenEvents.fullTextColor;
                buyButtonBG.spriteName = "MainMenu_MasteredLabel";

                buyButton.gameObject.SetActive(visible);
                checkBoxSprite.gameObject.SetActive(true);
                break;
        }
    }

    private void Refresh()
    {

		// Get the weapon info struct from shopWeapon
		AbstractWeapon.WeaponInfo weaponInfo = AbstractWeapon.weaponInfoByWeaponType[(int)eWeapon];
		// Use the weapon info struct to get the relative weapon ShopItems
		Valbezo.ShopItem shopWeapon = Valbezo.Shop.Instance.GetShopItem(weaponInfo.name);
		// Indexes 0 to 3 are the weapon's four upgrades.
		Valbezo.ShopItem shopUpgrade1 = Valbezo.Shop.Instance.GetShopItem(weaponInfo[0].name);
		Valbezo.ShopItem shopUpgrade2 = Valbezo.Shop.Instance.GetShopItem(weaponInfo[1].name);
		Valbezo.ShopItem shopUpgrade3 = Valbezo.Shop.Instance.GetShopItem(weaponInfo[2].name);
		Valbezo.ShopItem shopUpgrade4 = Valbezo.Shop.Instance.GetShopItem(weaponInfo[3].name);
		int upgradesCount = CountUpgrades(shopUpgrade1, shopUpgrade2, shopUpgrade3, shopUpgrade4);

		// Stars are set before the null check below, so they still reflect owned upgrades when the
		// weapon itself has no shop entry.
		this.stars.SetWeaponLevel(upgradesCount);

        if (shopWeapon == null)
        {
            Debug.Log("[WeaponItem] Error, this weapon is not present in the shop!");
            return;
        }

        bool weaponEquipped = this.IsEquipped;

        // In game, every tile except the equipped weapon's is covered by the hiding panel.
        hiddingPanel.gameObject.SetActive(ValbezoGame.IsInGame() && !weaponEquipped);

        this.background.color = weaponEquipped ? weaponScreenEvents.activeColor : weaponScreenEvents.inactiveColor;
        
        // If the shop item is not owned and its dependencies are satisfied, we don't want our price to display "-- --" 
        // letting the player think he can buy it. This is why we based on whether or no the shopWeapon is owned to determine its state
        if (shopWeapon.DependenciesAreSatisfied || shopWeapon.IsOwned)
            this.price.ShopEntry = shopWeapon ;

        // If the object is owned, is it equipped or not?
		if (!shopWeapon.IsOwned)
        {
            if (shopWeapon.DependenciesAreSatisfied)
            {
                weaponState = WeaponState.E_BUYABLE;
                
                price.gameObject.SetActive( ( !( TutoManager.ShouldDisplayTutoUpgrade ) || 
                                              eWeapon == AbstractWeapon.EWeapon.E_SIMPLERIFLE
                                            ) && 
                                             !( ValbezoGame.IsInGame() ) );

                // Unlock(true) enables the stars, so they are hidden again right after it: a
                // weapon not yet bought shows no upgrade level.
                Unlock(true);
                stars.gameObject.SetActive(false);
            }
            else
            {
                weaponState = WeaponState.E_LOCKED;
                price.gameObject.SetActive(false);
                // Gives the lock panel the shop item so it can show the rank that unlocks the
                // weapon.
                weaponLocked.SetShopItem(shopWeapon);
                Unlock(false);
            }
        }
        else
        {
		    // Owned states: not equipped in the menu means an equip button; equipped means
		    // upgradable until all 4 upgrades are owned; not equipped during a mission means
		    // locked, so no button appears.
		    if (!weaponEquipped && !ValbezoGame.IsInGame())
            {
                // Upgrade option becomes unusable when the weapon isn't equipped
                weaponState = WeaponState.E_NOT_EQUIPPED;
            }
            else if (weaponEquipped)
            {
                if (upgradesCount == 4)
                {
                    this.weaponState = WeaponState.E_FULLY_UPGRADED;
				}
				else
				{
                    this.weaponState = WeaponState.E_UPGRADABLE;
				}

			}
			else
			{
                this.weaponState = WeaponState.E_LOCKED;
            }

            // Owned weapons never show a price.
            this.price.gameObject.SetActive(false);
            Unlock(true);

            // Change Weapon_Item appearance if gun is owned
            this.weaponSprite.color = (weaponEquipped) ? Color.white : weaponScreenEvents.inactiveColor;
            // Scales the sprite's parent rather than the sprite: unequipped owned weapons shrink
            // to 0.7. The tint set just above runs after Unlock(true), so it replaces that call's
            // white.
            this.weaponSprite.transform.parent.transform.localScale = new Vector3(
                (weaponEquipped) ? 1.0f : 0.7f,
                (weaponEquipped) ? 1.0f : 0.7f,
                1.0f);
		}

        // Restriction in case we've started the weapon to upgrade tuto
        if (TutoManager.ShouldDisplayTutoUpgrade  && eWeapon != AbstractWeapon.EWeapon.E_SIMPLERIFLE)
        {
            // Runs after the state logic so it takes priority: every weapon but the simple rifle
            // is shown as not equipped, with its button disabled and the hiding panel over it.
            weaponState = WeaponState.E_NOT_EQUIPPED;
            buyButton.isEnabled = false;
            hiddingPanel.gameObject.SetActive(true);
        }
        else
        {
            buyButton.isEnabled = true;
        }



		// RefreshButton reads the final weaponState, so it must run last.
		RefreshButton();
    }

    private void Init()
    {
        // Runs once; the widget references found here are reused by every later Refresh.
        if (hasBeenInitiliazed)
        {
            return;
        }

        // Stars and the lock panel are initialised here because the Refresh at the end of Init
        // calls into both.
        stars = this.GetComponentInChildren<WeaponItemStarButton>();
        stars.Init();
        weaponLocked = this.GetComponentInChildren<WeaponItemLocked>();
        weaponLocked.Init();

        price = this.GetComponentInChildren<SerializedPriceEntry>();

        // Widgets are matched by GameObject name: if two children share a name the last one found
        // wins, and an absent name leaves its field null.
        UILabel[] labelArray = this.GetComponentsInChildren<UILabel>();
        for (int i = 0; i < labelArray.Length; ++i)
        {
            if (labelArray[i].name.Equals("Label_BoxTitle"))
            {
                this.titleLabel = labelArray[i];
            }
            else if (labelArray[i].name.Equals("Label_Action"))
            {
                this.buyButtonLabel = labelArray[i];
            }
        }

        UISprite[] spriteArray = this.GetComponentsInChildren<UISprite>();
        for (int i = 0; i < spriteArray.Length; ++i)
        {
            if (spriteArray[i].name.Equals("Sprite_Weapon"))
            {
                this.weaponSprite = spriteArray[i];
            }
            else if (spriteArray[i].name.Equals("SlicedSprite_BoxBG"))
            {
                this.background = spriteArray[i];
            }
            else if (spriteArray[i].name.Equals("BgButton_BoxTitle"))
            {
                this.buyButtonBG = spriteArray[i];
            }
            else if (spriteArray[i].name.Equals("Sprite_Checked"))
            {
                this.checkBoxSprite = spriteArray[i];
            }
        }

        UIButton[] buttonArray = this.GetComponentsInChildren<UIButton>();
        for (int i = 0; i < buttonArray.Length; ++i)
        {
            if (buttonArray[i].name.Equals("Button_Action"))
            {
                this.buyButton = buttonArray[i];
            }
        }

        this.stars.SetWeaponLevel(0);

        hasBeenInitiliazed = true;

		this.Refresh();
	}

    #endregion

    #region MonoBehaviour functions
    void OnEnable()
    {
        // Paired with OnDisable so a disabled tile holds no subscription; it catches up through
        // the screen's InitOrRefresh calls.
        MissionVariables.equipmentHasChanged += this.EquipmentHasChanged;
    }
    void OnDisable()
    {
        MissionVariables.equipmentHasChanged -= this.EquipmentHasChanged;
    }
    #endregion

    #region Event Emitting events
    /// <summary>
    /// Both arguments are ignored; any equipment change refreshes the whole tile.
    /// </summary>
    private void EquipmentHasChanged(AbstractWeapon.EWeaponType weaponType, AbstractWeapon.EWeapon weapon)
    {
        this.InitOrRefresh();
    }

    #endregion

    private bool IsEquipped
    {
        get
        {
            // Equipped means this weapon is the current one in its weapon-type slot.
            return MissionVariables.GetCurrentEquippedWeapon (AbstractWeapon.GetWeaponTypeByWeapon(eWeapon)) == eWeapon;
        }
    }

    private void ActionButtonClick()
    {
        // During a mission, only the equipped weapon's button does anything.
        if (!this.IsEquipped && ValbezoGame.IsInGame())
        {
            return;
        }
        switch (this.weaponState)
        {
            case WeaponState.E_BUYABLE:
                Valbezo.ShopItem shopItem = Shop.Instance.GetShopItem(AbstractWeapon.weaponInfoByWeaponType[(int)eWeapon].name);

                // When the item cannot be bought, only the lack of money gets player feedback, the
                // coins popup; the other cases are only logged.
                if (!shopItem.CanBeBought)
                {
                    if (!shopItem.DependenciesAreSatisfied)
                    {
                        Debug.LogError("[WeaponItem] Should not be here, all dependencies are satisfied.");
                    }
                    else if (!shopItem.PlayerHasEnoughMoney())
                    {
                        CoinsPopupManager.DisplayCoinsPopup();
                    }
                    else
                    {
                        Debug.LogError("[WeaponItem] Should not be her : Player has enough money and dependencies are satisfied but cannot be bought? Is the weapon buyable : " + shopItem.Buyable);
                    }
                }
                else
                {
                    bool bought = shopItem.Buy();

                    if (!bought)
                    {
                        Debug.LogError("[WeaponItem] Should not be her : The shop indicates the item can be bought but buying it returns false...");
                    }
                }
                this.Refresh();

                break;

            // Upgradable and fully upgraded behave alike: switch to the upgrade panel and give it
            // this weapon. upgradePanel is assigned by WeaponScreenEvents.Init.
            case WeaponState.E_UPGRADABLE:
			    //Change panel
                NavigationManager.Instance.LaunchSwitch(this.parentPanel, this.upgradePanel.GetComponent<UIPanel>(), ETransitionType.FromLeft);
			    //Change content
                this.upgradePanel.Init(this.eWeapon);

                break;

            case WeaponState.E_FULLY_UPGRADED:
            	// Change panel
            	NavigationManager.Instance.LaunchSwitch (this.parentPanel, this.upgradePanel.GetComponent<UIPanel> (), ETransitionType.FromLeft);
            	// Change content
            	this.upgradePanel.Init (this.eWeapon);
            
                break;

            case WeaponState.E_NOT_EQUIPPED:
                // Makes this weapon the current one for its type; the Refresh below recomputes the
                // state from that.
                MissionVariables.SetCurrentEquippedWeapon(AbstractWeapon.GetWeaponTypeByWeapon(eWeapon), eWeapon);

                break;

            default:

                break;

        }
        this.Refresh();
    }

    #region private members
    private WeaponItemStarButton stars;
    private WeaponItemLocked weaponLocked;
    /// <summary>
    /// Set by Refresh and read by RefreshButton and ActionButtonClick.
    /// </summary>
    private enum WeaponState
    {
        E_LOCKED,
        E_BUYABLE,
        E_UPGRADABLE,
        E_FULLY_UPGRADED,
        E_NOT_EQUIPPED
    };
    
	public WeaponScreenEvents weaponScreenEvents;
    
    private SerializedPriceEntry price;

	/// <summary>
	/// hasBeenInitiliazed means the widgets are cached; hasBeenStarted means Start has run. Start
	/// and InitOrRefresh check both.
	/// </summary>
	private bool hasBeenInitiliazed;
    private bool hasBeenStarted;

    [SerializeField]
    private AbstractWeapon.EWeapon eWeapon = AbstractWeapon.EWeapon.E_NONE;
    private WeaponItem.WeaponState weaponState;

    // A stored reference on the upgrade panel itself to set variables (weapon, image, name)
    [HideInInspector]
    public UpgradeScreenBFF upgradePanel;
    
    // Stored references to label and sprite
    private UILabel titleLabel;
    private UISprite weaponSprite;
    private UISprite background;
    private UISprite checkBoxSprite;
    
    private UIButton buyButton;
    private UISprite buyButtonBG;
    private UILabel buyButtonLabel;

    public UIPanel parentPanel;

    /// <summary>
    /// Covers the tile in game when its weapon is not equipped, and during the upgrade tutorial for
    /// every weapon but the simple rifle.
    /// </summary>
    public UIPanel hiddingPanel;

    #endregion


}
