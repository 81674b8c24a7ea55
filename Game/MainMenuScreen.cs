/*
 * Drives the main menu panel. Start hides the buttons of services that report disabled, shows ad
 * bubbles when allowed, and either sets up three debug toggles from build variables or destroys
 * them. Each toggle writes its state back as a build override. Every enable after the first
 * forwards at once to another panel. GoToMapOrGame picks a tutorial mission or the map, grants
 * weapons, then decides on the splash interstitial, and the switch callbacks keep buttons and
 * banners hidden during transitions.
 */
using UnityEngine;
using Valbezo.Game;

public class MainMenuScreen : MonoBehaviour
{
    [SerializeField]
    private UIPanel nextPanel;
    [SerializeField]
    private UIPanel mapPanel;
    [SerializeField]
    private UIPanel achievementsPanel;
    [SerializeField]
    private UIPanel leaderboardsPanel;
    [SerializeField]
    private UIPanel windowsXboxPanel;
    [SerializeField]
    private UIButton facebookButton;
    [SerializeField]
    private UIButton gmgButton;
    [SerializeField]
    private UIButton pocketChangeButton;
    [SerializeField]
    private GameObject _unlockAllMissions;
    [SerializeField]
    private GameObject _unlockAllWeapons;
    [SerializeField]
    private GameObject _enableTuto;
    [SerializeField]
    private GameObject _goToAchievements;
    [SerializeField]
    private GameObject _goToLeaderboards;

    private bool _bUnlockAllMissions;
    private bool _bUnlockAllWeapons;
    private bool _bEnableTuto;

    /// <summary>
    /// Static, so it is shared by every instance and stays set while the app runs; only the first
    /// enable keeps this menu on screen.
    /// </summary>
    private static bool _hasAlreadySeenMainScreen = false;

    /// <summary>
    /// The setter updates the button label, the backing field and the unlockAllLevels override as
    /// lowercase "true" or "false"; the getter only returns the field.
    /// </summary>
    private bool UnlockAllMissions
    {
        set
        {
            if (value)
            {
                _unlockAllMissions.GetComponentInChildren<UILabel>().text = "UnlockAllMissions ON";
            }
            else
            {
                _unlockAllMissions.GetComponentInChildren<UILabel>().text = "UnlockAllMissions OFF";
            }
            _bUnlockAllMissions = value;
            BuildConfigVariables.Instance.SetOverrideVariable("com.valbezo.game.debug.unlockAllLevels", value.ToString().ToLower());
        }
        get
        {
            return _bUnlockAllMissions;
        }
    }

    private bool UnlockAllWeapons
    {
        set
        {
            if (value)
            {
                _unlockAllWeapons.GetComponentInChildren<UILabel>().text = "UnlockAllWeapons ON";
            }
            else
            {
                _unlockAllWeapons.GetComponentInChildren<UILabel>().text = "UnlockAllWeapons OFF";
            }
            _bUnlockAllWeapons = value;
            BuildConfigVariables.Instance.SetOverrideVariable("com.valbezo.game.debug.unlockAllWeapon", value.ToString().ToLower());
        }
        get
        {
            return _bUnlockAllWeapons;
        }
    }

    /// <summary>
    /// Stored inverted because the override is DeactivateTuto: setting EnableTuto to true writes
    /// "false".
    /// </summary>
    private bool EnableTuto
    {
        set
        {
            if (value)
            {
                _enableTuto.GetComponentInChildren<UILabel>().text = "Tuto ON";
            }
            else
            {
                _enableTuto.GetComponentInChildren<UILabel>().text = "Tuto OFF";
            }
            _bEnableTuto = value;
            BuildConfigVariables.Instance.SetOverrideVariable("com.valbezo.game.debug.DeactivateTuto", (!value).ToString().ToLower());
        }
        get
        {
            return _bEnableTuto;
        }
    }

