/*
 * Tests play the MainMenu scene the way a player would. Saves are seeded through UserSettings, the
 * scene is loaded, and NGUI OnClick messages are sent to objects found by path under UIRoot. Click
 * waits for NavigationManager to finish any screen switch before the test checks where it landed.
 * _root is reset by every LoadMenu, so path lookups always see the latest scene, and Restart
 * separates one launch from the next. Screens, popups, tiles and tab states are read back through
 * small helpers that each fail on a missing path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Valbezo;
using Valbezo.Game;
using Xunit;

/// <summary>
/// The MainMenu scene's screens (issue 5). Each job runs on the Player's MainMenu scene, driven by NGUI's messages.
/// </summary>
public class MenuScreensTests : GameTestBase
{
    /// <summary>
    /// The scene's UIRoot, set by LoadMenu; every path helper resolves from it, so LoadMenu must
    /// run before any of them.
    /// </summary>
    GameObject _root;

    // ---- The scene ----

    /// <summary>The Player's MainMenu scene.</summary>
    void LoadMenu()
    {
        // Two frames after loading let the screens run Awake and Start and show their first
        // screen.
        EngineHost.LoadScene("MainMenu");
        EngineHost.RunFrames(2);
        _root = GameObject.Find("UIRoot");
    }

    // ---- Driving it ----

    Transform T(string path) { return _root.transform.Find(path); }
    /// <summary>
    /// Compares the panel on the named object with the screen the navigation manager holds as
    /// current.
    /// </summary>
    void AtScreen(string name) { Assert.Same(T(name).GetComponent<UIPanel>(), NavigationManager.CurrentScreen); }
    /// <summary>
    /// activeInHierarchy is false when any parent is inactive, so a hidden panel counts as not
    /// shown even if its own object is active.
    /// </summary>
    bool Shown(string path) { return T(path).gameObject.activeInHierarchy; }
    string Text(string path) { return T(path).GetComponent<UILabel>().text; }
    /// <summary>
    /// Reads the label's localisation key instead of its text, for labels whose text depends on the
    /// language data.
    /// </summary>
    string Key(string path) { return T(path).GetComponent<UILabel>().KeyLoc; }

    /// <summary>NGUI's click on the object at that path, then frames until any switch it started has ended.</summary>
    new void Click(string path) { Click(T(path)); }

    /// <summary>
    /// Clicks on popups go through this overload with a Transform, since popups are not found by a
    /// fixed path.
    /// </summary>
    static void Click(Transform t)
    {
        UICamera.Notify(t.gameObject, "OnClick", null);
        // Fails if a switch has not ended within 100 frames.
        Assert.True(EngineHost.RunUntil(() => !NavigationManager.IsSwitching, 100));
        // One more frame lets the screen that was switched to run its first update before the test
        // checks it.
        EngineHost.Step();
    }

    /// <summary>
    /// Popups are instantiated, so their names carry "(Clone)"; this returns null when none is
    /// open.
    /// </summary>
    Transform Popup(string name) { return _root.GetComponentsInChildren<Transform>().FirstOrDefault(t => t.name == name + "(Clone)"); }

    static UserSettings Saves { get { return UserSettings.Instance; } }

    /// <summary>
    /// A win is recorded as a true score flag for each map's easy mission.
    /// </summary>
    static void Won(params string[] maps)
    {
        foreach (string map in maps) Saves.SetStoredValue(EEnvDict.E_LEVEL_SCORE, map + WaveManager.EMission.E_MISSION_EASY, true);
    }

    /// <summary>The first two tutorial missions and the map tutorial (won on Map_02b) are done.</summary>
    static void TutorialsDone()
    {
        // The three flags together make the menu treat the tutorials as finished; without the
        // Map_02b win, the map tutorial is still due.
        Saves.SetStoredValue(EEnvDict.USER, "hasFinishTuto1", true);
        Saves.SetStoredValue(EEnvDict.DICT_TYPE_GENERAL, "hasFinishTutoCover", true);
        Won("Map_01", "Map_02a", "Map_02b");
    }

    /// <summary>Start the game, leave the title screen with PLAY and arrive on the map.</summary>
    void OpenMap()
    {
        // Assumes the tutorials are done; while one is due, Play loads a mission instead of the
        // map.
        LoadMenu();
        Click("Splash/Button_Start");
        Click("MainMenu/Button_Play");
        AtScreen("Map");
    }

    /// <summary>
    /// Single throws unless exactly one tile has that level name.
    /// </summary>
    UIMapTileBFF Tile(string map) { return T("Map").GetComponentsInChildren<UIMapTileBFF>().Single(t => t.LevelName == map); }

    // ---- Jobs ----

    [Fact]
    public void MainMenu_FirstEntryOffersSignIn_PlayLoadsTheDueTutorialMission_ComingBackSkipsTheTitle()
    {
        // Turns on the game-services flag so the first entry asks to sign in.
        UseBuildConfig("com.valbezo.googleplaygameservice", "true");
        LoadMenu();
        Click("Splash/Button_Start");
        AtScreen("MainMenu");
        Transform popup = Popup("PopupConfirm");
        Assert.Equal("Google Play Games", popup.Find("Label_Title").GetComponent<UILabel>().text);
        Assert.Null(T("MainMenu/Button_EnableTuto"));    // no console flag: no debug toggles
        Assert.Null(T("MainMenu/Button_Achievements"));  // Google Play has no game centre off Android
        // Notify is sent directly, without waiting, because answering the popup starts no screen
        // switch.
        UICamera.Notify(popup.Find("Button_Yes").gameObject, "OnClick", null);
        Assert.True(Logged("OnGooglePlusClick - Logging in"));

        // With the first tutorial due, Play loads Map_01 in tutorial mode and gives the rifle and
        // mortar.
        Click("MainMenu/Button_Play");
        Assert.Equal("Map_01", Application.loadedLevelName);
        Assert.Equal(WaveManager.EMission.E_MISSION_TUTO, MissionVariables.Instance.nextMission);
        Assert.True(Shop.Instance.GetShopItem("PowerRifle").IsOwned && Shop.Instance.GetShopItem("PowerMortar").IsOwned);

        // Loading the menu again stands for the return from the mission, which lands on the
        // Armory.
        LoadMenu(); // back from the mission
        AtScreen("Armory");
        Assert.True(MainMenuScreenBFF.fromMissions);
        Assert.Null(Popup("PopupConfirm"));
        // The first two tutorials are marked done but Map_02b is not won, so the map tutorial is
        // due next.
        Saves.SetStoredValue(EEnvDict.USER, "hasFinishTuto1", true);
        Saves.SetStoredValue(EEnvDict.DICT_TYPE_GENERAL, "hasFinishTutoCover", true);
        LoadMenu(); // back from the second tutorial mission: the map's tutorial
        AtScreen("Map");
        Assert.False(MainMenuScreenBFF.fromMissions);

        // The sign-in popup is offered only on the first entry; a later launch shows the splash
        // interstitial instead.
        Restart(); // the next launch shows the splash interstitial instead
        LoadMenu();
        Click("Splash/Button_Start");
        Assert.True(Logged("Requested ShowSplashInterstitial"));
        Assert.Null(Popup("PopupConfirm"));
    }

    [Fact]
    public void MainMenu_DebugTogglesChangeTheirOverrides_AchievementsAndLeaderboardsOpenInGame_PlayGoesToTheMap()
    {
        LoadMenu(); // the desktop build config has the console flag
        Click("Splash/Button_Start");
        // The toggle labels show each override's state before any click.
        Assert.Equal("Tuto ON", Text("MainMenu/Button_EnableTuto/Label"));
        Assert.Equal("UnlockAllWeapons OFF", Text("MainMenu/Button_UnlockAllWeapons/Label"));
        // The three toggles are clicked in this order, each waiting for the click to settle.
        foreach (string toggle in new[] { "UnlockAllWeapons", "UnlockAllMissions", "EnableTuto" }) Click("MainMenu/Button_" + toggle);
        Assert.Equal("Tuto OFF", Text("MainMenu/Button_EnableTuto/Label"));
        // Each toggle writes its override into the build config values as the string "true".
        Assert.Equal("true", BuildConfigVariables.Instance["com.valbezo.game.debug.unlockAllWeapon"]);
        Assert.Equal("true", BuildConfigVariables.Instance["com.valbezo.game.debug.DeactivateTuto"]);

        Click("MainMenu/Button_Achievements"); // the offline game centre has no system UI
        AtScreen("Achievements");
        Click("Achievements/Button_Back");
        Click("MainMenu/Button_Leaderboards");
        AtScreen("Leaderboards");
        // The leaderboard screen opens with its title text already set.
        Assert.Equal("Rookie leaderboard", Text("Leaderboards/Label_Title"));
        Click("Leaderboards/Button_Back");

        Click("MainMenu/Button_Play"); // tutorial off: the map, every mission and weapon unlocked
        AtScreen("Map");
        // With every mission unlocked, even Map_10b shows as finished, and survival is open.
        Assert.Equal(UIMapTileBFF.EMapTileState.Finished, Tile("Map_10b").CurrentState);
        Assert.True(Shown("Map/SurvivalPanel"));
        // Every non-null weapon type's shop item is owned.
        Assert.All(AbstractWeapon.GetNonNullWeapons(), w => Assert.True(Shop.Instance.GetShopItem(AbstractWeapon.weaponInfoByWeaponType[(int)w].name).IsOwned));
    }

    [Fact]
    public void Map_TilesFollowTheSavedWins_TapSelectsThenStartsTheBriefing_SurvivalOpensWhenWon_DailyGiftOncePerDay()
    {
        TutorialsDone();
        OpenMap();
        Assert.Equal(UIMapTileBFF.EMapTileState.Finished, Tile("Map_02b").CurrentState);
        // The first unwon mission after Map_02b is selected on arrival, and the one after it stays
        // closed.
        Assert.Equal(UIMapTileBFF.EMapTileState.CurrentSelected, Tile("Map_03a").CurrentState); // selected on arrival
        Assert.Equal(UIMapTileBFF.EMapTileState.Closed, Tile("Map_03b").CurrentState);
        Assert.False(Shown("Map/SurvivalPanel"));
        Transform gift = Popup("PopupDailyGift");
        // Collecting the daily gift clears the popup so the tile taps below reach the map.
        UICamera.Notify(gift.Find("Button_Collect").gameObject, "OnClick", null);

        Click("Map/EuropeMap(Clone)/Drag/Map_03b"); // closed: not pickable
        Assert.Equal(UIMapTileBFF.EMapTileState.Closed, Tile("Map_03b").CurrentState);
        Click("Map/EuropeMap(Clone)/Drag/Map_02a");
        // Tapping a finished tile selects it and demotes the current mission from CurrentSelected
        // to Current.
        Assert.Equal(UIMapTileBFF.EMapTileState.Selected, Tile("Map_02a").CurrentState);
        Assert.Equal(UIMapTileBFF.EMapTileState.Current, Tile("Map_03a").CurrentState);
        // Thirty frames give the start panel time to fill in for the selected tile.
        EngineHost.RunFrames(30);
        Assert.Equal("Mission 2", Text("Map/StartPanel/Label_StartMission"));
        Assert.True(Shown("Map/StartPanel/MedalsRecap/SlicedSprite_BackGround"));
        // A second tap on the already selected tile opens the briefing for that map.
        Click("Map/EuropeMap(Clone)/Drag/Map_02a");
        AtScreen("Briefing");
        Assert.Equal("Map_02a", MissionVariables.Instance.nextMap);

        // With Map_01, Map_02a, Map_02b, Map_03a and Map_03b won, five missions are done.
        Won("Map_03a", "Map_03b"); // the fifth mission opens survival
        // Marks the upgrade tutorial as done.
        Saves.SetStoredValue(EEnvDict.USER, "hasFinishTutoUpgrade", true);
        Restart();
        OpenMap();
        Assert.Null(Popup("PopupDailyGift")); // already came today
        Assert.True(Shown("Map/SurvivalPanel"));
        Assert.False(Shown("Map/NotYetAvailableSurvivalPanel"));
        // The endless button leads to the briefing with Map_Endless as the next map.
        Click("Map/SurvivalPanel/Button_StartEndless");
        AtScreen("Briefing");
        Assert.Equal("Map_Endless", MissionVariables.Instance.nextMap);
    }

    [Fact]
    public void Briefing_EasyLoadsTheChosenMissionsScene_EliteWaitsForTheEasyWin()
    {
        TutorialsDone();
        OpenMap();
        Click("Map/EuropeMap(Clone)/Drag/Map_03a"); // the current mission is selected on arrival: one tap
        AtScreen("Briefing");
        Assert.Equal("Map_03a_Title", Key("Briefing/Label_MissionTitle"));
        // The elite button stays disabled until the easy mission is won.
        Assert.False(T("Briefing/Button_Elite").GetComponent<UIButton>().isEnabled);
        Click("Briefing/Button_Elite");
        // Clicking the disabled elite button loads no scene.
        Assert.Equal("MainMenu", Application.loadedLevelName);
        Click("Briefing/Button_Easy");
        Assert.Equal("Map_03a", Application.loadedLevelName);
        // Easy loads the chosen map's scene and records the easy mission as next.
        Assert.Equal(WaveManager.EMission.E_MISSION_EASY, MissionVariables.Instance.nextMission);
    }

    [Fact]
    public void Options_VolumesQualityHudSideAndNotificationsChangeAndSave_SupportOpensItsMail()
    {
        LoadMenu();
        Click("Splash/Button_Start");
        Click("SocialBar/Button_Options");
        AtScreen("Options");
        // Volume returns -1 when nothing is saved, so -1 shows entering the screen wrote no sound
        // volume.
        Assert.Equal(-1f, Volume("SoundVolume")); // the slider set during the switch: not saved
        // Music off saves 0, and a second Off is pressed before Plus.
        Click("Options/Button_MusicOff");
        Assert.Equal(0f, Volume("MusicVolume"));
        Click("Options/Button_MusicOff");
        Click("Options/Button_MusicPlus");
        Assert.Equal(0.55f, Volume("MusicVolume"), 4);
        Click("Options/Button_SoundMinus");
        Assert.Equal(0.95f, Volume("SoundVolume"), 4);
        // Setting the slider value directly saves the new volume, just as the buttons do.
        T("Options/Slider_Sound").GetComponent<UISlider>().sliderValue = 0.3f;
        Assert.Equal(0.3f, Volume("SoundVolume"), 4);

        T("Options/Slider_Quality").GetComponent<UISlider>().sliderValue = 0.4f;
        // From a slider at 0.4, one press of Quality minus is expected to select the low
        // configuration and quality level 1.
        Click("Options/Button_QualityMinus");
        Assert.Equal(ConfigList.LowConfig, PlatformBridge.Instance.GraphConfigUsed);
        Assert.Equal(1, QualitySettings.GetQualityLevel());
        // Level 1 is expected to read as "Quality 2" on its label.
        Assert.Equal("Quality 2", Text("Options/Label_Quality"));

        Assert.Equal("Right", Text("Options/Button_HudControl/Label"));
        // The HUD side toggles from Right to Left and is saved under USER_DATA as "ScreenControl".
        Click("Options/Button_HudControl");
        string side;
        Assert.True(Saves.GetStoredValue(EEnvDict.USER_DATA, "ScreenControl", out side) && side == "Left");
        Assert.Equal("Left", Text("Options/Button_HudControl/Label"));
        Assert.Equal("On", Text("Options/Button_Notification/Label"));
        // Notifications toggle from On to Off and are saved as false under "AndroidNotification".
        Click("Options/Button_Notification");
        Assert.Equal("Off", Text("Options/Button_Notification/Label"));
        bool notify;
        Assert.True(Saves.GetStoredValue(EEnvDict.USER_DATA, "AndroidNotification", out notify) && !notify);

        Click("Options/Button_Support");
        // The last opened URL must be the support mail link, with its subject encoded.
        Assert.Equal("mailto:customersupport@publisher.example?subject=Hills%20of%20Glory%203D%20Android", EngineHost.OpenedURLs.Last());
    }

    [Fact]
    public void About_LegalLinksOpenTheirUrls_CreditsRollIsBuiltFromTheCreditsFileAndScrolls()
    {
        LoadMenu();
        Click("Splash/Button_Start");
        Click("SocialBar/Button_Options");
        Click("Options/Button_About");
        // The three legal buttons are clicked in the order their URLs are expected.
        foreach (string b in new[] { "Eula", "PrivacyPolicy", "Tos" }) Click("About/Button_" + b);
        // An exact match also shows that nothing else was opened.
        Assert.Equal(new[] { TermsCOPPA.Instance.GeturlForEULA(), TermsCOPPA.Instance.GeturlForPrivacyPolicy(), TermsCOPPA.Instance.GetUrlTOS() }, EngineHost.OpenedURLs);

        Click("About/Button_Credits");
        Transform roll = T("Credits/Roll");
        UILabel[] lines = roll.GetComponentsInChildren<UILabel>();
        // One label per line, in order, across titles and entries.
        Assert.Equal(new[] { "Valbezo", "Development", "The Valbezo team", "Thanks", "Our players", "All rights reserved." }, lines.Select(l => l.text));
        // Titles are told apart from entries by a y scale of 50.
        Assert.Equal(50f, lines[0].transform.localScale.y); // a title
        float y = roll.localPosition.y;
        EngineHost.RunFrames(30);
        // The roll moves upward over 30 frames.
        Assert.True(roll.localPosition.y > y);

        Escape(); // the back key goes back as the screens' back buttons do
        AtScreen("About");
        Escape();
        AtScreen("Options");
        // Back from Options only returns to the previous screen; it does not ask to quit.
        Assert.Null(Popup("PopupConfirmExitGame"));
    }

    [Fact]
    public void Facebook_ConnectsAndDisconnectsThroughTheStandIn_ALikedPageGivesItsCoinsOnce()
    {
        // Facebook is enabled before the scene loads, so the menu sees it as available.
        Facebook.Instance.enabled = true;
        LoadMenu();
        Click("Splash/Button_Start");
        Click("SocialBar/Button_Facebook");
        AtScreen("Facebook");
        Assert.Equal("Connect", Text("Facebook/Button_Connect/Label"));
        Click("Facebook/Button_Connect"); // nobody signs in by default
        // With no login answer set, Connect leaves the session invalid.
        Assert.False(Facebook.Instance.IsSessionValid());

        Facebook.Instance.loginAnswer = true;
        // A liked page is what triggers the reward once the user is signed in.
        Facebook.Instance.likedPages.Add("YOUR_HOG_PAGE_ID");
        Click("Facebook/Button_Connect");
        Assert.Equal("Connected", Text("Facebook/Button_Connect/Label"));
        // Connecting with the page already liked gives 500 coins, shows the liked sprite and hides
        // the amount.
        Assert.Equal(500, Shop.Instance.CurrentMoney);
        Assert.True(T("Facebook/Button_LikeHOG/Sprite_Like").GetComponent<UISprite>().enabled);
        Assert.False(T("Facebook/Button_LikeHOG/Label_Amount").GetComponent<UILabel>().enabled);
        Click("Facebook/Button_Back");
        Click("SocialBar/Button_Facebook"); // the likes are read again: no second reward
        // Reopening the screen reads the likes again, but the money stays at 500.
        Assert.Equal(500, Shop.Instance.CurrentMoney);
        Assert.Empty(EngineHost.Exceptions);

        Click("Facebook/Button_Connect"); // signed in: asks before disconnecting
        // Yes in the confirm popup signs out and resets the label to Connect.
        UICamera.Notify(Popup("PopupConfirm").Find("Button_Yes").gameObject, "OnClick", null);
        Assert.False(Facebook.Instance.IsSessionValid());
        Assert.Equal("Connect", Text("Facebook/Button_Connect/Label"));

        // A menu that goes with its scene before any sign-in or sign-out hears neither afterwards.
        Restart();
        // The first menu is opened, then replaced by a reload before any sign-in or sign-out.
        Facebook.Instance.enabled = Facebook.Instance.loginAnswer = true;
        LoadMenu();
        Click("Splash/Button_Start");
        Click("SocialBar/Button_Facebook");
        LoadMenu();
        // There are no asserts: the test passes if these calls complete with only the new scene's
        // menu listening.
        Facebook.Instance.Login();
        Facebook.Instance.Logout();
    }

    [Fact]
    public void Profile_StatsReadTheSavedCounters_LeaderboardsFillFromTheOfflineGameCentre_AchievementsShowUnlockedCells()
    {
        // 125.7 seconds is expected to show as 02:05, that is 2 minutes and 5 seconds with the
        // fraction dropped.
        Saves.SetStoredValue(EEnvDict.E_PRODUCTION, "TotalScore", 1234);
        Saves.SetStoredValue(EEnvDict.E_PRODUCTION, "TotalEnemiesKilled", 56);
        Saves.SetStoredValue(EEnvDict.E_PRODUCTION, "TotalTimePlayed", 125.7f);
        TutorialsDone();
        OpenMap();
        Click("NavigationBar/Button_Cup");
        AtScreen("Profile");
        // The achievements button is shown only when signed in to the game centre.
        Assert.True(Shown("Profile/Button_Achievements")); // signed in to the offline game centre
        Click("Profile/Button_Stats");
        Assert.Equal(new[] { "0$", "1234", "02:05" }, new[] { "FreeCoins", "Score", "TimePlayed" }.Select(l => Text("Stats/Label_" + l)));
        // The saved TotalEnemiesKilled counter appears on the Label_TotalSoldiersKilled label.
        Assert.Equal(new[] { "1234", "56", "02:05" }, new[] { "TotalScore", "TotalSoldiersKilled", "TotalTimePlayed" }.Select(l => Text("Stats/Label_" + l)));
        Click("Stats/Button_Back");

        Click("Profile/Button_LeaderboardElite");
        // The elite leaderboard opens with its key-based title.
        Assert.Equal("ProfileMenu_HardLeaderboard", Key("Leaderboards/Label_Title"));
        // The loading row is a child of the grid too, so it is skipped to reach the first entry.
        Transform first = T("Leaderboards/SlidingPanel/Grid").Cast<Transform>().First(r => r.name != "loadingItem");
        Assert.Equal(new[] { "Player1", "1", "10000" }, new[] { "Label_Gamer", "Label_Rank", "Label_Score" }.Select(l => first.Find(l).GetComponent<UILabel>().text));
        Assert.Equal(11, T("Leaderboards/SlidingPanel/Grid").childCount); // one page of ten, and the loading row
        Click("Leaderboards/Button_Back");

        // Unlocking achievement 4 should light only cell index 4, which is Row_2 and Cell_2.
        UserGameCenter.Instance.UnlockAchievements(4);
        Click("Profile/Button_Achievements");
        for (int i = 0; i < 12; i++)
        {
            // Index i maps to row i / 3 + 1 and cell i % 3 + 1, three cells to a row; for example,
            // i = 4 gives Row_2, Cell_2.
            string cell = "Achievements/Grid/Row_" + (i / 3 + 1) + "/Cell_" + (i % 3 + 1);
            Assert.Equal(i == 4, Shown(cell + "/Sprite_AchievementUnlocked"));
            Assert.Equal(i != 4, Shown(cell + "/SlicedSprite_AchievementLocked"));
        }
    }

    [Fact]
    public void TopBanner_MoneyFollowsTheShop_XpAndGradeFollowTheLevel_PromoAndOfferButtonsFollowTheShopAndAds()
    {
        // 700 saved XP is expected to show as 200 of a 1000-point step, a fill of 0.2, at the
        // Corporal grade.
        Saves.SetStoredValue(EEnvDict.Player, "playerXp", 700);
        TutorialsDone();
        LoadMenu();
        Assert.Equal("0", Text("TopBanner/Button_Cash/Label_Money"));
        Shop.Instance.GetShopItem(Shop.Instance.MoneyName).Give(250, false);
        // The money label follows a Give to the money item straight away.
        Assert.Equal("250", Text("TopBanner/Button_Cash/Label_Money"));
        Assert.Equal(0.2f, T("TopBanner/Sprite_XpBar").GetComponent<UIFilledSprite>().fillAmount, 4);
        Assert.Equal("200 / 1000", Text("TopBanner/Label_XpStats") + Text("TopBanner/Label_XpThreshold"));
        Assert.Equal("Level_Corporal", Key("TopBanner/Label_Grade"));
        Assert.Equal("Grade_02", T("TopBanner/Sprite_Grade").GetComponent<UISprite>().spriteName);
        // At the last level, both stats and threshold show the level's threshold of 12000.
        TopBannerScreenEvents.Instance.ManageXp(ScoreManager.GetCurrentLevelInfo(20000)); // the last level: its threshold as x / x
        Assert.Equal("12000 / 12000", Text("TopBanner/Label_XpStats") + Text("TopBanner/Label_XpThreshold"));
        // No offer provider has an offer yet, so the offer button is hidden.
        Assert.False(Shown("TopBanner/Button_Offer"));
        Assert.True(T("TopBanner/Button_Promo").GetComponent<UIButton>().isEnabled); // the shop's machine-gun promo
        Click("TopBanner/Button_Cash"); // no video to be had: the coins popup shows no free-coins button
        Assert.False(Popup("PopupDollar").Find("Button_FreeCoins").gameObject.activeSelf);
        // The popup is closed through the Transform overload, since it has no fixed path under
        // UIRoot.
        Click(Popup("PopupDollar").Find("Button_Close"));

        Click("Splash/Button_Start"); // the title screen hides the banner
        // The provider is registered while the banner is hidden, and the banner reads it again
        // when the map shows it.
        OfferWall.Add();
        Click("MainMenu/Button_Play"); // the map shows it again
        Assert.True(Shown("TopBanner/Button_Offer"));
        Assert.True(T("TopBanner/Button_Promo").GetComponent<UIButton>().isEnabled);
    }

    [Fact]
    public void Tabs_HighlightTheCurrentScreen_TheMapTutorialDisablesTabs_BadgesShowNewItemsAndPromos()
    {
        Saves.SetStoredValue(EEnvDict.Player, "playerXp", 3000); // level 3, which unlocks the napalm
        Saves.SetStoredValue(EEnvDict.USER, "hasFinishTuto1", true);
        Saves.SetStoredValue(EEnvDict.DICT_TYPE_GENERAL, "hasFinishTutoCover", true); // the map tutorial is due
        OpenMap();
        // Only the panelTutoMap hint panel is active under TutoMenu.
        Assert.Equal(new[] { "panelTutoMap" }, T("TutoMenu").GetComponentsInChildren<UIPanel>().Select(p => p.name)); // that step's hint alone
        // Back is the current tab, and the rest are disabled with their colliders off, so clicks
        // cannot reach them.
        Assert.Equal(TabButtonBFF.EButtonState.E_CURRENT, TabState("Button_Back"));
        foreach (string tab in new[] { "Button_Weapons", "Button_AirSupport", "Button_Cup", "Button_Option" })
        {
            Assert.Equal(TabButtonBFF.EButtonState.E_DISABLED, TabState(tab));
            Assert.False(T("NavigationBar/" + tab).GetComponent<BoxCollider>().enabled);
        }
        Assert.Equal(UIMapTileBFF.EMapTileState.CurrentSelected, Tile("Map_02b").CurrentState);
        // During the map tutorial, Map_01 is finished but forced closed, and Map_02b is the
        // selected current mission.
        Assert.Equal(UIMapTileBFF.EMapTileState.FinishedButForcedClosed, Tile("Map_01").CurrentState);
        // The weapons tab shows both a new-item badge and a promo badge before the armory is
        // visited.
        Assert.True(Shown("NavigationBar/Button_Weapons/Sprite_NewItem"));
        Assert.True(Shown("NavigationBar/Button_Weapons/Sprite_Promo")); // the shop's machine-gun promo

        Won("Map_02b"); // tutorial over: every tab is open
        Restart();
        // After a new launch with Map_02b won, the tabs are clickable.
        OpenMap();
        Assert.Equal(TabButtonBFF.EButtonState.E_CLICKABLE, TabState("Button_Weapons"));
        Click("NavigationBar/Button_Weapons");
        AtScreen("Armory");
        Assert.Equal(TabButtonBFF.EButtonState.E_CURRENT, TabState("Button_Weapons"));
        // The current tab shows its highlight sprite, and Back drops back to clickable.
        Assert.True(T("NavigationBar/Button_Weapons/Sprite_HighLight").GetComponent<UISprite>().enabled);
        Assert.Equal(TabButtonBFF.EButtonState.E_CLICKABLE, TabState("Button_Back"));
        Assert.False(Shown("NavigationBar/Button_Weapons/Sprite_NewItem")); // visited at this level
        Assert.True(Shown("NavigationBar/Button_Weapons/Sprite_Promo"));
        Assert.Equal("3000", Text("Armory/Weapon_E_MACHINEGUN/Price/Label_Price")); // 75 % of its 4000
        // A badge component with no sprites assigned must refresh without throwing.
        new GameObject("Badges").AddComponent<TabButtonNewItemsOrPromoBFF>().Refresh(); // no badge sprites set, the armory visited

        // A second tab or tutorial manager takes over; the first one's destruction leaves it in place.
        TabManagerBFF tabs = new GameObject("Tabs").AddComponent<TabManagerBFF>();
        TutoMenuManagerBFF tuto = new GameObject("Tuto").AddComponent<TutoMenuManagerBFF>();
        // After one step, the newest managers hold Instance.
        EngineHost.Step();
        Assert.Same(tabs, TabManagerBFF.Instance);
        Assert.Same(tuto, TutoMenuManagerBFF.Instance);
    }

    // ---- Slips mended this session ----

    [Fact]
    public void Map_WithSurvivalLockedTheNotYetAvailablePanelShowsAndOpensTheRequirementPopup()
    {
        TutorialsDone();
        OpenMap(); // the day's first visit: the daily gift and its reveal would hold the popup back
        // The second launch on the same day has no gift, so the locked-survival popup can show.
        Restart();
        OpenMap();
        Assert.True(Shown("Map/NotYetAvailableSurvivalPanel"));
        // The endless button on the locked panel opens the requirement popup.
        Click("Map/NotYetAvailableSurvivalPanel/Button_Endless");
        Transform popup = Popup("PopupMessage"); // asked with a title and a text alone
        Assert.Equal(new[] { "Survival mode", "Finish more missions to unlock the survival mode." }, new[] { "Label_Title", "Label_Desc" }.Select(l => popup.Find(l).GetComponent<UILabel>().text));
        Click(popup.Find("Button_Ok"));
        // OK closes the popup.
        Assert.Null(Popup("PopupMessage"));
    }

    [Fact]
    public void Player_AClickOnADisabledTabIsSkippedAsNGUIsRaycastMissesIt()
    {
        Saves.SetStoredValue(EEnvDict.USER, "hasFinishTuto1", true);
        Saves.SetStoredValue(EEnvDict.DICT_TYPE_GENERAL, "hasFinishTutoCover", true); // the map tutorial disables the tabs
        // Console output is captured so the player's log line can be searched, and the original
        // writer is restored even if Main throws.
        System.IO.StringWriter output = new System.IO.StringWriter();
        System.IO.TextWriter console = Console.Out;
        Console.SetOut(output);
        // Each script entry is frame:click:path; the run lasts 110 frames, and the weapons tab is
        // clicked while the map tutorial has its collider off.
        try { Program.Main(new[] { "--frames", "110", "60:click:UIRoot/Splash/Button_Start", "70:click:UIRoot/MainMenu/Button_Play", "100:click:UIRoot/NavigationBar/Button_Weapons" }); }
        finally { Console.SetOut(console); }
        // The player reports the skipped click instead of sending it.
        Assert.Contains("[Player] click skipped, collider off: UIRoot/NavigationBar/Button_Weapons", output.ToString());
    }

    [Fact]
    public void TopBanner_AfterTheSceneIsLoadedAgainOnlyTheNewBannerFollowsTheMoney()
    {
        LoadMenu();
        // The first scene's label is kept so it can be checked after the reload.
        UILabel old = T("TopBanner/Button_Cash/Label_Money").GetComponent<UILabel>();
        LoadMenu();
        Shop.Instance.GetShopItem(Shop.Instance.MoneyName).Give(300, false);
        // The label from the replaced scene stays at "0", while only the new banner shows 300.
        Assert.Equal("0", old.text);
        Assert.Equal("300", Text("TopBanner/Button_Cash/Label_Money"));
    }

    /// <summary>
    /// Like Click, but driven by the back key: one frame for the key press, then a wait for the
    /// switch to end.
    /// </summary>
    static void Escape()
    {
        EngineHost.SetKeyDown(KeyCode.Escape);
        EngineHost.Step();
        Assert.True(EngineHost.RunUntil(() => !NavigationManager.IsSwitching, 100));
    }

    /// <summary>
    /// Returns -1 when no value is saved, which a real volume never equals.
    /// </summary>
    static float Volume(string key)
    {
        float volume;
        return Saves.GetStoredValue(EEnvDict.UserPreferences, key, out volume) ? volume : -1f;
    }

    /// <summary>
    /// Reads the TabButtonBFF state of a tab under the navigation bar.
    /// </summary>
    TabButtonBFF.EButtonState TabState(string tab) { return T("NavigationBar/" + tab).GetComponent<TabButtonBFF>().State; }

    /// <summary>An offer wall that has an offer ready, as only a test answers.</summary>
    class OfferWall : IAdsOfferProvider
    {
        /// <summary>
        /// Adds a new offer wall to the private _offerProviders list of the Ads instance through
        /// reflection, which is how the top banner learns an offer is ready.
        /// </summary>
        public static void Add()
        {
            ((List<IAdsOfferProvider>)typeof(Ads).GetField("_offerProviders", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Ads.Instance)).Add(new OfferWall());
        }
        /// <summary>
        /// Always reports an offer, while caching succeeds and every show completes with false.
        /// </summary>
        public bool IsOfferAvailable() { return true; }
        public ERewardedAdsType GetFeatures() { return ERewardedAdsType.E_REWARDED_ADS_TYPE_WALL; }
        public void CacheOffer(Action<bool> completion) { completion(true); }
        public void ShowOfferwall(Action<bool> completion) { completion(false); }
        public void ShowOffer(Action<bool> completion) { completion(false); }
        public void CheckOfferwallCoins(Action<OfferData> completion) { }
        public void SpendCoins(string context, int amount) { }
    }
}
