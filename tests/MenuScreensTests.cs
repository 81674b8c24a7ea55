using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Valbezo;
using Valbezo.Game;
using Xunit;

/// <summary>
/// The MainMenu scene's screens (issue 5). Each job runs on a MainMenu scene built as the Player's
/// is (only what these jobs use; the engine gives placeholders to the rest), driven by NGUI's messages.
/// </summary>
public class MenuScreensTests : GameTestBase
{
    GameObject _root;

    public MenuScreensTests() { Clean(); }

    public override void Dispose()
    {
        base.Dispose();
        Clean();
    }

    // UI statics and static events a new process starts without; left clean for the next tests too.
    static void Clean()
    {
        SetStatic(typeof(NavigationManager), "_bTransitionStarted", false);
        SetStatic(typeof(NotificationsManager), "_bDisplayingPopup", false);
        foreach (string f in new[] { "_waitingPopup", "_activatedpopup" })
            ((IList)typeof(NotificationsManager).GetField(f, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null)).Clear();
        foreach (var e in new[] { (typeof(ValbezoGame), "onInitializationDone"), (typeof(TermsCOPPA), "OnCriteriaMetEvent"), (typeof(FacebookManager), "loginSucceededEvent"),
            (typeof(FacebookManager), "loggedOutEvent"), (typeof(NotificationsManager), "AllPopupAreFinished"), (typeof(NotificationsManager), "AllFloatingTextAreFinished") })
            SetStatic(e.Item1, e.Item2, null);
        NewProcess();
    }

    // The statics a new process starts with.
    static void NewProcess()
    {
        UICamera.DisableAllInputs = false;
        SetStatic(typeof(MainMenuScreenBFF), "_hasAlreadySeenMainScreen", false);
        SetStatic(typeof(SplashPanelBFF), "_bSplashScreenDisplayed", false);
        SetStatic(typeof(TopBannerScreenEvents), "_NameAsked", false);
    }

    // ---- The scene ----

    void LoadMenu()
    {
        EngineHost.RegisterScene("MainMenu", BuildMenu);
        foreach (StaticGameData.MapInfo m in StaticGameData.mapInfos) EngineHost.RegisterScene(m.mapName, () => { });
        EngineHost.LoadScene("MainMenu");
        EngineHost.RunFrames(2);
    }