    private void Start()
    {
        if (!Facebook.Instance.IsEnabled())
        {
            facebookButton.gameObject.SetActive(false);
        }

        if (!Valbezo.PocketChange.instance.enabled)
        {
            pocketChangeButton.gameObject.SetActive(false);
        }

        if (!Valbezo.GetMoreGames.instance.IsEnabled())
        {
            gmgButton.gameObject.SetActive(false);
        }

        {
            // The enclosing braces carry no condition, so the Xbox panel is hidden on every start.
            windowsXboxPanel.gameObject.SetActive(false);
        }

        if (ValbezoGame.CanDisplayBubble)
        {
            Valbezo.Ads.Instance.ShowBubbles();
        }

        bool cheatEnabled = false;
        // The debug toggles come alive only when the variable exists and equals "true" exactly,
        // case included.
        if (BuildConfigVariables.Instance != null && BuildConfigVariables.Instance.ContainsVariable("com.valbezo.game.debug.displayConsole"))
        {
            if (BuildConfigVariables.Instance["com.valbezo.game.debug.displayConsole"].Equals("true"))
            {
                cheatEnabled = true;
            }
            else
            {
                cheatEnabled = false;
            }                
        }
        else
        {
            cheatEnabled = false;
        }

        if (cheatEnabled)
        {
            // Assigning through the setters fills each label and writes the same value back as an
            // override, so the labels match the build variables from the start.
            EnableTuto = BuildConfigVariables.Instance["com.valbezo.game.debug.DeactivateTuto"].Equals("true") ? false : true;
            UnlockAllMissions = BuildConfigVariables.Instance["com.valbezo.game.debug.unlockAllLevels"].Equals("true") ? true : false;
            UnlockAllWeapons = BuildConfigVariables.Instance["com.valbezo.game.debug.unlockAllWeapon"].Equals("true") ? true : false;
        }
        else
        {
            Destroy(_unlockAllMissions);
            Destroy(_enableTuto);
            Destroy(_unlockAllWeapons);
        }
    }

    /// <summary>
    /// Each toggle handler flips its value through the property, so the label, the field and the
    /// override change together.
    /// </summary>
    private void OnUnlockAllMissionsClick()
    {
        UnlockAllMissions = !UnlockAllMissions;
    }


    private void OnUnlockAllWeaponsClick()
    {
        UnlockAllWeapons = !UnlockAllWeapons;
    }

    private void OnEnableTutoClick()
    {
        EnableTuto = !EnableTuto;
    }

    /// <summary>
    /// Both Xbox handlers only log.
    /// </summary>
    void OnXboxClick()
    {
        Debug.Log("[OnXboxClick]");
    }

    void OnXboxLoginClick()
    {
        Debug.Log("[OnXboxLoginClick]");
    }

    /// <summary>
    /// Uses the platform's own achievements screen when it has one; otherwise it switches to the
    /// in-game panel with no transition.
    /// </summary>
    private void OnGoToAchievements()
    {
        if (Valbezo.UserGameCenter.Instance.HasExternalSystemUI(Valbezo.EUserGameCenterSytemUI.E_SYSTEM_UI_ACHIEVEMENTS))
        {
            Valbezo.UserGameCenter.Instance.ShowAchievementsUI();
        }
        else
        {
            NavigationManager.LaunchSwitchStatic(this.GetComponent<UIPanel>(), achievementsPanel, ETransitionType.None);
        }
    }

    private void OnGoToLeaderboards()
    {
        if (Valbezo.UserGameCenter.Instance.HasExternalSystemUI(Valbezo.EUserGameCenterSytemUI.E_SYSTEM_UI_LEADERBOARDS))
        {
            Valbezo.UserGameCenter.Instance.ShowAllLeaderboardsUI();
        }
        else
        {
            // The title is set before the switch so the panel opens on the easy campaign board.
            leaderboardsPanel.cachedTransform.GetComponent<LeaderboardsScreen>().setTitle(Valbezo.ELeaderboardsBFF.E_LEADERBOARD_CAMPAIGN_EASY);
            NavigationManager.LaunchSwitchStatic(this.GetComponent<UIPanel>(), leaderboardsPanel, ETransitionType.None);
        }
    }

    /// <summary>
    /// The first enable leaves the menu showing. Each later enable, such as a return to the menu,
    /// forwards straight to the map panel while the tutorial map should show, or to nextPanel
    /// otherwise.
    /// </summary>
    private void OnEnable()
    {
        if (!_hasAlreadySeenMainScreen)
        {
           _hasAlreadySeenMainScreen = true;
        }
        else
        {
            if(TutoManager.ShouldDisplayTutoMap)
            {
                NavigationManager.LaunchSwitchStatic(this.GetComponent<UIPanel>(), mapPanel, ETransitionType.None);
            }
            else
            {
                NavigationManager.LaunchSwitchStatic(this.GetComponent<UIPanel>(), nextPanel, ETransitionType.None);
            }
        }
    }

