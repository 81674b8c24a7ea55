/*
 * Drives the game's main menu panel. Start decides from build config overrides whether the debug
 * toggle buttons stay, and each toggle property rewrites its button label and an override
 * variable. OnEnable does the first-visit work once per process, guarded by a static flag: either
 * the splash interstitial or the first-start game service popup. Later enables send the player
 * straight on to another panel. HandleGameCenterButtons picks the achievements and leaderboards
 * layout and runs on game initialization, after a successful sign-in and at each switch's middle.
 * GoToMapOrGame grants shop items and sets the equipped weapons, then either loads a tutorial map
 * or switches to the map panel.
 */
using System;
using UnityEngine;

public class MainMenuScreenBFF : MonoBehaviour {
    #region Unity_Properties
    /// <summary>
    /// Target of the automatic switch in OnEnable on every visit after the first, when the tutorial
    /// map is not due.
    /// </summary>
    [SerializeField] private UIPanel nextPanel;
    [SerializeField] private UIPanel mapPanel;
    [SerializeField] private UIPanel achievementsPanel;
    [SerializeField] private UIPanel leaderboardsPanel;
    [SerializeField] private UIPanel windowsXboxPanel;
    /// <summary>
    /// GoToMapOrGame points this navigation's destination back at this panel with no transition
    /// before leaving.
    /// </summary>
    [SerializeField] private UINavigation backNavigation;
    [SerializeField] private UINavigation optionNavigation;
    [SerializeField] private UINavigation facebookNavigation;

    [SerializeField] private SocialBarBFF socialBar;

    [SerializeField] private GameObject achievementsBtn;
    [SerializeField] private GameObject leaderboardsBtn;
    [SerializeField] private GameObject panelGooglePlus;
    [SerializeField] private UILabel panelGooglePlusAchievementsLabel;
    [SerializeField] private UILabel panelGooglePlusLeaderboradsLabel;
    /// <summary>
    /// Asked for on a first start when the game service plugin is enabled; a null reference only
    /// logs a warning.
    /// </summary>
    [SerializeField] private AbstractValbezoPopup panelGoogleRegisterPopup;
    [SerializeField] private AnchorCenter anchorCenter;

    /// <summary>
    /// Debug toggle buttons. Start destroys all three unless displayConsole is "true", and the
    /// toggle setters read their labels, so the setters may only run while the buttons exist.
    /// </summary>
    [SerializeField] private GameObject _unlockAllMissions;
    [SerializeField] private GameObject _unlockAllWeapons;
    [SerializeField] private GameObject _enableTuto;
    #endregion

    #region Prety_Properties

    /// <summary>
    /// Static, so it outlives this instance. Only the first OnEnable in the process runs the splash
    /// or first-start logic, and every later enable redirects to another panel.
    /// </summary>
    private static bool _hasAlreadySeenMainScreen = false;

    private bool _bUnlockAllMissions;
    /// <summary>
    /// The getter reads only the cached field. Start seeds it from config, and the setter keeps
    /// label, field and override in step. bool.ToString gives "True" or "False", lowercased here to
    /// "true" or "false".
    /// </summary>
    private bool UnlockAllMissions {
        get { return _bUnlockAllMissions; }
        set {

            if(value) {
                _unlockAllMissions.GetComponentInChildren<UILabel>().text = "UnlockAllMissions ON";
            } else {
                _unlockAllMissions.GetComponentInChildren<UILabel>().text = "UnlockAllMissions OFF";
            }

            _bUnlockAllMissions = value;
            BuildConfigVariables.Instance.SetOverrideVariable("com.valbezo.game.debug.unlockAllLevels", value.ToString().ToLower());
        }
    }

    private bool _bUnlockAllWeapons;
    private bool UnlockAllWeapons {
        get { return _bUnlockAllWeapons; }
        set {

            if(value) {
                _unlockAllWeapons.GetComponentInChildren<UILabel>().text = "UnlockAllWeapons ON";
            } else {
                _unlockAllWeapons.GetComponentInChildren<UILabel>().text = "UnlockAllWeapons OFF";
            }

            _bUnlockAllWeapons = value;
            BuildConfigVariables.Instance.SetOverrideVariable("com.valbezo.game.debug.unlockAllWeapon", value.ToString().ToLower());
        }
    }