    void BuildMenu()
    {
        _root = new GameObject("UIRoot");
        _root.AddComponent<UIRoot>();
        NavigationManager nav = _root.AddComponent<NavigationManager>();
        GameObject cam = Child(_root, "CameraMainHUD");
        cam.AddComponent<Camera>();
        cam.AddComponent<UICamera>();
        cam.AddComponent<AudioSource>();
        AnchorCenter anchor = Widget<AnchorCenter>(cam, "AnchorCenter");
        nav.refAnchorForPopup = anchor.gameObject;
        PopupConfirm confirm = EngineHost.BuildPrefab("PopupConfirm", go =>
        {
            go.AddComponent<UIPanel>();
            Fields(go.AddComponent<PopupConfirm>(), "titleLabel", Widget<UILabel>(go, "Label_Title"), "descLabel", Widget<UILabel>(go, "Label_Desc"));
            Button(go, "Button_Yes", "OnClickYes");
            Button(go, "Button_No", "OnClickNo");
        }).GetComponent<PopupConfirm>();

        UIPanel splash = Panel(_root, "Splash", true), main = Panel(_root, "MainMenu"), map = Panel(_root, "Map"), briefing = Panel(_root, "Briefing"),
            armory = Panel(_root, "Armory"), profile = Panel(_root, "Profile"), stats = Panel(_root, "Stats"), leaderboards = Panel(_root, "Leaderboards"),
            achievements = Panel(_root, "Achievements"), options = Panel(_root, "Options"), about = Panel(_root, "About"), credits = Panel(_root, "Credits"),
            facebook = Panel(_root, "Facebook"), top = Panel(_root, "TopBanner", true), bar = Panel(_root, "NavigationBar", true);
        Fields(nav, "_topBanner", top, "_botBanner", bar);
        splash.gameObject.AddComponent<SplashPanelBFF>()._GoDirectlyToThatPanel = main;
        Nav(splash.gameObject, "Button_Start", splash, main);

        // Tab bar, social bar, top banner
        bar.gameObject.AddComponent<NavigationBarBFF>();
        Fields(bar.gameObject.AddComponent<TabManagerBFF>(), "_defaultTabColor", Color.white, "_disableTabColor", Color.gray);
        UINavigation back = Tab(bar, "Button_Back", main);
        Tab(bar, "Button_Weapons", armory, "PowerXM8", "PowerRifle");
        Tab(bar, "Button_AirSupport", Panel(_root, "AirSupport"));
        Tab(bar, "Button_Cup", profile);
        Tab(bar, "Button_Option", options);
        GameObject social = Child(_root, "SocialBar");
        social.SetActive(false);
        UINavigation optionNav = Nav(social, "Button_Options", main, options), facebookNav = Nav(social, "Button_Facebook", main, facebook);
        SocialBarBFF socialBar = social.AddComponent<SocialBarBFF>();
        Fields(socialBar, "optionsButton", optionNav.gameObject.AddComponent<UIButton>(), "facebookButton", facebookNav.gameObject.AddComponent<UIButton>());
        GameObject tb = top.gameObject;
        Fields(tb.AddComponent<TopBannerScreenEvents>(), "_LabelMoney", Widget<UILabel>(tb, "Label_Money"), "labelGrade", Widget<UILabel>(tb, "Label_Grade"),
            "_gradeSprite", Widget<UISprite>(tb, "Sprite_Grade"), "_xpBar", Widget<UIFilledSprite>(tb, "Sprite_XpBar"), "_xpStats", Widget<UILabel>(tb, "Label_XpStats"),
            "_xpLevelThreshold", Widget<UILabel>(tb, "Label_XpThreshold"), "_promoButton", Button(tb, "Button_Promo", "OnPromoClick").AddComponent<UIButton>(),
            "offerButton", Button(tb, "Button_Offer", "OnOfferClick").AddComponent<UIButton>());

        // Main menu
        GameObject m = main.gameObject;
        MainMenuScreenBFF menu = m.AddComponent<MainMenuScreenBFF>();
        Button(m, "Button_Play", "GoToMapOrGame");
        Fields(menu, "nextPanel", armory, "mapPanel", map, "achievementsPanel", achievements, "leaderboardsPanel", leaderboards, "backNavigation", back,
            "optionNavigation", optionNav, "facebookNavigation", facebookNav, "socialBar", socialBar, "panelGoogleRegisterPopup", confirm, "anchorCenter", anchor,
            "achievementsBtn", Button(m, "Button_Achievements", "OnGoToAchievements", true), "leaderboardsBtn", Button(m, "Button_Leaderboards", "OnGoToLeaderboards", true),
            "_unlockAllMissions", Button(m, "Button_UnlockAllMissions", "OnUnlockAllMissionsClick", true),
            "_unlockAllWeapons", Button(m, "Button_UnlockAllWeapons", "OnUnlockAllWeaponsClick", true), "_enableTuto", Button(m, "Button_EnableTuto", "OnEnableTutoClick", true));

        // Map (its map prefab, one tile per mission but the survival map, is instantiated in Awake), briefing
        GameObject mp = map.gameObject;
        UIPanel notYet = Panel(mp, "NotYetAvailableSurvivalPanel", true);
        Button(notYet.gameObject, "Button_Endless", "OnEndlessNotYetAvailable", false, mp);
        Fields(mp.AddComponent<MapMenuScreenBFF>(), "StartPanel", Recap(mp, "StartPanel", "Button_Start", "onStartGame"),
            "SurvivalPanel", Recap(mp, "SurvivalPanel", "Button_StartEndless", "OnStartEndless"), "NotYetAvailableSurvivalPanel", notYet,
            "MainMenuPanel", main, "_simpleTextPopupPrefab", confirm, "briefingScreen", briefing, "backNavigation", back, "optionNavigation", optionNav,
            "facebookNavigation", facebookNav, "socialBar", socialBar, "dailyGift", EngineHost.BuildPrefab("PopupDailyGift", go =>
            {
                go.AddComponent<UIPanel>();
                DailyGiftItemBFF day = Widget<DailyGiftItemBFF>(go, "Day_1");
                day.dailyGiftName = "DailyGiftDay1";
                Fields(go.AddComponent<DailyGiftBFF>(), "_days", new DailyGiftItem[] { day });
                Button(go, "Button_Collect", "OnCollectClick");
            }).GetComponent<DailyGiftBFF>(), "_europeMap", EngineHost.BuildPrefab("EuropeMap", go =>
            {
                go.AddComponent<UIPanel>();
                GameObject drag = Child(go, "Drag");
                drag.AddComponent<UIDraggablePanel>();
                Widget<UITiledSprite>(drag, "TiledSprite_MapBg");
                Widget<ArrowInvasionBFF>(drag, "Arrow");
                foreach (StaticGameData.MapInfo info in StaticGameData.mapInfos.Take(StaticGameData.mapInfos.Length - 1))
                {
                    GameObject tile = Child(drag, info.mapName);
                    tile.AddComponent<BoxCollider>();
                    UIMapTileBFF mapTile = tile.AddComponent<UIMapTileBFF>();
                    mapTile.LevelName = tile.name;
                    Fields(mapTile, "_stateObjects", Enum.GetNames(typeof(UIMapTileBFF.EMapTileState)).Select(st => Child(tile, "Sprite_" + st)).ToArray());
                }
            }).GetComponent<UIPanel>());
        GameObject br = briefing.gameObject;
        Button(br, "Button_Easy", "OnStartEasyClick");
        Fields(br.AddComponent<BriefPanelBFF>(), "_missionTitle", Widget<UILabel>(br, "Label_MissionTitle"), "_eliteButton", Button(br, "Button_Elite", "OnStartEliteClick").AddComponent<UIButton>());

        // Profile, stats, leaderboards, achievements
        GameObject pr = profile.gameObject;
        ProfileScreenBFF hub = pr.AddComponent<ProfileScreenBFF>();
        Fields(hub, "_statsButton", Nav(pr, "Button_Stats", profile, stats).gameObject,
            "_deactivateOnAndroid", new List<GameObject> { Button(pr, "Button_Achievements", "OnOpenAchievements", true), Button(pr, "Button_LeaderboardElite", "OnOpenLeaderboardElite", true) },
            "_deactivateOnAndroidKeyLoc", new List<string> { "ProfileMenu_Achievements", "ProfileMenu_HardLeaderboard" });
        GameObject st = stats.gameObject;
        st.AddComponent<StatsMenuBFF>();
        Fields(st.AddComponent<TotalStatsBFF>(), "_totalTimePlayed", Widget<UILabel>(st, "Label_TotalTimePlayed"), "_totalScore", Widget<UILabel>(st, "Label_TotalScore"),
            "_totalSoldiersKilled", Widget<UILabel>(st, "Label_TotalSoldiersKilled"));
        Type format = typeof(StatsFormater).GetNestedType("EFormat", System.Reflection.BindingFlags.NonPublic);
        foreach (string[] f in new[] { new[] { "FreeCoins", "totalNumberOfCoinsEarnedInFreeTransactions", "E_MONEY" }, new[] { "Score", "TotalScore", "E_INT" }, new[] { "TimePlayed", "TotalTimePlayed", "E_TIME" } })
            Fields(Widget<UILabel>(st, "Label_" + f[0]).gameObject.AddComponent<StatsFormater>(), "_saveEntry", f[1], "_format", Enum.Parse(format, f[2]));
        GameObject lb = leaderboards.gameObject, sliding = Child(lb, "SlidingPanel");
        sliding.AddComponent<UIDraggablePanel>();
        LeaderboardsScreen board = lb.AddComponent<LeaderboardsScreen>();
        Fields(board, "_SlidingPanel", sliding, "_UIGrid", Widget<UIGrid>(sliding, "Grid"), "_Title", Widget<UILabel>(lb, "Label_Title"),
            "_LeaderboardsMenuPrefab", EngineHost.BuildPrefab("LeaderboardItem", go => { foreach (string l in new[] { "Label_Gamer", "Label_Rank", "Label_Score" }) Widget<UILabel>(go, l); }));
        GameObject cells = Child(achievements.gameObject, "Grid");
        for (int i = 1; i <= 4; i++)
        {
            GameObject row = Child(cells, "Row_" + i);
            for (int j = 1; j <= 3; j++)
            {
                GameObject cell = Child(row, "Cell_" + j);
                Widget<UISprite>(cell, "Sprite_AchievementUnlocked");
                Widget<UISprite>(cell, "SlicedSprite_AchievementLocked");
            }
        }
        AchievementsScreenBFF grid = achievements.gameObject.AddComponent<AchievementsScreenBFF>();
        Fields(grid, "_UIGrid", cells.AddComponent<UIGrid>());
        Fields(hub, "_leaderboardsScreen", board, "_achievementsScreen", grid);

        // Options, about, credits, Facebook
        GameObject op = options.gameObject;
        foreach (string b in new[] { "MusicOff", "MusicPlus", "MusicMinus", "SoundOff", "SoundPlus", "SoundMinus", "QualityPlus", "QualityMinus" })
            Button(op, "Button_" + b, "On" + b + "Click");
        Button(op, "Button_Support", "OnSupportGARTAROClick");
        Nav(op, "Button_About", options, about);
        Fields(op.AddComponent<OptionsScreenEvents>(), "MusicSlide", Slider(op, "Slider_Music", "OnSliderMusicChange", 0), "SoundSlide", Slider(op, "Slider_Sound", "OnSliderSoundChange", 0),
            "_QualitySlide", Slider(op, "Slider_Quality", "OnSliderQualityChange", Enum.GetValues(typeof(ConfigList)).Length), "_QualityText", Widget<UILabel>(op, "Label_Quality"),
            "HUDOrientControlText", Label(Button(op, "Button_HudControl", "onClickHudControl", true)), "_androidNotificationLabel", Label(Button(op, "Button_Notification", "OnNotificationClick", true)),
            "_aboutMenu", about);
        GameObject ab = about.gameObject;
        ab.AddComponent<AboutMenu>();
        foreach (string b in new[] { "Eula", "PrivacyPolicy", "Tos" }) Button(ab, "Button_" + b, "On" + b + "Click");
        Nav(ab, "Button_Credits", about, credits);
        Fields(credits.gameObject.AddComponent<CreditsMenu>(), "_creditsPanel", Widget<UIPanel>(credits.gameObject, "Roll"));
        GameObject fb = facebook.gameObject;
        FacebookMenu fbMenu = fb.AddComponent<FacebookMenu>();
        Fields(fbMenu, "popupConfirm", confirm, "_connectButton", Button(fb, "Button_Connect", "OnConnectClick", true).AddComponent<UIButton>());
        foreach (string page in new[] { "HOG", "GARTARO", "Valbezo" })
        {
            GameObject like = Button(fb, "Button_Like" + page, "On" + page + "LikeClick");
            Fields(fbMenu, "_" + page + "Like", Widget<UISprite>(like, "Sprite_Like"), "_" + page + "LikeAmount", Widget<UILabel>(like, "Label_Amount"));
        }
        foreach (UIPanel screen in new[] { stats, leaderboards, achievements, options, about, credits, facebook }) Nav(screen.gameObject, "Button_Back", screen, null);

        new GameObject("ValbezoGameInitializer").AddComponent<ValbezoGameInitializer>().valbezoGamePrefab =
            EngineHost.BuildPrefab("ValbezoGame", go => { go.AddComponent<ValbezoGame>(); go.AddComponent<MissionVariables>(); });
    }