    /// <summary>
    /// Hides the bubbles that Start may have shown.
    /// </summary>
    void OnDisable()
    {
        Valbezo.Ads.Instance.HideBubbles();
    }

	/// <summary>
	/// The branches are checked in order, so the first tutorial mission takes precedence over the
	/// second and the tutorial map over the cheat path. The splash ad step runs after every branch.
	/// </summary>
	void GoToMapOrGame(GameObject titleMenu)
	{
		bool tutorialDeactivated = TutoManager.TutoDeactivated;

		// Unlike Start, this lowercases the value before comparing, so "True" also counts; each
		// non-null weapon then gets an owned count of 1.
		bool unlockAllWeapon = BuildConfigVariables.Instance.ContainsVariable("com.valbezo.game.debug.unlockAllWeapon") && 
			BuildConfigVariables.Instance.GetVariable("com.valbezo.game.debug.unlockAllWeapon").ToLower().CompareTo("true") == 0;
	    if (unlockAllWeapon)
	    {
	        foreach(AbstractWeapon.EWeapon  weapon in AbstractWeapon.GetNonNullWeapons())
				Valbezo.Shop.Instance.GetShopItem( AbstractWeapon.weaponInfoByWeaponType[(int)weapon].name ).SetOwnedCount( 1 );
	    }

	    if (TutoManager.ShouldLaunchTutoMission1)
	    {
	        // First tutorial: grants the rifle and mortar, fills all four equip slots and loads
	        // Map_01 as the tutorial mission instead of switching panels.
	        Valbezo.Shop.Instance.GetShopItem(AbstractWeapon.weaponInfoByWeaponType[(int)AbstractWeapon.EWeapon.E_SIMPLERIFLE].name).SetOwnedCount(1);
	        Valbezo.Shop.Instance.GetShopItem(AbstractWeapon.weaponInfoByWeaponType[(int)AbstractWeapon.EWeapon.E_MORTAR].name).SetOwnedCount(1);

            MissionVariables.EquippedTapWeapon = AbstractWeapon.EWeapon.E_SIMPLERIFLE;
            MissionVariables.EquippedLongPressWeapon = AbstractWeapon.EWeapon.E_MORTAR;
            MissionVariables.EquippedDoubleFingerSlideWeapon = AbstractWeapon.EWeapon.E_NONE;
            MissionVariables.EquippedDoubleLongPressWeapon = AbstractWeapon.EWeapon.E_NONE;

	        MissionVariables.Instance.nextMission = WaveManager.EMission.E_MISSION_TUTO;
	        MissionVariables.Instance.nextMap = "Map_01";
	        LoadingSceneManager.StartLoadingLevel("Map_01");
	    }
	    else if (TutoManager.ShouldLaunchTutoMission2)
	    {
	        // Second tutorial: grants the XM8, sets the loadout with napalm on the double-finger
	        // slide and loads Map_02a as the tutorial mission.
	        Valbezo.Shop.Instance.GetShopItem(AbstractWeapon.weaponInfoByWeaponType[(int)AbstractWeapon.EWeapon.E_XM8].name).SetOwnedCount(1);

            MissionVariables.EquippedTapWeapon = AbstractWeapon.EWeapon.E_SIMPLERIFLE;
            MissionVariables.EquippedLongPressWeapon = AbstractWeapon.EWeapon.E_MORTAR;
            MissionVariables.EquippedDoubleFingerSlideWeapon = AbstractWeapon.EWeapon.E_NAPALM;
            MissionVariables.EquippedDoubleLongPressWeapon = AbstractWeapon.EWeapon.E_NONE;

	        MissionVariables.Instance.nextMission = WaveManager.EMission.E_MISSION_TUTO;
	        MissionVariables.Instance.nextMap = "Map_02a";
	        LoadingSceneManager.StartLoadingLevel("Map_02a");
	    }
	    else if (TutoManager.ShouldDisplayTutoMap)
	    {
	        NavigationManager.Instance.LaunchSwitch(this.GetComponent<UIPanel>(), mapPanel, ETransitionType.FromBottom);
	    }
        // Si le tuto a été deactivé par cheat et que le joueur n'a pas fini le tuto
	    else if (tutorialDeactivated)
	    {
            Valbezo.Shop.Instance.GetShopItem(AbstractWeapon.weaponInfoByWeaponType[(int)AbstractWeapon.EWeapon.E_SIMPLERIFLE].name).SetOwnedCount(1);
            Valbezo.Shop.Instance.GetShopItem(AbstractWeapon.weaponInfoByWeaponType[(int)AbstractWeapon.EWeapon.E_MORTAR].name).SetOwnedCount(1);
			Valbezo.Shop.Instance.GetShopItem(AbstractWeapon.weaponInfoByWeaponType[(int)AbstractWeapon.EWeapon.E_XM8].name).SetOwnedCount(1);

            // Only an empty tap slot triggers the default loadout, so a loadout the player has
            // already set is kept.
            if( MissionVariables.EquippedTapWeapon == AbstractWeapon.EWeapon.E_NONE)
            {
                MissionVariables.EquippedTapWeapon = AbstractWeapon.EWeapon.E_SIMPLERIFLE;
                MissionVariables.EquippedLongPressWeapon = AbstractWeapon.EWeapon.E_MORTAR;
                MissionVariables.EquippedDoubleFingerSlideWeapon = AbstractWeapon.EWeapon.E_NAPALM;
                MissionVariables.EquippedDoubleLongPressWeapon = AbstractWeapon.EWeapon.E_NONE;
            }

            NavigationManager.Instance.LaunchSwitch(this.GetComponent<UIPanel>(), mapPanel, ETransitionType.FromBottom);
	    }
	    else
	    {
	        NavigationManager.Instance.LaunchSwitch(this.GetComponent<UIPanel>(), mapPanel, ETransitionType.FromBottom);
	    }

        bool firstStart;

        // The interstitial shows only when SplashFirstStart is stored as false. On the first run
        // the key is missing, nothing shows and false is stored, so the next call shows it. This
        // also runs after a level load has started.
        if (UserSettings.Instance.GetStoredValue(EEnvDict.E_ME_ONLY, "SplashFirstStart", out firstStart) &&
            firstStart == false)
        {
            Debug.Log("[Ads]Valbezo.Ads.ShowSplashInterstitial");
            Valbezo.Ads.Instance.ShowSplashInterstitial();
        }
        else
        {
            Debug.Log("[Ads] First start detected, not doing anything");
            UserSettings.Instance.SetStoredValue(EEnvDict.E_ME_ONLY, "SplashFirstStart", false);
        }
        
	}

