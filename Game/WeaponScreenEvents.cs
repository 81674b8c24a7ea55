/*
 * Sets up the weapon screen. It hands the shared upgrade panel to every child WeaponItem once, and
 * on each switch to the screen it updates banners, tabs and the back button and refreshes every
 * tile. The back button shows only in game, and while TutoManager asks for the upgrade tutorial,
 * the tutorial is shown and the back tab disabled.
 */
using UnityEngine;
using Valbezo;

public class WeaponScreenEvents : MonoBehaviour
{
	public UIButton backButton;

    public Color activeColor;
    public Color inactiveColor;

    public Color equipTextColor;
    public Color buyTextColor;
    public Color upgradeTextColor;
    public Color fullTextColor;

    public UpgradeScreenBFF upgradePanel;

    #region MonoBehaviour functions
    void onSwitchMiddle()
    {
        NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.TopBanner, true);

		if (!ValbezoGame.IsInGame ()) {
            NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.BottomBanner, true);

            TabManagerBFF.Instance.SetCurrentTabButton("Button_Weapons");
    	}

        MapMenuScreenBFF.RaiseSceneIsReadyEvent();
        // Init is a no-op after its first call, but the loop below still refreshes every tile on
        // each switch.
        this.Init();

        WeaponItem[] weaponArray = this.GetComponentsInChildren<WeaponItem>();
        for (int i = 0; i < weaponArray.Length; ++i)
        {
            weaponArray[i].InitOrRefresh();
        }
        if (TutoManager.ShouldDisplayTutoUpgrade)
        {
            _tutoMenuManager.Activate();
            _tutoMenuManager.DisplayTuto(TutoMenuManagerBFF.ETuto.E_WEAPON_TO_UPGRADE);
            TabManagerBFF.Instance.DisableTabButtonByName("Button_Back");
        }

		if (ValbezoGame.IsInGame()) {
            backButton.gameObject.SetActive(true);
            
        }
		else {
            backButton.gameObject.SetActive(false);
            NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.BottomBanner, true);
			}
        

    }

    void onSwitchStartExit()
    {
        // Hides the tutorial shown in onSwitchMiddle, under the same condition.
        if (TutoManager.ShouldDisplayTutoUpgrade)
        {
            TutoMenuManagerBFF.Instance.HideTuto(TutoMenuManagerBFF.ETuto.E_WEAPON_TO_UPGRADE);
        }
    }
    #endregion

    #region private members

    public void Init()
    {
        if (this.bInitialised)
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

        WeaponItem[] weaponArray = this.GetComponentsInChildren<WeaponItem>();
        for (int i = 0; i < weaponArray.Length; ++i)
        {
            WeaponItem currentWeaponItem = weaponArray[i];

            // Set before InitOrRefresh because tiles open this panel from their action button.
            currentWeaponItem.upgradePanel = this.upgradePanel;

            currentWeaponItem.InitOrRefresh();
        }

        bInitialised = true;
    }

    private bool bInitialised;

    [SerializeField]
    private TutoMenuManagerBFF _tutoMenuManager;
    #endregion

	void Start ()
	{
        this.Init(); 
	}

    
}