    private bool _bEnableTuto;
    /// <summary>
    /// Stored inverted under DeactivateTuto: setting EnableTuto to true writes "false", and setting
    /// it to false writes "true".
    /// </summary>
    private bool EnableTuto {
        get { 
            return _bEnableTuto; 
        }
        set {

            if(value) {
                _enableTuto.GetComponentInChildren<UILabel>().text = "Tuto ON";
            } else {
                _enableTuto.GetComponentInChildren<UILabel>().text = "Tuto OFF";
            }

            _bEnableTuto = value;
            BuildConfigVariables.Instance.SetOverrideVariable("com.valbezo.game.debug.DeactivateTuto", (!value).ToString().ToLower());
        }
    }
    /// <summary>
    /// Set by the redirect in OnEnable: true when going to nextPanel, false when going to mapPanel.
    /// </summary>
    public static bool fromMissions = false;
    #endregion

    #region Private_API
    /// <summary>
    /// Only hides the panel. Called on enable and when a switch finishes, while onSwitchStartExit
    /// and onSwitchMiddle hide it directly.
    /// </summary>
    private void RefreshXboxButtons() {
        windowsXboxPanel.gameObject.SetActive(false);
    }
    #endregion

    #region Unity_API

    private void Awake() {
        // Subscribed in Awake and removed in OnDestroy, so the static event keeps no reference to
        // a destroyed menu.
        ValbezoGame.onInitializationDone += HandleGameCenterButtons;
    }

    private void OnDestroy() {
        ValbezoGame.onInitializationDone -= HandleGameCenterButtons;
    }

    /// <summary>
    /// Before any setter runs, debugMode ends up true only when the config instance exists, holds
    /// displayConsole, and its value is exactly "true". The Equals check is case-sensitive, so
    /// "True" counts as off.
    /// </summary>
    private void Start() {
        Valbezo.GooglePlus.instance.DisplayPlus();

        bool debugMode = false;

        if(BuildConfigVariables.Instance != null && BuildConfigVariables.Instance.ContainsVariable("com.valbezo.game.debug.displayConsole")) {

            if(BuildConfigVariables.Instance["com.valbezo.game.debug.displayConsole"].Equals("true")) {
                debugMode = true;
            } else {
                debugMode = false;
            }
        } else {
            debugMode = false;
        }


        if(debugMode) {
            Debug.Log("[MainMenu] Will display Extra Config");

            // A null value means the key is absent. The tutorial then defaults to on and both
            // unlocks to off. Assigning through the setters writes those defaults back as
            // overrides; for example, a missing DeactivateTuto becomes "false".
            var strValue = BuildConfigVariables.Instance["com.valbezo.game.debug.DeactivateTuto"];
            EnableTuto = !(strValue != null && strValue.Equals("true"));

            strValue = BuildConfigVariables.Instance["com.valbezo.game.debug.unlockAllLevels"];
            UnlockAllMissions = strValue != null && strValue.Equals("true");

            strValue = BuildConfigVariables.Instance["com.valbezo.game.debug.unlockAllWeapon"];
            UnlockAllWeapons = strValue != null && strValue.Equals("true");

        } else {
            // The buttons are destroyed here, which is why the setters and click handlers are only
            // reachable in debug mode.
            Debug.Log("[MainMenu] Will not display Extra Config, removing buttons");
            Destroy(_unlockAllMissions);
            Destroy(_enableTuto);
            Destroy(_unlockAllWeapons);
        }

        // Registers this panel as the navigation start screen and shows the social bar.
        NavigationManager.SetInitialScreen(GetComponent<UIPanel>());
        NavigationManager.SetActiveState(socialBar.transform, true);
    }

    /// <summary>
    /// Each click handler flips its property, and the setter then updates the label and the
    /// override together.
    /// </summary>
    private void OnUnlockAllMissionsClick() {
        UnlockAllMissions = !UnlockAllMissions;
    }

    private void OnUnlockAllWeaponsClick() {
        UnlockAllWeapons = !UnlockAllWeapons;
    }

    private void OnEnableTutoClick() {
        EnableTuto = !EnableTuto;
    }

    /// <summary>
    /// Both Xbox handlers only log.
    /// </summary>
    private void OnXboxClick() {
        Debug.Log("[OnXboxClick]");
    }

    private void OnXboxLoginClick() {
        Debug.Log("[OnXboxLoginClick]");
    }