    static void Fields(object target, params object[] nameValues)
    {
        for (int i = 0; i < nameValues.Length; i += 2) Set(target, (string)nameValues[i], nameValues[i + 1]);
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    static T Widget<T>(GameObject parent, string name) where T : Component { return Child(parent, name).AddComponent<T>(); }

    static UILabel Label(GameObject button) { return button.transform.Find("Label").GetComponent<UILabel>(); }

    static UIPanel Panel(GameObject parent, string name, bool active = false)
    {
        GameObject go = Child(parent, name);
        go.AddComponent<UIPanelAlpha>();
        go.SetActive(active);
        return go.AddComponent<UIPanel>();
    }

    // A button as NGUI wires it: OnClick sends the function to the target (by default its parent), with a child "Label" if asked.
    static GameObject Button(GameObject parent, string name, string function, bool labeled = false, GameObject target = null)
    {
        GameObject go = Child(parent, name);
        go.AddComponent<BoxCollider>();
        UIButtonMessage message = go.AddComponent<UIButtonMessage>();
        message.target = target ?? parent;
        message.functionName = function;
        if (labeled) Widget<UILabel>(go, "Label");
        return go;
    }

    // A navigation button: a null source is the screen last switched to, a null destination goes back.
    static UINavigation Nav(GameObject parent, string name, UIPanel source, UIPanel destination)
    {
        GameObject go = Child(parent, name);
        go.AddComponent<BoxCollider>();
        UINavigation nav = go.AddComponent<UINavigation>();
        nav._Source = source;
        nav._Destination = destination;
        if (source == null) EngineHost.LeaveUnset(nav, "_Source");
        if (destination == null) EngineHost.LeaveUnset(nav, "_Destination");
        return nav;
    }

    static UINavigation Tab(UIPanel bar, string name, UIPanel destination, params string[] items)
    {
        UINavigation nav = Nav(bar.gameObject, name, null, destination);
        GameObject tab = nav.gameObject;
        tab.AddComponent<TabButtonBFF>();
        Widget<UISprite>(tab, "Sprite_HighLight");
        if (items.Length > 0)
            Fields(tab.AddComponent<TabButtonNewItemsOrPromoBFF>(), "_menu", "Armory", "_shopItems", items.ToList(),
                "_displayedSpriteNewItem", Widget<UISprite>(tab, "Sprite_NewItem"), "_displayedSpritePromo", Widget<UISprite>(tab, "Sprite_Promo"));
        return nav;
    }

    // The map's recap of the selected mission, with its start button.
    static UIPanel Recap(GameObject screen, string name, string button, string function)
    {
        UIPanel panel = Panel(screen, name, true);
        Widget<UILabel>(panel.gameObject, "Label_StartMission");
        GameObject medals = Child(panel.gameObject, "MedalsRecap");
        foreach (string sprite in new[] { "Sprite_ServiceCross", "Sprite_ServiceStar", "Sprite_SoldierMedal", "SlicedSprite_ForeGround", "SlicedSprite_BackGround" })
            Widget<UISprite>(medals, sprite);
        Button(panel.gameObject, button, function, false, screen);
        return panel;
    }

    static UISlider Slider(GameObject screen, string name, string function, int steps)
    {
        UISlider slider = Widget<UISlider>(screen, name);
        slider.eventReceiver = screen;
        slider.functionName = function;
        slider.numberOfSteps = steps;
        return slider;
    }

    // ---- Driving it ----

    Transform T(string path) { return _root.transform.Find(path); }
    void AtScreen(string name) { Assert.Same(T(name).GetComponent<UIPanel>(), NavigationManager.CurrentScreen); }
    bool Shown(string path) { return T(path).gameObject.activeInHierarchy; }
    string Text(string path) { return T(path).GetComponent<UILabel>().text; }
    string Key(string path) { return T(path).GetComponent<UILabel>().KeyLoc; }

    /// <summary>NGUI's click on the object at that path, then frames until any switch it started has ended.</summary>
    void Click(string path) { Click(T(path)); }

    static void Click(Transform t)
    {
        UICamera.Notify(t.gameObject, "OnClick", null);
        Assert.True(EngineHost.RunUntil(() => !NavigationManager.IsSwitching, 100));
        EngineHost.Step();
    }

    Transform Popup(string name) { return _root.GetComponentsInChildren<Transform>().FirstOrDefault(t => t.name == name + "(Clone)"); }

    static UserSettings Saves { get { return UserSettings.Instance; } }

    static void Won(params string[] maps)
    {
        foreach (string map in maps) Saves.SetStoredValue(EEnvDict.E_LEVEL_SCORE, map + WaveManager.EMission.E_MISSION_EASY, true);
    }

    /// <summary>The first two tutorial missions and the map tutorial (won on Map_02b) are done.</summary>
    static void TutorialsDone()
    {
        Saves.SetStoredValue(EEnvDict.USER, "hasFinishTuto1", true);
        Saves.SetStoredValue(EEnvDict.DICT_TYPE_GENERAL, "hasFinishTutoCover", true);
        Won("Map_01", "Map_02a", "Map_02b");
    }

    /// <summary>Start the game, leave the title screen with PLAY and arrive on the map.</summary>
    void OpenMap()
    {
        LoadMenu();
        Click("Splash/Button_Start");
        Click("MainMenu/Button_Play");
        AtScreen("Map");
    }

    UIMapTileBFF Tile(string map) { return T("Map").GetComponentsInChildren<UIMapTileBFF>().Single(t => t.LevelName == map); }

    // ---- Jobs ----

    [Fact]
    public void MainMenu_FirstEntryOffersSignIn_PlayLoadsTheDueTutorialMission_ComingBackSkipsTheTitle()
    {
        UseBuildConfig("com.valbezo.googleplaygameservice", "true");
        LoadMenu();
        Click("Splash/Button_Start");
        AtScreen("MainMenu");
        Transform popup = Popup("PopupConfirm");
        Assert.Equal("Google Play Games", popup.Find("Label_Title").GetComponent<UILabel>().text);
        Assert.Null(T("MainMenu/Button_EnableTuto"));    // no console flag: no debug toggles
        Assert.Null(T("MainMenu/Button_Achievements"));  // Google Play has no game centre off Android
        UICamera.Notify(popup.Find("Button_Yes").gameObject, "OnClick", null);
        Assert.True(Logged("OnGooglePlusClick - Logging in"));

        Click("MainMenu/Button_Play");
        Assert.Equal("Map_01", Application.loadedLevelName);
        Assert.Equal(WaveManager.EMission.E_MISSION_TUTO, MissionVariables.Instance.nextMission);
        Assert.True(Shop.Instance.GetShopItem("PowerRifle").IsOwned && Shop.Instance.GetShopItem("PowerMortar").IsOwned);

        LoadMenu(); // back from the mission
        AtScreen("Armory");
        Assert.True(MainMenuScreenBFF.fromMissions);
        Assert.Null(Popup("PopupConfirm"));
        Saves.SetStoredValue(EEnvDict.USER, "hasFinishTuto1", true);
        Saves.SetStoredValue(EEnvDict.DICT_TYPE_GENERAL, "hasFinishTutoCover", true);
        LoadMenu(); // back from the second tutorial mission: the map's tutorial
        AtScreen("Map");
        Assert.False(MainMenuScreenBFF.fromMissions);

        Restart(); // the next launch shows the splash interstitial instead
        NewProcess();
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
        Assert.Equal("Tuto ON", Text("MainMenu/Button_EnableTuto/Label"));
        Assert.Equal("UnlockAllWeapons OFF", Text("MainMenu/Button_UnlockAllWeapons/Label"));
        foreach (string toggle in new[] { "UnlockAllWeapons", "UnlockAllMissions", "EnableTuto" }) Click("MainMenu/Button_" + toggle);
        Assert.Equal("Tuto OFF", Text("MainMenu/Button_EnableTuto/Label"));
        Assert.Equal("true", BuildConfigVariables.Instance["com.valbezo.game.debug.unlockAllWeapon"]);
        Assert.Equal("true", BuildConfigVariables.Instance["com.valbezo.game.debug.DeactivateTuto"]);

        Click("MainMenu/Button_Achievements"); // the offline game centre has no system UI
        AtScreen("Achievements");
        Click("Achievements/Button_Back");
        Click("MainMenu/Button_Leaderboards");
        AtScreen("Leaderboards");
        Assert.Equal("Rookie leaderboard", Text("Leaderboards/Label_Title"));
        Click("Leaderboards/Button_Back");

        Click("MainMenu/Button_Play"); // tutorial off: the map, every mission and weapon unlocked
        AtScreen("Map");
        Assert.Equal(UIMapTileBFF.EMapTileState.Finished, Tile("Map_10b").CurrentState);
        Assert.True(Shown("Map/SurvivalPanel"));
        Assert.All(AbstractWeapon.GetNonNullWeapons(), w => Assert.True(Shop.Instance.GetShopItem(AbstractWeapon.weaponInfoByWeaponType[(int)w].name).IsOwned));
    }

    [Fact]
    public void Map_TilesFollowTheSavedWins_TapSelectsThenStartsTheBriefing_SurvivalOpensWhenWon_DailyGiftOncePerDay()
    {
        TutorialsDone();
        OpenMap();
        Assert.Equal(UIMapTileBFF.EMapTileState.Finished, Tile("Map_02b").CurrentState);
        Assert.Equal(UIMapTileBFF.EMapTileState.CurrentSelected, Tile("Map_03a").CurrentState); // selected on arrival
        Assert.Equal(UIMapTileBFF.EMapTileState.Closed, Tile("Map_03b").CurrentState);
        Assert.False(Shown("Map/SurvivalPanel"));
        Transform gift = Popup("PopupDailyGift");
        UICamera.Notify(gift.Find("Button_Collect").gameObject, "OnClick", null);

        Click("Map/EuropeMap(Clone)/Drag/Map_03b"); // closed: not pickable
        Assert.Equal(UIMapTileBFF.EMapTileState.Closed, Tile("Map_03b").CurrentState);
        Click("Map/EuropeMap(Clone)/Drag/Map_02a");
        Assert.Equal(UIMapTileBFF.EMapTileState.Selected, Tile("Map_02a").CurrentState);
        Assert.Equal(UIMapTileBFF.EMapTileState.Current, Tile("Map_03a").CurrentState);
        EngineHost.RunFrames(30);
        Assert.Equal("Mission 2", Text("Map/StartPanel/Label_StartMission"));
        Assert.True(Shown("Map/StartPanel/MedalsRecap/SlicedSprite_BackGround"));
        Click("Map/EuropeMap(Clone)/Drag/Map_02a");
        AtScreen("Briefing");
        Assert.Equal("Map_02a", MissionVariables.Instance.nextMap);

        Won("Map_03a", "Map_03b"); // the fifth mission opens survival
        Saves.SetStoredValue(EEnvDict.USER, "hasFinishTutoUpgrade", true);
        Restart();
        NewProcess();
        OpenMap();
        Assert.Null(Popup("PopupDailyGift")); // already came today
        Assert.True(Shown("Map/SurvivalPanel"));
        Assert.False(Shown("Map/NotYetAvailableSurvivalPanel"));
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
        Assert.False(T("Briefing/Button_Elite").GetComponent<UIButton>().isEnabled);
        Click("Briefing/Button_Elite");
        Assert.Equal("MainMenu", Application.loadedLevelName);
        Click("Briefing/Button_Easy");
        Assert.Equal("Map_03a", Application.loadedLevelName);
        Assert.Equal(WaveManager.EMission.E_MISSION_EASY, MissionVariables.Instance.nextMission);
    }

    [Fact]
    public void Options_VolumesQualityHudSideAndNotificationsChangeAndSave_SupportOpensItsMail()
    {
        LoadMenu();
        Click("Splash/Button_Start");
        Click("SocialBar/Button_Options");
        AtScreen("Options");
        Assert.Equal(-1f, Volume("SoundVolume")); // the slider set during the switch: not saved
        Click("Options/Button_MusicOff");
        Assert.Equal(0f, Volume("MusicVolume"));
        Click("Options/Button_MusicOff");
        Click("Options/Button_MusicPlus");
        Assert.Equal(0.55f, Volume("MusicVolume"), 4);
        Click("Options/Button_SoundMinus");
        Assert.Equal(0.95f, Volume("SoundVolume"), 4);
        T("Options/Slider_Sound").GetComponent<UISlider>().sliderValue = 0.3f;
        Assert.Equal(0.3f, Volume("SoundVolume"), 4);

        T("Options/Slider_Quality").GetComponent<UISlider>().sliderValue = 0.4f;
        Click("Options/Button_QualityMinus");
        Assert.Equal(ConfigList.LowConfig, PlatformBridge.Instance.GraphConfigUsed);
        Assert.Equal(1, QualitySettings.GetQualityLevel());
        Assert.Equal("Quality 2", Text("Options/Label_Quality"));

        Assert.Equal("Right", Text("Options/Button_HudControl/Label"));
        Click("Options/Button_HudControl");
        string side;
        Assert.True(Saves.GetStoredValue(EEnvDict.USER_DATA, "ScreenControl", out side) && side == "Left");
        Assert.Equal("Left", Text("Options/Button_HudControl/Label"));
        Assert.Equal("On", Text("Options/Button_Notification/Label"));
        Click("Options/Button_Notification");
        Assert.Equal("Off", Text("Options/Button_Notification/Label"));
        bool notify;
        Assert.True(Saves.GetStoredValue(EEnvDict.USER_DATA, "AndroidNotification", out notify) && !notify);

        Click("Options/Button_Support");
        Assert.Equal("mailto:customersupport@publisher.example?subject=Hills%20of%20Glory%203D%20Android", EngineHost.OpenedURLs.Last());
    }

    [Fact]
    public void About_LegalLinksOpenTheirUrls_CreditsRollIsBuiltFromTheCreditsFileAndScrolls()
    {
        LoadMenu();
        Click("Splash/Button_Start");
        Click("SocialBar/Button_Options");
        Click("Options/Button_About");
        foreach (string b in new[] { "Eula", "PrivacyPolicy", "Tos" }) Click("About/Button_" + b);
        Assert.Equal(new[] { TermsCOPPA.Instance.GeturlForEULA(), TermsCOPPA.Instance.GeturlForPrivacyPolicy(), TermsCOPPA.Instance.GetUrlTOS() }, EngineHost.OpenedURLs);

        Click("About/Button_Credits");
        Transform roll = T("Credits/Roll");
        UILabel[] lines = roll.GetComponentsInChildren<UILabel>();
        Assert.Equal(new[] { "Valbezo", "Development", "The Valbezo team", "Thanks", "Our players", "All rights reserved." }, lines.Select(l => l.text));
        Assert.Equal(50f, lines[0].transform.localScale.y); // a title
        float y = roll.localPosition.y;
        EngineHost.RunFrames(30);
        Assert.True(roll.localPosition.y > y);
    }

    [Fact]
    public void Facebook_ConnectsAndDisconnectsThroughTheStandIn_ALikedPageGivesItsCoinsOnce()
    {
        Facebook.Instance.enabled = true;
        LoadMenu();
        Click("Splash/Button_Start");
        Click("SocialBar/Button_Facebook");
        AtScreen("Facebook");
        Assert.Equal("Connect", Text("Facebook/Button_Connect/Label"));
        Click("Facebook/Button_Connect"); // nobody signs in by default
        Assert.False(Facebook.Instance.IsSessionValid());

        Facebook.Instance.loginAnswer = true;
        Facebook.Instance.likedPages.Add("YOUR_HOG_PAGE_ID");
        Click("Facebook/Button_Connect");
        Assert.Equal("Connected", Text("Facebook/Button_Connect/Label"));
        Assert.Equal(500, Shop.Instance.CurrentMoney);
        Assert.True(T("Facebook/Button_LikeHOG/Sprite_Like").GetComponent<UISprite>().enabled);
        Assert.False(T("Facebook/Button_LikeHOG/Label_Amount").GetComponent<UILabel>().enabled);
        Click("Facebook/Button_Back");
        Click("SocialBar/Button_Facebook"); // the likes are read again: no second reward
        Assert.Equal(500, Shop.Instance.CurrentMoney);

        Click("Facebook/Button_Connect"); // signed in: asks before disconnecting
        UICamera.Notify(Popup("PopupConfirm").Find("Button_Yes").gameObject, "OnClick", null);
        Assert.False(Facebook.Instance.IsSessionValid());
        Assert.Equal("Connect", Text("Facebook/Button_Connect/Label"));
    }

    [Fact]
    public void Profile_StatsReadTheSavedCounters_LeaderboardsFillFromTheOfflineGameCentre_AchievementsShowUnlockedCells()
    {
        Saves.SetStoredValue(EEnvDict.E_PRODUCTION, "TotalScore", 1234);
        Saves.SetStoredValue(EEnvDict.E_PRODUCTION, "TotalEnemiesKilled", 56);
        Saves.SetStoredValue(EEnvDict.E_PRODUCTION, "TotalTimePlayed", 125.7f);
        TutorialsDone();
        OpenMap();
        Click("NavigationBar/Button_Cup");
        AtScreen("Profile");
        Assert.True(Shown("Profile/Button_Achievements")); // signed in to the offline game centre
        Click("Profile/Button_Stats");
        Assert.Equal(new[] { "0$", "1234", "02:05" }, new[] { "FreeCoins", "Score", "TimePlayed" }.Select(l => Text("Stats/Label_" + l)));
        Assert.Equal(new[] { "1234", "56", "02:05" }, new[] { "TotalScore", "TotalSoldiersKilled", "TotalTimePlayed" }.Select(l => Text("Stats/Label_" + l)));
        Click("Stats/Button_Back");

        Click("Profile/Button_LeaderboardElite");
        Assert.Equal("ProfileMenu_HardLeaderboard", Key("Leaderboards/Label_Title"));
        Transform first = T("Leaderboards/SlidingPanel/Grid").Cast<Transform>().First(r => r.name != "loadingItem");
        Assert.Equal(new[] { "Player1", "1", "10000" }, new[] { "Label_Gamer", "Label_Rank", "Label_Score" }.Select(l => first.Find(l).GetComponent<UILabel>().text));
        Assert.Equal(11, T("Leaderboards/SlidingPanel/Grid").childCount); // one page of ten, and the loading row
        Click("Leaderboards/Button_Back");

        UserGameCenter.Instance.UnlockAchievements(4);
        Click("Profile/Button_Achievements");
        for (int i = 0; i < 12; i++)
        {
            string cell = "Achievements/Grid/Row_" + (i / 3 + 1) + "/Cell_" + (i % 3 + 1);
            Assert.Equal(i == 4, Shown(cell + "/Sprite_AchievementUnlocked"));
            Assert.Equal(i != 4, Shown(cell + "/SlicedSprite_AchievementLocked"));
        }
    }

    [Fact]
    public void TopBanner_MoneyFollowsTheShop_XpAndGradeFollowTheLevel_PromoAndOfferButtonsFollowTheShopAndAds()
    {
        Saves.SetStoredValue(EEnvDict.Player, "playerXp", 700);
        TutorialsDone();
        LoadMenu();
        Assert.Equal("0", Text("TopBanner/Label_Money"));
        Shop.Instance.GetShopItem(Shop.Instance.MoneyName).Give(250, false);
        Assert.Equal("250", Text("TopBanner/Label_Money"));
        Assert.Equal(0.2f, T("TopBanner/Sprite_XpBar").GetComponent<UIFilledSprite>().fillAmount, 4);
        Assert.Equal("200 / 1000", Text("TopBanner/Label_XpStats") + Text("TopBanner/Label_XpThreshold"));
        Assert.Equal("Level_Corporal", Key("TopBanner/Label_Grade"));
        Assert.Equal("Grade_02", T("TopBanner/Sprite_Grade").GetComponent<UISprite>().spriteName);
        TopBannerScreenEvents.Instance.ManageXp(ScoreManager.GetCurrentLevelInfo(20000)); // the last level: its threshold as x / x
        Assert.Equal("12000 / 12000", Text("TopBanner/Label_XpStats") + Text("TopBanner/Label_XpThreshold"));
        Assert.False(Shown("TopBanner/Button_Offer"));
        Assert.False(T("TopBanner/Button_Promo").GetComponent<UIButton>().isEnabled);

        Click("Splash/Button_Start"); // the title screen hides the banner
        new PercentagePricePromo(50).SetPromo(Shop.Instance.GetShopItem("PowerRifle"));
        OfferWall.Add();
        Click("MainMenu/Button_Play"); // the map shows it again
        Assert.True(Shown("TopBanner/Button_Offer"));
        Assert.True(T("TopBanner/Button_Promo").GetComponent<UIButton>().isEnabled);
    }

    [Fact]
    public void Tabs_HighlightTheCurrentScreen_TheMapTutorialDisablesTabs_BadgesShowNewItemsAndPromos()
    {
        Saves.SetStoredValue(EEnvDict.Player, "playerXp", 600); // level 1, which unlocks the XM8
        Saves.SetStoredValue(EEnvDict.USER, "hasFinishTuto1", true);
        Saves.SetStoredValue(EEnvDict.DICT_TYPE_GENERAL, "hasFinishTutoCover", true); // the map tutorial is due
        OpenMap();
        Assert.Equal(TabButtonBFF.EButtonState.E_CURRENT, TabState("Button_Back"));
        foreach (string tab in new[] { "Button_Weapons", "Button_AirSupport", "Button_Cup", "Button_Option" })
        {
            Assert.Equal(TabButtonBFF.EButtonState.E_DISABLED, TabState(tab));
            Assert.False(T("NavigationBar/" + tab).GetComponent<BoxCollider>().enabled);
        }
        Assert.Equal(UIMapTileBFF.EMapTileState.CurrentSelected, Tile("Map_02b").CurrentState);
        Assert.Equal(UIMapTileBFF.EMapTileState.FinishedButForcedClosed, Tile("Map_01").CurrentState);
        Assert.True(Shown("NavigationBar/Button_Weapons/Sprite_NewItem"));
        Assert.False(Shown("NavigationBar/Button_Weapons/Sprite_Promo"));

        Won("Map_02b"); // tutorial over: every tab is open
        Restart();
        NewProcess();
        new PercentagePricePromo(50).SetPromo(Shop.Instance.GetShopItem("PowerRifle"));
        OpenMap();
        Assert.Equal(TabButtonBFF.EButtonState.E_CLICKABLE, TabState("Button_Weapons"));
        Click("NavigationBar/Button_Weapons");
        AtScreen("Armory");
        Assert.Equal(TabButtonBFF.EButtonState.E_CURRENT, TabState("Button_Weapons"));
        Assert.True(T("NavigationBar/Button_Weapons/Sprite_HighLight").GetComponent<UISprite>().enabled);
        Assert.Equal(TabButtonBFF.EButtonState.E_CLICKABLE, TabState("Button_Back"));
        Assert.False(Shown("NavigationBar/Button_Weapons/Sprite_NewItem")); // visited at this level
        Assert.True(Shown("NavigationBar/Button_Weapons/Sprite_Promo"));
    }

    // ---- Slips mended this session ----

    [Fact]
    public void Map_WithSurvivalLockedTheNotYetAvailablePanelShowsAndOpensTheRequirementPopup()
    {
        TutorialsDone();
        OpenMap();
        Assert.True(Shown("Map/NotYetAvailableSurvivalPanel"));
        UICamera.Notify(Popup("PopupDailyGift").Find("Button_Collect").gameObject, "OnClick", null);
        EngineHost.Step();
        Click("Map/NotYetAvailableSurvivalPanel/Button_Endless");
        Assert.NotNull(Popup("PopupConfirm"));
    }

    [Fact]
    public void TopBanner_AfterTheSceneIsLoadedAgainOnlyTheNewBannerFollowsTheMoney()
    {
        LoadMenu();
        UILabel old = T("TopBanner/Label_Money").GetComponent<UILabel>();
        LoadMenu();
        Shop.Instance.GetShopItem(Shop.Instance.MoneyName).Give(300, false);
        Assert.Equal("0", old.text);
        Assert.Equal("300", Text("TopBanner/Label_Money"));
    }

    static float Volume(string key)
    {
        float volume;
        return Saves.GetStoredValue(EEnvDict.UserPreferences, key, out volume) ? volume : -1f;
    }

    TabButtonBFF.EButtonState TabState(string tab) { return T("NavigationBar/" + tab).GetComponent<TabButtonBFF>().State; }

    /// <summary>An offer wall that has an offer ready, as only a test answers.</summary>
    class OfferWall : IAdsOfferProvider
    {
        public static void Add()
        {
            ((List<IAdsOfferProvider>)typeof(Ads).GetField("_offerProviders", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Ads.Instance)).Add(new OfferWall());
        }
        public bool IsOfferAvailable() { return true; }
        public ERewardedAdsType GetFeatures() { return ERewardedAdsType.E_REWARDED_ADS_TYPE_WALL; }
        public void CacheOffer(Action<bool> completion) { completion(true); }
        public void ShowOfferwall(Action<bool> completion) { completion(false); }
        public void ShowOffer(Action<bool> completion) { completion(false); }
        public void CheckOfferwallCoins(Action<OfferData> completion) { }
        public void SpendCoins(string context, int amount) { }
    }
}