    /// <summary>
    /// Opens the more-games screen and logs the click with an empty parameter dictionary.
    /// </summary>
    void OnGetMoreGameClick()
    {
        Valbezo.GetMoreGames.instance.DisplayGMG();
        Valbezo.Analytics.instance.LogEvent("GetMoreGamesClick", new System.Collections.Generic.Dictionary<string, string>());
    }

    /// <summary>
    /// Hides the service buttons and the Xbox panel as the menu starts leaving.
    /// </summary>
    void onSwitchStartExit()
    {
        this.facebookButton.gameObject.SetActive(false);
        this.gmgButton.gameObject.SetActive(false);
        this.pocketChangeButton.gameObject.SetActive(false);
        windowsXboxPanel.gameObject.SetActive(false);
    }

    void onSwitchMiddle()
    {
		// Hides both banners mid-switch, then repeats the hides from Start. No code in this class
		// sets these buttons active again.
		NavigationManager.Instance.AskForBannerChangeState (NavigationManager.EBanner.TopBanner, false);
		NavigationManager.Instance.AskForBannerChangeState (NavigationManager.EBanner.BottomBanner, false);

        if (!Facebook.Instance.IsEnabled())
        {
            facebookButton.gameObject.SetActive(false);
        }

        if (!Valbezo.PocketChange.instance.enabled)
        {
            pocketChangeButton.gameObject.SetActive(false);
        }

        if (!Valbezo.GetMoreGames.instance.IsEnabled())
        {
            gmgButton.gameObject.SetActive(false);
        }

        windowsXboxPanel.gameObject.SetActive(false);
    }

    void onSwitchFinished()
    {
        // Calls CheckName with false once the switch has finished.
        TopBannerScreenEvents.CheckName(false);
    }

	void OnStartEndless()
	{
		// Applies the same hides as onSwitchStartExit when endless mode starts.
		this.facebookButton.gameObject.SetActive(false);
        this.gmgButton.gameObject.SetActive(false);
        this.pocketChangeButton.gameObject.SetActive(false);
        windowsXboxPanel.gameObject.SetActive(false);
	}
}