    private void OnGoToAchievements() {
        // Uses the platform's own achievements UI when one exists; otherwise it switches to the
        // in-game achievementsPanel.
        if(Valbezo.UserGameCenter.Instance.HasExternalSystemUI(Valbezo.EUserGameCenterSytemUI.ACHIEVEMENTS)) {
            Valbezo.UserGameCenter.Instance.ShowAchievementsUI();
        } else {
            NavigationManager.LaunchSwitchStatic(GetComponent<UIPanel>(), achievementsPanel);
        }
    }

    private void OnGoToLeaderboards() {
        if(Valbezo.UserGameCenter.Instance.HasExternalSystemUI(Valbezo.EUserGameCenterSytemUI.LEADERBOARDS)) {
            Valbezo.UserGameCenter.Instance.ShowAllLeaderboardsUI();
        } else {

            LeaderboardsScreen leaderboardsScreen = leaderboardsPanel.cachedTransform.GetComponent<LeaderboardsScreen>();
            // The title is set before the switch so the leaderboard screen opens on the easy
            // campaign board.
            leaderboardsScreen.setTitle(Valbezo.ELeaderboardsBFF.E_LEADERBOARD_CAMPAIGN_EASY);

            NavigationManager.LaunchSwitchStatic(GetComponent<UIPanel>(), leaderboardsPanel);
        }

    }

