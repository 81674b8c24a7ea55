using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Valbezo;
using Valbezo.Game;
using Xunit;

/// <summary>
/// Issue 9: the result screen after a mission, the medal popup, the tutorial missions and their
/// popups, on a mission scene made of the game's own components (WaveManager, HUD, result panel).
/// </summary>
public class ResultsAndTutorialsTests : GameTestBase
{
    static readonly List<string> Events = new List<string>();

    class AnalyticsRecorder : AnalyticsDriver
    {
        public void LogEvent(string name, Dictionary<string, string> d) { Events.Add(name + (d != null && d.ContainsKey("Category") ? ":" + d["Category"] : "")); }
    }

    /// <summary>A weapon the test presses (the mortar unless told otherwise).</summary>
    public class TestMortar : WeaponParabolicExplosive
    {
        public bool inputOn;
        public EWeapon type = EWeapon.E_MORTAR;
        public override void EnableInput(bool enable) { inputOn = enable; }
        public override AbstractMagazine Magazine { get { return null; } }
        public override EWeapon Type { get { return type; } }
        public override void Upgrade(EUpgradeType eUpgrade) { }
        public void Loaded() { RaiseLongPressLoaded(); }
        public void Shoot(bool shot) { RaiseLongPressShoot(shot); }
        public void HitDone() { RaiseLongPressHit(); }
    }