    private void OnEnable() {
        RefreshXboxButtons();

        // Points the option and social navigations back at this panel; onSwitchMiddle repeats
        // this.
        optionNavigation._Source = GetComponent<UIPanel>();
        facebookNavigation._Source = GetComponent<UIPanel>();

        // Subscribed on every enable, as OnDisable unsubscribes every time. Removing with a new
        // delegate works because delegates compare by target and method.
        Valbezo.TermsCOPPA.OnCriteriaMetEvent += new Action(OnTermsCriteriaMet);

        if(!_hasAlreadySeenMainScreen) {

            _hasAlreadySeenMainScreen = true;

            bool isFirstStart;
            // GetStoredValue must succeed and return false to reach the ads. Trace: on the first
            // launch no value is stored, so the else branch runs and stores false; on the next
            // launch false is found and the interstitial is requested.
            if(Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.SHARED, "SplashFirstStart", out isFirstStart) && !isFirstStart) {
                Debug.Log("[MainMenu] Requested ShowSplashInterstitial");
                // While the interstitial is up, the Android back button goes to the ads handler.
                // The callback clears it whatever the result.
                NavigationManager.Instance.BackNavigationAndroidHandler = Valbezo.Ads.Instance.BackNavigationAndroidHandler;
                Valbezo.Ads.Instance.ShowSplashInterstitial((res) => {
                    NavigationManager.Instance.BackNavigationAndroidHandler = null;
                });
            } else {
                Debug.Log("[MainMenu] First start detected, not doing any ads");
                Valbezo.Game.UserSettings.Instance.SetStoredValue(Valbezo.Game.EEnvDict.SHARED, "SplashFirstStart", false);

                if(Valbezo.PlatformBridge.Instance.IsPluginEnabled("com.valbezo.googleplaygameservice")) {
                    if(panelGoogleRegisterPopup != null) {

                        // Title and description keys, then this object's name and
                        // "onGoogleLoginClick", the string name of the public method below, which
                        // must keep matching it.
                        object[] parameters = new object[4];
                        parameters[0] = "GoogleGameServices_PopupTitle";
                        parameters[1] = "GoogleGameServices_PopupDesc";
                        parameters[2] = name;
                        parameters[3] = "onGoogleLoginClick";
                        NotificationsManager.AskForPopup(panelGoogleRegisterPopup, anchorCenter.transform, parameters);
                    } else {
                        Debug.LogWarning("[MainMenu] Needed to display google register popup but it was null!");
                    }
                }
            }


            // Bubbles are offered only on the first visit; the redirect branch below never shows
            // them.
            if(ValbezoGame.CanDisplayBubble) {
                Valbezo.Ads.Instance.ShowBubbles();
            }
        } else {
            // Later enables skip the menu entirely and jump to the map when the tutorial map is
            // due, otherwise to nextPanel.
            if(TutoManager.ShouldDisplayTutoMap) {
                fromMissions = false;
                NavigationManager.LaunchSwitchStatic(GetComponent<UIPanel>(), mapPanel);
            } else {
                fromMissions = true;
                NavigationManager.LaunchSwitchStatic(GetComponent<UIPanel>(), nextPanel);
            }
        }
    }

    void OnDisable() {
        // Hides bubbles on every disable and drops the terms subscription made in OnEnable.
        Valbezo.Ads.Instance.HideBubbles();

        Valbezo.TermsCOPPA.OnCriteriaMetEvent -= new Action(OnTermsCriteriaMet);
    }

    /// <summary>
    /// Runs when the terms criteria are met while the menu is enabled, and still checks
    /// CanDisplayBubble before showing bubbles.
    /// </summary>
    private void OnTermsCriteriaMet() {
        if(ValbezoGame.CanDisplayBubble) {
            Valbezo.Ads.Instance.ShowBubbles();
        }
    }

    private void GoToMapOrGame(GameObject titleMenu) {
        Valbezo.GooglePlus.instance.HidePlus();

        // The next screen's back navigation returns here without a transition.
        backNavigation._Destination = GetComponent<UIPanel>();
        backNavigation._TransitionType = ETransitionType.None;

        //if BuildVariable auto repair is true check
        if(BuildConfigVariables.Instance.ContainsVariable("com.valbezo.game.autoRepair") && BuildConfigVariables.Instance.GetVariable("com.valbezo.game.autoRepair").ToLower().CompareTo("true") == 0) {
            Valbezo.Shop.Instance.GetShopItem("ArmorAutoRepairItem").SetOwnedCount(1);
        }
        else if(BuildConfigVariables.Instance.ContainsVariable("valbezo.application.type") && BuildConfigVariables.Instance.GetVariable("valbezo.application.type").ToLower().CompareTo("premium") == 0) {
            Valbezo.Shop.Instance.GetShopItem("ArmorAutoRepairItem").SetOwnedCount(1);
        }

        // Read once before the branches below so the finished-tutorial branch uses this value.
        bool tutorialIsDone = TutoManager.TutoDeactivated;
        // Unlike Start, this comparison lowercases the value first, so "True" also counts. Each
        // non-null weapon is granted by the name found by indexing weaponInfoByWeaponType with the
        // enum cast to int.
        if(BuildConfigVariables.Instance.ContainsVariable("com.valbezo.game.debug.unlockAllWeapon") && BuildConfigVariables.Instance.GetVariable("com.valbezo.game.debug.unlockAllWeapon").ToLower().CompareTo("true") == 0) {
            foreach(AbstractWeapon.EWeapon eWeapon in AbstractWeapon.GetNonNullWeapons()) {
                Valbezo.Shop.Instance.GetShopItem(AbstractWeapon.weaponInfoByWeaponType[(int)eWeapon].name).SetOwnedCount(1);
            }
        }

        // Checked in order: mission 1, mission 2, tutorial map, then tutorial done. The first true
        // condition wins.
        if(TutoManager.ShouldLaunchTutoMission1) {
            // The rifle and the mortar are granted for mission 1; mission 2 adds the XM8, and the
            // finished-tutorial branch regrants all three, so a save that missed a grant still gets
            // them.
            Valbezo.Shop.Instance.GetShopItem(AbstractWeapon.weaponInfoByWeaponType[(int)AbstractWeapon.EWeapon.E_SIMPLERIFLE].name).SetOwnedCount(1);
            Valbezo.Shop.Instance.GetShopItem(AbstractWeapon.weaponInfoByWeaponType[(int)AbstractWeapon.EWeapon.E_MORTAR].name).SetOwnedCount(1);
            // Tutorial loadout: tap fires the rifle, long press fires the mortar, and both other
            // gestures are empty.
            MissionVariables.EquippedTapWeapon = AbstractWeapon.EWeapon.E_SIMPLERIFLE;
            MissionVariables.EquippedLongPressWeapon = AbstractWeapon.EWeapon.E_MORTAR;
            MissionVariables.EquippedDoubleFingerSlideWeapon = AbstractWeapon.EWeapon.E_NONE;
            MissionVariables.EquippedDoubleLongPressWeapon = AbstractWeapon.EWeapon.E_NONE;
            MissionVariables.Instance.nextMission = WaveManager.EMission.E_MISSION_TUTO;
            MissionVariables.Instance.nextMap = "Map_01";
            // The mission and map are set on MissionVariables before the level starts loading, and
            // bubbles are then hidden because the menu is being left.
            LoadingSceneManager.StartLoadingLevel("Map_01");
            Valbezo.Ads.Instance.HideBubbles();
        } else if(TutoManager.ShouldLaunchTutoMission2) {
            Valbezo.Shop.Instance.GetShopItem(AbstractWeapon.weaponInfoByWeaponType[(int)AbstractWeapon.EWeapon.E_XM8].name).SetOwnedCount(1);
            MissionVariables.EquippedTapWeapon = AbstractWeapon.EWeapon.E_SIMPLERIFLE;
            MissionVariables.EquippedLongPressWeapon = AbstractWeapon.EWeapon.E_MORTAR;
            MissionVariables.EquippedDoubleFingerSlideWeapon = AbstractWeapon.EWeapon.E_NAPALM;
            MissionVariables.EquippedDoubleLongPressWeapon = AbstractWeapon.EWeapon.E_NONE;
            MissionVariables.Instance.nextMission = WaveManager.EMission.E_MISSION_TUTO;
            MissionVariables.Instance.nextMap = "Map_02a";
            LoadingSceneManager.StartLoadingLevel("Map_02a");
            Valbezo.Ads.Instance.HideBubbles();
        } else if(TutoManager.ShouldDisplayTutoMap) {
            // When the tutorial map is due, it opens from the bottom with no grants or loadout
            // changes.
            NavigationManager.Instance.LaunchSwitch(GetComponent<UIPanel>(), mapPanel, ETransitionType.FromBottom);
        } else if(tutorialIsDone) {
            Valbezo.Shop.Instance.GetShopItem(AbstractWeapon.weaponInfoByWeaponType[(int)AbstractWeapon.EWeapon.E_SIMPLERIFLE].name).SetOwnedCount(1);
            Valbezo.Shop.Instance.GetShopItem(AbstractWeapon.weaponInfoByWeaponType[(int)AbstractWeapon.EWeapon.E_MORTAR].name).SetOwnedCount(1);
            Valbezo.Shop.Instance.GetShopItem(AbstractWeapon.weaponInfoByWeaponType[(int)AbstractWeapon.EWeapon.E_XM8].name).SetOwnedCount(1);
            // A loadout is filled in only when the tap slot is empty, so a player's existing
            // choice is kept.
            if(MissionVariables.EquippedTapWeapon == AbstractWeapon.EWeapon.E_NONE) {
                MissionVariables.EquippedTapWeapon = AbstractWeapon.EWeapon.E_SIMPLERIFLE;
                MissionVariables.EquippedLongPressWeapon = AbstractWeapon.EWeapon.E_MORTAR;
                MissionVariables.EquippedDoubleFingerSlideWeapon = AbstractWeapon.EWeapon.E_NAPALM;
                MissionVariables.EquippedDoubleLongPressWeapon = AbstractWeapon.EWeapon.E_NONE;
            }
            NavigationManager.Instance.LaunchSwitch(GetComponent<UIPanel>(), mapPanel, ETransitionType.FromBottom);
        } else {
            // Any other state also opens the map panel.
            NavigationManager.Instance.LaunchSwitch(GetComponent<UIPanel>(), mapPanel, ETransitionType.FromBottom);
        }
    }

    /// <summary>
    /// When switching away, hides the social bar, the Xbox panel and the plus display;
    /// onSwitchFinished shows the bar and plus again.
    /// </summary>
    private void onSwitchStartExit() {
        NavigationManager.SetActiveState(socialBar.transform, false);
        windowsXboxPanel.gameObject.SetActive(false);
        Valbezo.GooglePlus.instance.HidePlus();
    }

    /// <summary>
    /// Public and called by name from the first-start popup. Only a SUCCESS result rechecks the
    /// player name and refreshes the game service buttons; other results do nothing.
    /// </summary>
    public void onGoogleLoginClick() {

        Debug.Log("[SocialBar] OnGooglePlusClick - Logging in");
        Valbezo.UserGameCenter.Instance.SignIn(result => {

            if(result == Valbezo.EUserGameCenterResult.SUCCESS) {
                TopBannerScreenEvents.CheckName(true);
                HandleGameCenterButtons();
            }
        });
    }

    public void HandleGameCenterButtons() {
        // Missing either feature removes all three game service objects. Both features with the
        // plugin enabled use panelGooglePlus instead of the separate buttons. Both features with
        // the plugin disabled keep the separate buttons.
        if(!Valbezo.UserGameCenter.Instance.HasFeature(Valbezo.EUserGameCenterSytemUI.ACHIEVEMENTS) || !Valbezo.UserGameCenter.Instance.HasFeature(Valbezo.EUserGameCenterSytemUI.LEADERBOARDS)) {
            Destroy(achievementsBtn);
            Destroy(leaderboardsBtn);
            Destroy(panelGooglePlus);
        } else if(Valbezo.UserGameCenter.Instance.HasFeature(Valbezo.EUserGameCenterSytemUI.ACHIEVEMENTS) && Valbezo.PlatformBridge.Instance.IsPluginEnabled("com.valbezo.googleplaygameservice")) {

            Destroy(achievementsBtn);
            Destroy(leaderboardsBtn);

            if(panelGooglePlus != null) {
                // Expects children named Login_Box and GameCenter_Box; exactly one of them is
                // active, chosen by sign-in state.
                panelGooglePlus.transform.FindChild("Login_Box").gameObject.SetActive(!Valbezo.UserGameCenter.Instance.IsSignedIn());
                panelGooglePlus.transform.FindChild("GameCenter_Box").gameObject.SetActive(Valbezo.UserGameCenter.Instance.IsSignedIn());

                if(Valbezo.UserGameCenter.Instance.IsSignedIn()) {
                    panelGooglePlusAchievementsLabel.KeyLoc = "ProfileMenu_Achievements";
                    panelGooglePlusLeaderboradsLabel.KeyLoc = "ProfileMenu_Leaderboards";
                } else {
                    // Clears both key and text so no stale localized caption stays visible while
                    // signed out.
                    panelGooglePlusAchievementsLabel.KeyLoc = panelGooglePlusAchievementsLabel.text = string.Empty;
                    panelGooglePlusLeaderboradsLabel.KeyLoc = panelGooglePlusLeaderboradsLabel.text = string.Empty;
                }
            }
        } else {
            Destroy(panelGooglePlus);
            // The null checks matter because earlier calls may already have destroyed these
            // objects.
            if(achievementsBtn != null) {
                achievementsBtn.SetActive(Valbezo.UserGameCenter.Instance.IsSignedIn());
                // The true argument includes inactive children, so labels under a hidden button
                // are updated too.
                UILabel[] achievementsLabels = achievementsBtn.GetComponentsInChildren<UILabel>(true);
                foreach(UILabel label in achievementsLabels) {
                    if(Valbezo.UserGameCenter.Instance.IsSignedIn()) {
                        label.KeyLoc = "ProfileMenu_Achievements";
                    } else {
                        label.KeyLoc = string.Empty;
                        label.text = string.Empty;
                    }
                }
            }

            if(leaderboardsBtn != null) {
                leaderboardsBtn.SetActive(Valbezo.UserGameCenter.Instance.IsSignedIn());
                UILabel[] leaderboardsLabels = leaderboardsBtn.GetComponentsInChildren<UILabel>(true);
                foreach(UILabel label in leaderboardsLabels) {
                    if(Valbezo.UserGameCenter.Instance.IsSignedIn()) {
                        label.KeyLoc = "ProfileMenu_Leaderboards";
                    } else {
                        label.KeyLoc = string.Empty;
                        label.text = string.Empty;
                    }
                }
            }
        }

    }

    private void onSwitchMiddle() {
        // Mid-switch back to this menu, this refreshes the game service buttons, hides the Xbox
        // panel, hides both banners, and re-targets the navigations.
        HandleGameCenterButtons();
        windowsXboxPanel.gameObject.SetActive(false);
        NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.TopBanner, false);
        NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.BottomBanner, false);

        optionNavigation._Source = GetComponent<UIPanel>();
        facebookNavigation._Source = GetComponent<UIPanel>();

        // Bubbles use the same CanDisplayBubble gate as OnEnable and the terms handler.
        if(ValbezoGame.CanDisplayBubble) {
            Valbezo.Ads.Instance.ShowBubbles();
        }
    }

    private void onSwitchFinished() {
        // Passes false here, whereas a successful sign-in passes true.
        TopBannerScreenEvents.CheckName(false);
        RefreshXboxButtons();
        NavigationManager.SetActiveState(socialBar.transform, true);
        Valbezo.GooglePlus.instance.DisplayPlus();
    }
    #endregion
}