    public ResultsAndTutorialsTests()
    {
        // The statics of the mission scene, as a new process has them.
        foreach (Type t in new[] { typeof(WaveManager), typeof(InGameScene), typeof(MenuYeti), typeof(NotificationsManager), typeof(Hittable), typeof(InputStateMachine), typeof(TargetsHelper) })
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.NonPublic))
                if (typeof(Delegate).IsAssignableFrom(f.FieldType) || f.Name == "_accessor") f.SetValue(null, null);
        foreach (string f in new[] { "_bDisplayingPopup", "_bDisplayingFloatingText" }) SetStatic(typeof(NotificationsManager), f, false);
        foreach (string f in new[] { "_waitingPopup", "_activatedpopup", "_waitingFloatingTexts" }) ((IList)Static(typeof(NotificationsManager), f)).Clear();
        ((IList)Static(typeof(AbstractWeapon), "_instances")).Clear();
        ShootZone.All.Clear();
        SetStatic(typeof(InGameScene), "_paused", false);
        SetStatic(typeof(InGameScene), "_isInGame", false);
        SetStatic(typeof(InGameScene), "_accessorCount", 0);
        SetStatic(typeof(TutoDedeLaBraise), "_dedeLaBraise", false);
        SetStatic(typeof(TutoAutoFire), "_autoFire", false);
        SetStatic(typeof(TutoMachineGun), "_bernardLaGachette", false);
        SetStatic(typeof(LoadingSceneManager), "_currentLevelName", "");
        SetStatic(typeof(InputStateMachine), "_currentInputType", InputStateMachine.EInputType.TOUCH);
        SetStatic(typeof(NavigationManager), "_bTransitionStarted", false);
        UICamera.DisableAllInputs = false;
        BrandBoostAndroid.rewardSuccessful = false;
        BrandBoostAndroid.BannerShown = false;
        Events.Clear();
        Restore();
        GameObject game = new GameObject("ValbezoGame");
        game.AddComponent<MissionVariables>();
        UnityEngine.Object.DontDestroyOnLoad(game);
        EngineHost.RegisterScene("MainMenu", () => new GameObject("MainMenuRoot"));
    }

    static object Static(Type t, string name) { return t.GetField(name, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null); }
    static object Get(object o, string name) { return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o); }

    // ---- Scene parts, as the Player's scenes hold them ----

    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    static T Widget<T>(GameObject parent, string name) where T : Component { return Child(parent, name).AddComponent<T>(); }

    static GameObject Button(GameObject parent, string name, GameObject target, string functionName)
    {
        GameObject go = Child(parent, name);
        go.AddComponent<BoxCollider>();
        go.AddComponent<UIButton>();
        UIButtonMessage message = go.AddComponent<UIButtonMessage>();
        message.target = target;
        message.functionName = functionName;
        return go;
    }

    static void Click(GameObject go) { UICamera.Notify(go, "OnClick", null); }

    static T Prefab<T>(string name, Action<GameObject> build) where T : Component { return EngineHost.BuildPrefab(name, build).GetComponent<T>(); }

    static PopupMedalBFF MedalPopup(string name)
    {
        return Prefab<PopupMedalBFF>(name, go =>
        {
            PopupMedalBFF popup = go.AddComponent<PopupMedalBFF>();
            Set(popup, "titleLabel", Widget<UILabel>(go, "Label_Title"));
            Set(popup, "descLabel", Widget<UILabel>(go, "Label_Desc"));
            foreach (string s in new[] { "_serviceCross", "_serviceCrossBackground", "_serviceStar", "_serviceStarBackground", "_soldierMedal", "_soldierMedalBackground", "_victoryAura" })
                Set(popup, s, Widget<UISprite>(go, s));
            Set(popup, "_buttonOkGameObject", Button(go, "Button_Ok", go, "OnClickOK"));
        });
    }

    static T TutoPopup<T>(string name) where T : PopupTutoBFF
    {
        return Prefab<T>(name, go =>
        {
            T popup = go.AddComponent<T>();
            Set(popup, "_buttonOk", Button(go, "Button_Ok", go, "OnClickOK").GetComponent<UIButton>());
            Set(popup, "_specificMouseInputChild", Child(go, "Mouse"));
            Set(popup, "_specificTouchInputChild", Child(go, "Touch"));
            Set(popup, "_specificPadInputChild", Child(go, "Pad"));
            if (popup is PopupTutoCoverBFF)
                Set(popup, "_buttonPiercing", Button(go, "Button_Piercing", null, "").GetComponent<UIButton>());
        });
    }

    static PopupLevelUpPromo PromoPopup(string name)
    {
        return Prefab<PopupLevelUpPromo>(name, go =>
        {
            PopupLevelUpPromo popup = go.AddComponent<PopupLevelUpPromo>();
            GameObject item = Child(go, "PromoItem");
            Widget<UILabel>(item, "Label_Title");
            Set(popup, "_promoItem", item.AddComponent<PromoItem>());
            Button(go, "Button_Ok", go, "OnClickOk");
        });
    }

    static readonly string[] Counted = { "Label_BunkerStatusCount", "Label_EnemiesCount", "Label_ScoreCount", "Label_MoneyWon", "Label_MoneyWonBonus" };
    static readonly string[] Labels = Counted.Concat(new[] { "Label_TimeTitleD", "Label_TimeCountD", "Label_HighScoreCount", "Label_HighScoreTitle", "Label_Difficulty",
        "Label_BunkerStatusTitle", "Label_BunkerStatusGoal", "Label_EnemiesGoal", "Label_ScoreGoal", "Label_MissionTitle" }).ToArray();
    static readonly string[] Sprites = { "Sprite_BonusGold", "Sprite_x2", "SlicedSprite_ScoreBackground", "Sprite_Check", "SlicedSprite_Dollar", "SlicedSprite_ServiceCross",
        "SlicedSprite_ServiceCrossNo", "SlicedSprite_ServiceStar", "SlicedSprite_ServiceStarNo", "SlicedSprite_SoldierMedal", "SlicedSprite_SoldierMedalNo", "Sprite_MissionTitleBG" };

    static ResultPanelBFF ResultPanel(GameObject anchor)
    {
        GameObject r = Child(anchor, "ResultPanel");
        r.AddComponent<UIPanel>();
        ResultPanelBFF panel = r.AddComponent<ResultPanelBFF>();
        foreach (string name in Labels)
        {
            UILabel label = Widget<UILabel>(r, name);
            if (Counted.Contains(name)) Set(label.gameObject.AddComponent<TextCounter>(), "_counterLabel", label);
        }
        foreach (string name in Sprites) Widget<UISprite>(r, name);
        Widget<UILabel>(Button(r, "Button_Action", r, "OnActionClick"), "Label");
        Button(r, "Button_Navigation", r, "ToMenuClick");
        Button(r, "Button_ShareScore", r, "OnShareScoreClick");
        Button(r, "Button_Buy", null, "");
        panel.serviceCrossButton = Button(r, "Button_ServiceCross", r, "OnServiceCrossClick").GetComponent<BoxCollider>();
        panel.serviceStarButton = Button(r, "Button_ServiceStar", r, "OnServiceStarClick").GetComponent<BoxCollider>();
        panel.soldierMedalButton = Button(r, "Button_SoldierMedal", r, "OnSoldierMedalClick").GetComponent<BoxCollider>();
        Set(panel, "_betterScore", Child(r, "BetterScore"));
        Set(panel, "_medalPopup", MedalPopup("PopupMedal"));
        Set(panel, "_newMedalPopup", MedalPopup("PopupNewMedal"));
        Set(panel, "_raterPopup", TutoPopup<PopupTutoBFF>("PopupRater"));
        Set(panel, "_dedeLaBraisePopup", MedalPopup("PopupDedeLaBraise"));
        Set(panel, "_bernardLaGachettePopup", MedalPopup("PopupBernardLaGachette"));
        Set(panel, "_levelUpPopups", Enumerable.Range(1, StaticGameData.levels.Length - 1).Select(i => (AbstractValbezoPopup)TutoPopup<PopupTutoBFF>("PopupLevelUp" + i)).ToArray());
        Set(panel, "_levelUpPromo", PromoPopup("PopupLevelUpPromo"));
        Set(panel, "_retryPromo", PromoPopup("PopupRetryPromo"));
        r.SetActive(false);
        return panel;
    }

    static void TopBanner(GameObject parent)
    {
        GameObject tb = Child(parent, "TopBanner");
        tb.AddComponent<UIPanel>();
        TopBannerScreenEvents banner = tb.AddComponent<TopBannerScreenEvents>();
        UILabel stats = Widget<UILabel>(tb, "Label_XpStats");
        Set(stats.gameObject.AddComponent<TextCounter>(), "_counterLabel", stats);
        Set(banner, "_xpStats", stats);
        UIFilledSprite bar = Widget<UIFilledSprite>(tb, "Sprite_XpBar");
        bar.gameObject.AddComponent<FillTween>();
        Set(banner, "_xpBar", bar);
        UILabel won = Widget<UILabel>(tb, "Label_XpWon");
        won.gameObject.AddComponent<TweenScale>();
        Set(banner, "_xpWon", won);
    }

    /// <summary>
    /// A mission scene: the in-game state, the camera, the bunker, a shoot zone, the mortar, the waves
    /// ('d' empty and on demand, 'D' one trooper on demand, 'N' one trooper then the next wave), the HUD with its result panel under the UI camera, the top banner, and the
    /// tutorials the map holds. With a yeti, play begins when the yeti reaches the game.
    /// </summary>
    static void RegisterMission(string map, string waves, bool yeti, params TutoManager[] tutos)
    {
        EngineHost.RegisterScene(map, () =>
        {
            new GameObject("InGameScene").AddComponent<InGameScene>();
            GameObject cam = new GameObject("MainCamera");
            cam.AddComponent<Camera>();
            cam.AddComponent<CameraController>();
            if (yeti) cam.AddComponent<MenuYeti>();
            new GameObject("Bunker").AddComponent<Bunker>();
            GameObject zone = new GameObject("ShootZone");
            zone.AddComponent<ShootZone>();
            Child(zone, "Cover").AddComponent<CoverFeedback>();
            new GameObject("Mortar").AddComponent<TestMortar>();
            new GameObject("AirSupportManager").AddComponent<AirSupportManager>();
            new GameObject("ShieldManager").AddComponent<ShieldManager>();
            GameObject ui = new GameObject("UIRoot");
            ui.AddComponent<UIRoot>();
            ui.AddComponent<NavigationManager>();
            GameObject uiCam = Child(ui, "Camera");
            uiCam.AddComponent<Camera>();
            uiCam.AddComponent<UICamera>();
            GameObject anchor = Child(uiCam, "Anchor");
            anchor.AddComponent<AnchorCenter>();
            TopBanner(anchor);
            Set(Child(ui, "HUD").AddComponent<HUDInGameBFFControl>(), "_resultPanel", ResultPanel(anchor));
            if (tutos.Length > 0)
            {
                GameObject ti = new GameObject("TutoInstantiator");
                Set(ti.AddComponent<TutoInstantiator>(), "_tutos", tutos);
            }
            WaveManager wm = new GameObject("WaveManager").AddComponent<WaveManager>();
            Character trooper = Prefab<Character>("Trooper", go => go.AddComponent<Character>());
            trooper.shootProperties.shootInterval = 1000;
            Set(wm, "_waves", waves.Select(k => new Wave { characters = k == 'd' ? new Character[0] : new[] { trooper },
                nextWaveCondition = k == 'N' ? Wave.ENextWaveCondition.E_NEXT_WAVE_CONDITION_NOT_ANYONE_LEFT : Wave.ENextWaveCondition.E_NEXT_WAVE_CONDITION_ON_DEMAND }).ToList());
        });
    }

    static void Load(string map)
    {
        LoadingSceneManager.StartLoadingLevel(map);
        EngineHost.RunFrames(3);
        Assert.Equal(map, Application.loadedLevelName);
    }

    static ResultPanelBFF Result { get { return UnityEngine.Object.FindObjectOfType<ResultPanelBFF>(); } }
    static GameObject Find(string name) { return GameObject.Find(name); }
    static UILabel Label(string name) { return Find(name).GetComponent<UILabel>(); }
    static AbstractValbezoPopup Shown { get { return UnityEngine.Object.FindObjectsOfType<AbstractValbezoPopup>().LastOrDefault(); } }
    static bool Showing(string prefab) { return Shown != null && Shown.linkedPrefab != null && Shown.linkedPrefab.name == prefab; }

    static void ClickOk(AbstractValbezoPopup popup)
    {
        EngineHost.RunSeconds(1.1f);
        Click(popup.transform.Find("Button_Ok").gameObject);
        EngineHost.RunFrames(1);
    }

    /// <summary>Plays the loaded mission to its end with these figures; the last wave is cleared for a win, the bunker falls otherwise.</summary>
    static void EndMission(bool victory, int score, int enemies, int bunkerDamage, int money)
    {
        WaveManager.MissionDescription d = WaveManager.Instance.Description;
        d.score = score;
        d.enemiesKilled = enemies;
        d.moneyWon = money;
        Bunker.Instance.Hit(new DamageProperties { Damage = victory ? bunkerDamage : 1000 });
        if (victory) WaveManager.Instance.LaunchWave();
        Assert.True(EngineHost.RunUntil(() => Result != null, 400));
    }

    static void KillWave()
    {
        EngineHost.RunFrames(2);
        foreach (Character c in WaveManager.Instance.ActiveEnnemies.ToArray()) c.Hit(new DamageProperties { Damage = 1000 });
        EngineHost.RunFrames(2);
    }

    // The tutorial's popups and narrative texts, in order.
    static List<string> TutoSteps { get { return EngineHost.Log.Where(l => l.StartsWith("[TutoManager]")).Select(l => l.Split(' ').Last()).ToList(); } }

    /// <summary>A tutorial prefab: its popups named after their fields, its texts keyed by their field names, a narrative label.</summary>
    static T Tuto<T>(Action<T, GameObject> more = null) where T : TutoManager
    {
        return Prefab<T>(typeof(T).Name, go =>
        {
            T tuto = go.AddComponent<T>();
            Set(tuto, "_narrativeLabel", Widget<UILabel>(go, "Label_Narrative"));
            foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
            {
                if (f.FieldType == typeof(NarrativeTextInfo)) ((NarrativeTextInfo)f.GetValue(tuto)).keyLoc = f.Name.Substring(14);
                else if (typeof(AbstractValbezoPopup).IsAssignableFrom(f.FieldType)) f.SetValue(tuto, TutoPopup<PopupTutoBFF>(f.Name.Substring(1)));
            }
            if (more != null) more(tuto, go);
        });
    }

    /// <summary>Runs the tally to its end, closing the new medal popups on the way.</summary>
    static void FinishTally()
    {
        while (EngineHost.RunUntil(() => TallyDone || Showing("PopupNewMedal"), 600) && !TallyDone) ClickOk(Shown);
        Assert.True(TallyDone);
    }

    static bool TallyDone { get { return (bool)Get(Result, "_animationIsFinished"); } }

    static void Config(params string[] nameValues)
    {
        UseBuildConfig(nameValues);
        MissionVariables game = MissionVariables.Instance;
        ForgetSingletons();
        SetStatic(typeof(MissionVariables), "_instance", game);
        Restore();
    }

    static void Restore() { Set(Analytics.instance, "_driver", new AnalyticsRecorder()); }

    // ---- Result screen ----

    [Fact]
    public void VictoryTalliesTheMissionAndOpensEachNewMedal()
    {
        RegisterMission("Map_01", "dd", false);
        Load("Map_01");
        EndMission(true, 200, 20, 10, 20);
        ResultPanelBFF r = Result;
        Assert.Equal("ResultMenu_VictoryBg", Find("SlicedSprite_ScoreBackground").GetComponent<UISprite>().spriteName);
        Assert.Equal("Menu_Play", Find("Button_Action").GetComponentInChildren<UILabel>().KeyLoc);
        Assert.False(r.transform.Find("Button_Navigation").gameObject.activeSelf);
        Assert.Equal("Map_01_Title", Label("Label_MissionTitle").KeyLoc);
        Assert.Equal(new[] { "80%", "15", "150" }, new[] { "Label_BunkerStatusGoal", "Label_EnemiesGoal", "Label_ScoreGoal" }.Select(n => Label(n).text));

        // Each counter stops on the medal it has just won: bunker, enemies, score.
        string[][] steps = { new[] { "Label_BunkerStatusCount", "90 %", "E_MEDAL_SOLDIER_MEDAL" }, new[] { "Label_EnemiesCount", "20", "E_MEDAL_SERVICE_CROSS" }, new[] { "Label_ScoreCount", "200", "E_MEDAL_SERVICE_STAR" } };
        foreach (string[] step in steps)
        {
            Assert.True(EngineHost.RunUntil(() => Showing("PopupNewMedal"), 200), step[0]);
            Assert.Equal(step[1], Label(step[0]).text);
            Assert.True(ScoreManager.HasEarnedMedal("Map_01", (ScoreManager.EMedal)Enum.Parse(typeof(ScoreManager.EMedal), step[2])));
            Assert.False(r.soldierMedalButton.enabled); // buttons wait for the end of the tally
            ClickOk(Shown);
        }
        Assert.True(EngineHost.RunUntil(() => TallyDone, 400));
        Assert.Equal("20", Label("Label_MoneyWon").text);
        Assert.Equal(20, Shop.Instance.CurrentMoney);
        Assert.True(r.soldierMedalButton.enabled && r.serviceCrossButton.enabled && r.serviceStarButton.enabled);
        Assert.False(r.transform.Find("Button_ShareScore").gameObject.activeSelf);   // no Facebook session
        Assert.True(ScoreManager.MissionIsWon("Map_01", WaveManager.EMission.E_MISSION_EASY));

        Click(r.transform.Find("Button_Action").gameObject);  // continue: back to the main menu
        EngineHost.RunFrames(2);
        Assert.Equal("MainMenu", Application.loadedLevelName);
        Assert.False(BrandBoostAndroid.BannerShown);
    }

    [Fact]
    public void DefeatRetriesTheMissionOrGoesBackToTheMenu()
    {
        RegisterMission("Map_02a", "dd", false);
        Load("Map_02a");
        EndMission(false, 50, 3, 0, 5);
        ResultPanelBFF r = Result;
        Assert.Equal("ResultMenu_DefeatBg", Find("SlicedSprite_ScoreBackground").GetComponent<UISprite>().spriteName);
        Assert.Equal("Menu_Retry", Find("Button_Action").GetComponentInChildren<UILabel>().KeyLoc);
        Assert.Equal("ResultMenu_Bunker", Label("Label_BunkerStatusTitle").KeyLoc);
        Assert.True(r.transform.Find("Button_Navigation").gameObject.activeSelf);
        Assert.True(EngineHost.RunUntil(() => TallyDone, 600));
        Assert.False(Showing("PopupNewMedal"));
        Assert.False(ScoreManager.HasEarnedMedal("Map_02a", ScoreManager.EMedal.E_MEDAL_SOLDIER_MEDAL)); // no medal on a defeat
        Assert.Equal(new[] { "0 %", "3", "50" }, new[] { "Label_BunkerStatusCount", "Label_EnemiesCount", "Label_ScoreCount" }.Select(n => Label(n).text));

        MissionVariables.Instance.nextMission = WaveManager.EMission.E_MISSION_HARD;
        Click(Find("Button_Action"));  // retry: the same mission again
        EngineHost.RunFrames(3);
        Assert.Equal("Map_02a", Application.loadedLevelName);
        Assert.Equal(WaveManager.EMission.E_MISSION_EASY, MissionVariables.Instance.nextMission);
        Assert.Null(Result); // a new mission scene, its result panel hidden

        EndMission(false, 0, 0, 0, 0);
        Assert.True(EngineHost.RunUntil(() => TallyDone, 600));
        Assert.True(BrandBoostAndroid.BannerShown);
        Click(Find("Button_Navigation"));  // to menu
        EngineHost.RunFrames(2);
        Assert.Equal("MainMenu", Application.loadedLevelName);
        Assert.False(BrandBoostAndroid.BannerShown); // slip ResultPanelBFF ToMenuClick: the banner is taken down too
    }

    [Fact]
    public void TheCoinDoublerDoublesTheMissionCoins()
    {
        RegisterMission("Map_01", "dd", false);
        Load("Map_01");
        EndMission(true, 10, 1, 50, 30);
        Assert.True(EngineHost.RunUntil(() => TallyDone, 600));
        Assert.Equal(30, Shop.Instance.CurrentMoney);
        Assert.False(Find("Sprite_x2").GetComponent<UISprite>().enabled);

        Shop.Instance.GetShopItem("Coins").Give(5000);
        Assert.True(Shop.Instance.GetShopItem("CoinDoublerItem").Buy());   // bought on the result screen: this mission's coins again
        Assert.Equal(60, Shop.Instance.CurrentMoney);
        Assert.True(Find("Sprite_x2").GetComponent<UISprite>().enabled && Find("Sprite_Check").GetComponent<UISprite>().enabled);

        Load("Map_01");
        EndMission(true, 10, 1, 50, 30);
        Assert.False(Label("Label_MoneyWonBonus").enabled);
        Assert.True(EngineHost.RunUntil(() => TallyDone, 600));
        Assert.Equal(120, Shop.Instance.CurrentMoney);
        Assert.True(Label("Label_MoneyWonBonus").enabled);
        Assert.Equal(new[] { "30", "30" }, new[] { "Label_MoneyWon", "Label_MoneyWonBonus" }.Select(n => Label(n).text));
    }

    [Fact]
    public void AfterTheTutorialsTheResultScreenOffersPromosAndTheRaterAsksOnce()
    {
        Config("valbezo.rater.enabled", "true", "valbezo.rater.url", "http://rate");
        UserSettings.Instance.SetStoredValue(EEnvDict.E_LOCAL_USER, "hasFinishTutoUpgrade", true);
        UserSettings.Instance.SetStoredValue(EEnvDict.Player, "playerXp", 450);
        RegisterMission("Map_03b", "dd", false);
        Load("Map_03b");
        EndMission(true, 100, 1, 50, 10);   // 550 XP: the second level
        Assert.True(EngineHost.RunUntil(() => TallyDone, 600));
        foreach (string popup in new[] { "PopupLevelUp1", "PopupLevelUpPromo", "PopupRater" })
        {
            Assert.True(Showing(popup), popup);
            ClickOk(Shown);
        }
        Assert.Null(Shown);
        Assert.Equal(1, ScoreManager.LevelIndex);

        Load("Map_03b");
        EndMission(true, 100, 1, 50, 10);   // no level-up, and the rater has asked already
        Assert.True(EngineHost.RunUntil(() => TallyDone, 600));
        EngineHost.RunFrames(2);
        Assert.Null(Shown);

        Load("Map_03b");
        EndMission(false, 0, 0, 0, 0);
        Assert.True(EngineHost.RunUntil(() => TallyDone, 600));
        Click(Find("Button_Action"));   // the first retry offers the retry promo; its OK retries
        Assert.True(Showing("PopupRetryPromo"));
        Assert.Equal("Map_03b", Application.loadedLevelName);
        int loads = EngineHost.Log.Count(l => l == "[LoadingSceneManager] Loading Map_03b");
        ClickOk(Shown);
        EngineHost.RunFrames(2);
        Assert.Equal(loads + 1, EngineHost.Log.Count(l => l == "[LoadingSceneManager] Loading Map_03b"));
    }

    [Fact]
    public void MedalPopupShowsTheMedalAndItsObjectiveAndAllowsOkAfterASecond()
    {
        RegisterMission("Map_01", "dd", false);
        Load("Map_01");
        EndMission(true, 10, 1, 10, 0);   // only the bunker medal
        Assert.True(EngineHost.RunUntil(() => Showing("PopupNewMedal"), 300));
        ClickOk(Shown);
        Assert.True(EngineHost.RunUntil(() => TallyDone, 600));
        ResultPanelBFF r = Result;
        EngineHost.RunFrames(1);
        Assert.True(r.soldierMedalButton.enabled);
        Assert.False(r.serviceCrossButton.enabled || r.serviceStarButton.enabled);

        Click(r.soldierMedalButton.gameObject);
        PopupMedalBFF popup = (PopupMedalBFF)Shown;
        Assert.Equal("PopupMedal", popup.linkedPrefab.name);
        Assert.Equal("MedalBunker_Title", popup.transform.Find("Label_Title").GetComponent<UILabel>().KeyLoc);
        Assert.Equal("Bunker armor goal: 80", popup.transform.Find("Label_Desc").GetComponent<UILabel>().text);
        Assert.True(popup.transform.Find("_soldierMedal").gameObject.activeSelf && popup.transform.Find("_victoryAura").gameObject.activeSelf);
        Assert.False(popup.transform.Find("_soldierMedalBackground").gameObject.activeSelf);
        EngineHost.RunSeconds(0.5f);
        Assert.False(popup.transform.Find("Button_Ok").gameObject.activeSelf);
        ClickOk(popup);
        Assert.Null(Shown);

        r.SendMessage("OnServiceCrossClick");   // a medal not won: its place only, no aura
        popup = (PopupMedalBFF)Shown;
        Assert.Equal("Enemies goal: 15", popup.transform.Find("Label_Desc").GetComponent<UILabel>().text);
        Assert.True(popup.transform.Find("_serviceCrossBackground").gameObject.activeSelf);
        Assert.False(popup.transform.Find("_serviceCross").gameObject.activeSelf || popup.transform.Find("_victoryAura").gameObject.activeSelf);
    }

    // ---- Tutorials ----

    static TutoFirstMission FirstMissionTuto()
    {
        return Tuto<TutoFirstMission>((tuto, go) =>
        {
            Set(tuto, "_targetPrefab", Prefab<HittableTarget>("Target", g => g.AddComponent<HittableTarget>()));
            IList targets = (IList)Get(tuto, "_targets");
            foreach (float x in new[] { -5f, 5f })
            {
                object info = Activator.CreateInstance(typeof(TutoFirstMission).GetNestedType("TargetInfo", BindingFlags.NonPublic));
                info.GetType().GetField("location").SetValue(info, new Vector3(x, 0, 20));
                targets.Add(info);
            }
        });
    }

    static void Press(string popup)
    {
        Assert.True(EngineHost.RunUntil(() => Showing(popup), 400), popup);
        Assert.True(InGameScene.Paused);
        ClickOk(Shown);
        Assert.False(InGameScene.Paused);
    }

    [Fact]
    public void FirstMissionTutorialTeachesStepByStepThenLoadsTheNextTutorialMission()
    {
        RegisterMission("Map_01", "NDNN", true, FirstMissionTuto());
        EngineHost.RegisterScene("Map_02a", () => new GameObject("Map_02a"));
        Assert.True(TutoManager.ShouldLaunchTutoMission1);
        Load("Map_01");
        MenuYeti.Instance.GoToGame();
        Press("popupTutoDefendBunker");
        Assert.True(EngineHost.RunUntil(() => Logged("Wave 0 launched"), 200));   // after 5 s
        Press("popupTutoCameraAndTap");
        KillWave();   // the next wave comes at once
        KillWave();
        Press("popupTutoLongPress");

        // The long-press lesson: only the mortar answers, the practice targets come up.
        TestMortar mortar = (TestMortar)AbstractWeapon.GetInstance(AbstractWeapon.EWeapon.E_MORTAR);
        Assert.True(mortar.inputOn);
        HittableTarget[] targets = UnityEngine.Object.FindObjectsOfType<HittableTarget>().Where(t => t.name == "Target(Clone)").ToArray();
        Assert.Equal(new[] { -5f, 5f }, targets.Select(t => t.transform.position.x));
        Assert.All(targets, t => Assert.True(t.gameObject.activeSelf && t.IsAlive));
        Assert.True(CameraController.Instance.GetComponent<SceneDownlight>().Enable);
        mortar.Loaded();
        mortar.Shoot(true);
        mortar.HitDone();          // a miss: after half a second, load again
        EngineHost.RunSeconds(0.6f);
        mortar.Loaded();
        mortar.Shoot(true);
        foreach (HittableTarget t in targets) t.Hit(new DamageProperties { Damage = 1000 });
        mortar.HitDone();
        EngineHost.RunFrames(1);
        Assert.False(CameraController.Instance.GetComponent<SceneDownlight>().Enable);
        Assert.All(targets, t => Assert.False(t.gameObject.activeSelf));

        Assert.True(EngineHost.RunUntil(() => Logged("Wave 2 launched"), 200));   // after 5 s
        KillWave();
        Press("popupTutoAirSupportIncoming");   // 3 s after the wave
        Assert.True(EngineHost.RunUntil(() => Logged("E_DROP_TYPE_BOMBS_NAPALM launched"), 60));
        KillWave();
        Assert.True(EngineHost.RunUntil(() => Result != null, 200));
        Assert.Equal(new[] { "popupTutoDefendBunker", "DefendBunker", "popupTutoCameraAndTap", "FindFirstEnemy", "MoreEnemiesRifle", "popupTutoLongPress",
            "LoadLongPress", "LongPressLoaded", "LoadLongPress", "LongPressLoaded", "LongPressHasHit", "MoreEnemiesMortar", "WellDoneMortar",
            "popupTutoAirSupportIncoming", "AirSupport", "LastEnemies", "Victory" }, TutoSteps);
        Assert.DoesNotContain(EngineHost.Log, l => l.Contains("unless you cheated"));

        FinishTally();
        Click(Find("Button_Action"));
        EngineHost.RunFrames(3);
        Assert.Equal("Map_02a", Application.loadedLevelName);
        Assert.False(TutoManager.ShouldLaunchTutoMission1);
        Assert.True(TutoManager.ShouldLaunchTutoMission2);
        Assert.Contains("tutorialFirstMissionComplete", Events);
        Assert.Equal(new[] { AbstractWeapon.EWeapon.E_SIMPLERIFLE, AbstractWeapon.EWeapon.E_MORTAR, AbstractWeapon.EWeapon.E_NAPALM, AbstractWeapon.EWeapon.E_NONE },
            new[] { MissionVariables.EquippedTapWeapon, MissionVariables.EquippedLongPressWeapon, MissionVariables.EquippedDoubleFingerSlideWeapon, MissionVariables.EquippedDoubleLongPressWeapon });
        Assert.Equal(WaveManager.EMission.E_MISSION_TUTO, MissionVariables.Instance.nextMission);
    }

    static void PopupComesAt(string popup, float seconds)
    {
        EngineHost.RunSeconds(seconds - 0.3f);
        Assert.False(Showing(popup), popup + " too early");
        Press(popup);
    }

    [Fact]
    public void CoverAutoFireAndFlamethrowerTutorialsShowTheirPopupInTurnThenTheWave()
    {
        RegisterMission("Map_04b", "D", true, Tuto<TutoCover>(), Tuto<TutoAutoFire>(), Tuto<TutoDedeLaBraise>());
        Load("Map_04b");
        MenuYeti.Instance.GoToGame();
        EngineHost.RunSeconds(0.7f);   // the yeti reaches the game
        Character trooper = WaveManager.Instance.ActiveEnnemies.Single();   // the one the cover lesson shows
        Assert.False(trooper.takesDamage);
        PopupComesAt("popupTutoCover", 5.5f);   // 5 s, then the camera's move
        Assert.True(trooper.takesDamage);
        EngineHost.RunSeconds(6.1f);   // highlight off after 3 s, the lesson ends 3 s later
        Assert.Contains("tutorialCoverComplete", Events);
        Assert.False(Logged("Wave 0 launched"));
        Assert.False(TutoManager.ShouldLaunchTutoMission2);
        Assert.True(TutoAutoFire.AutoFire);
        PopupComesAt("popupTutoAutoFire", 5f);
        Assert.False(TutoAutoFire.AutoFire);   // its lesson over, the next tutorial starts
        Assert.True(TutoDedeLaBraise.DedeLaBraise);
        PopupComesAt("popupTutoDedeLaBraise", 5f);   // its OK launches the wave
        Assert.True(Logged("Wave 0 launched"));
        Assert.Equal(new[] { "popupTutoCover", "Cover", "popupTutoAutoFire", "popupTutoDedeLaBraise" }, TutoSteps);

        // A first win of the map offers the flamethrower before the tally.
        KillWave();
        KillWave();
        Assert.True(EngineHost.RunUntil(() => Result != null, 200));
        Assert.True(Showing("PopupDedeLaBraise"));
        Assert.Equal("", Label("Label_ScoreCount").text);   // the counters wait for its OK
        ClickOk(Shown);
        Assert.Contains("tutorialFlamethrowerComplete", Events);
        FinishTally();

        // Won already: the flag is down, the tally starts at once.
        RegisterMission("Map_04b", "D", true, Tuto<TutoDedeLaBraise>());
        Load("Map_04b");
        Assert.False(TutoDedeLaBraise.DedeLaBraise);
        MenuYeti.Instance.GoToGame();
        Press("popupTutoDedeLaBraise");
        KillWave();
        Assert.True(EngineHost.RunUntil(() => Result != null, 200));
        EngineHost.RunFrames(1);
        Assert.False(Showing("PopupDedeLaBraise"));
        Assert.Single(Events, "tutorialFlamethrowerComplete");
    }

    [Fact]
    public void TutorialPopupPausesShowsTheCurrentInputsHintAndTheCoverOneLeadsToTheArmory()
    {
        RegisterMission("Map_02a", "D", true, Tuto<TutoCover>((t, go) => Set(t, "_popupTutoCover", TutoPopup<PopupTutoCoverBFF>("popupTutoCover"))));
        Load("Map_02a");
        new GameObject("Rifle").AddComponent<TestMortar>().type = AbstractWeapon.EWeapon.E_SIMPLERIFLE;
        MenuYeti.Instance.GoToGame();
        Assert.True(EngineHost.RunUntil(() => Showing("popupTutoCover"), 300));
        PopupTutoCoverBFF popup = (PopupTutoCoverBFF)Shown;
        Func<string, bool> on = n => popup.transform.Find(n).gameObject.activeSelf;
        Assert.True(InGameScene.Paused);
        Assert.True(on("Touch") && !on("Mouse") && !on("Pad"));
        InputStateMachine.SetInputType(InputStateMachine.EInputType.MOUSE);
        Assert.True(on("Mouse") && !on("Touch"));
        Assert.False(on("Button_Ok"));
        EngineHost.RunSeconds(1.1f);
        Assert.True(on("Button_Ok"));

        Assert.True(on("Button_Piercing"));   // the rifle has no piercing bullets: the armory is offered
        Click(popup.transform.Find("Button_Piercing").gameObject);
        EngineHost.RunFrames(1);
        Assert.Null(Shown);
        Assert.False(InGameScene.Paused);
        Assert.True(Logged("[HUD] armory from the cover tutorial"));
        Assert.True(Logged("Narrative text _narrativeTextCover"));   // the tutorial goes on

        AbstractValbezoPopup prefab = popup.linkedPrefab;
        Shop.Instance.GetShopItem("PowerRiflePiercingBullets").SetOwnedCount(1);
        InGameScene.Pause();   // a pause already there stays after OK
        NotificationsManager.AskForPopup(prefab);
        Assert.False(Shown.transform.Find("Button_Piercing").gameObject.activeSelf);
        ClickOk(Shown);
        Assert.True(InGameScene.Paused);
    }

    static PopupArmorPurchase ArmorPopup()
    {
        return Prefab<PopupArmorPurchase>("PopupArmorPurchase", go =>
        {
            PopupArmorPurchase popup = go.AddComponent<PopupArmorPurchase>();
            Set(popup, "_buttonOk", Button(go, "Button_Ok", go, "OnClickOK").GetComponent<UIButton>());
            Set(popup, "_tutoObject", Child(go, "Tuto"));
            Set(popup, "_inAppObject", Child(go, "InApp"));
            GameObject price = Child(go, "Price");
            Set(price.AddComponent<ArmorRepairSerializedPriceEntry>(), "_priceLabel", Widget<UILabel>(price, "Label_Price"));
            Button(price, "Button_Buy", price, "OnBuyButtonClick");
        });
    }

    [Fact]
    public void ArmorPurchaseRepairsWithTheKitsAndInTheTutorialWaitsForAFullShield()
    {
        RegisterMission("Map_02a", "D", false);
        Load("Map_02a");
        PopupArmorPurchase prefab = ArmorPopup();
        Bunker.Instance.Hit(new DamageProperties { Damage = 60 });
        Shop.Instance.GetShopItem("ArmorRepair").Give(2);
        Shop.Instance.GetShopItem("Coins").Give(100);
        NotificationsManager.AskForPopup(prefab, new object[] { "" }, false);
        PopupArmorPurchase popup = (PopupArmorPurchase)Shown;
        Assert.True(InGameScene.Paused);
        Assert.True(popup.transform.Find("InApp").gameObject.activeSelf && !popup.transform.Find("Tuto").gameObject.activeSelf);
        Click(popup.transform.Find("Price/Button_Buy").gameObject);
        Assert.Equal(100, Bunker.Instance.shieldPointProperties.hitPoint);
        Assert.Equal(0, Shop.Instance.GetShopItem("ArmorRepair").OwnedCount);   // the bought kit and the owned ones
        Assert.Equal(0, Shop.Instance.CurrentMoney);
        ClickOk(popup);
        Assert.False(InGameScene.Paused);

        Bunker.Instance.Hit(new DamageProperties { Damage = 30 });
        NotificationsManager.AskForPopup(prefab, new object[] { "tuto" }, false);
        popup = (PopupArmorPurchase)Shown;
        Assert.True(popup.transform.Find("Tuto").gameObject.activeSelf);
        Assert.False(popup.transform.Find("Button_Ok").GetComponent<UIButton>().isEnabled);
        popup.OnBackActionCalled();   // the back key cannot skip the repair
        Assert.Same(popup, Shown);
        Click(popup.transform.Find("Price/Button_Buy").gameObject);
        Assert.Equal(100, Bunker.Instance.shieldPointProperties.hitPoint);
        Assert.True(popup.transform.Find("Button_Ok").GetComponent<UIButton>().isEnabled);
        ClickOk(popup);
        Assert.Null(Shown);
        Assert.False(InGameScene.Paused);
    }

    [Fact]
    public void AHighScoreCanBeSharedAndTheShareIsLogged()
    {
        Facebook.Instance.loginAnswer = true;
        Facebook.Instance.Login();
        RegisterMission("Map_01", "dd", false);
        Load("Map_01");
        EndMission(true, 10, 1, 50, 0);
        FinishTally();
        Assert.Equal("Menu_NewHighScore", Label("Label_HighScoreTitle").KeyLoc);
        Assert.True(Find("Button_ShareScore").activeSelf);
        Click(Find("Button_ShareScore"));
        Assert.True(Logged("[Facebook] nothing posted"));
        Assert.Contains("Posts:HighScore", Events);   // slip ResultPanelBFF OnShareScoreClick: the analytics are sent
    }

    [Fact]
    public void TheFirstTutorialMissionLostCanOnlyBeRetried()
    {
        RegisterMission("Map_01", "NDNN", true, FirstMissionTuto());
        Load("Map_01");
        MenuYeti.Instance.GoToGame();
        Press("popupTutoDefendBunker");
        Bunker.Instance.Hit(new DamageProperties { Damage = 1000 });
        Assert.True(EngineHost.RunUntil(() => Result != null, 400));
        Assert.True(Logged("The player has lost the tuto"));
        Assert.False(Result.transform.Find("Button_Navigation").gameObject.activeSelf);
        Assert.Equal("Menu_Retry", Find("Button_Action").GetComponentInChildren<UILabel>().KeyLoc);
        Assert.True(TutoManager.ShouldLaunchTutoMission1);
    }
}
