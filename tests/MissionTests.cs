using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Valbezo;
using Xunit;

/// <summary>
/// Playing a mission (issue 7) on a mission scene made of the game's own components: the yeti's
/// menu and pause screens, the waves walking their paths to the shoot zones, the bunker and its
/// shield, the air support, and the HUD with its result panel.
/// </summary>
public class MissionTests : GameTestBase
{
    const string Map = "Map_01";
    readonly List<string> _events = new List<string>();
    bool _yeti;
    int _perWave = 1;
    Wave.ENextWaveCondition[] _conditions = { Wave.ENextWaveCondition.E_NEXT_WAVE_CONDITION_NOT_ANYONE_LEFT };

    public MissionTests()
    {
        // The scene's statics as a new process has them: static events, accessors, live weapons.
        foreach (Type t in new[] { typeof(WaveManager), typeof(InGameScene), typeof(MenuYeti), typeof(YetiAnimator), typeof(Hittable), typeof(Crate), typeof(AudioManager) })
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.NonPublic))
                if (typeof(Delegate).IsAssignableFrom(f.FieldType) || f.Name == "_accessor") f.SetValue(null, null);
        ((IList)typeof(AbstractWeapon).GetField("_instances", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
        ShootZone.All.Clear();
        SetStatic(typeof(InGameScene), "_paused", false);
        SetStatic(typeof(InGameScene), "_isInGame", false);
        SetStatic(typeof(InGameScene), "_accessorCount", 0);
        SetStatic(typeof(ScoreManager), "_instance", new ScoreManager()); // made with its class, not on demand
        SpeedProperties.SpeedRatioFromSuperPowerAnimation = 1f;
        EngineHost.DefaultAnimationClipLength = 1f;
        WaveManager.MissionHasFinishedEvent += (v, d) => _events.Add("finished " + v);
        WaveManager.MissionHasReallyFinishedEvent += (v, d) => _events.Add("really " + v);
        WaveManager.RescueTeamHasFinishedEvent += (v, d) => _events.Add("rescue " + v);
    }

    // ---- The mission scene ----

    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }

    static GameObject Button(GameObject parent, string name, GameObject target, string functionName)
    {
        GameObject go = Child(parent, name);
        go.AddComponent<BoxCollider>();
        UIButtonMessage message = go.AddComponent<UIButtonMessage>();
        message.target = target;
        message.functionName = functionName;
        return go;
    }

    static void Click(string name) { UICamera.Notify(GameObject.Find(name), "OnClick", null); EngineHost.Step(); }
    static bool Active(string name) { GameObject go = GameObject.Find(name); return go != null && go.activeInHierarchy; }

    static Pool PoolOf(GameObject prefab)
    {
        Pool pool = new Pool();
        Set(pool, "_prefab", prefab);
        Set(pool, "_size", 3);
        return pool;
    }

    static GameObject Fx(string name)
    {
        return EngineHost.BuildPrefab(name, g => { g.AddComponent<SimpleFx>(); g.AddComponent<AutoDisposablePooledObject>(); });
    }

    static ValbezoPath Path(float x, Vector3 zone)
    {
        ValbezoPath path = new GameObject("Path").AddComponent<ValbezoPath>();
        path.transform.position = new Vector3(x, 0, 0);
        Set(path, "_spline", new BaseSpline { points = new[] { new Vector3(0, 0, 40), new Vector3(0, 0, 10) } });
        new GameObject("ShootZone").AddComponent<ShootZone>().transform.position = zone;
        return path;
    }

    /// <summary>
    /// The mission's scene, registered under Map: troopers (20 hit points, light armor, 10 points)
    /// walk 30 units of path at 20/s, then to the closest shoot zone, and shoot the bunker every
    /// 0.5 s. The camera looks at (0,0,-10), the first zone and the centre of an air strike; a
    /// second path and zone lie 60 units aside. With the yeti, the scene opens on its menu.
    /// </summary>
    void RegisterMission()
    {
        Character trooper = EngineHost.BuildPrefab("Trooper", go =>
        {
            Character c = go.AddComponent<Character>();
            c.hitPointProperties = new HittableProperties { maxHitPoint = 20, armorType = HittableProperties.EArmorType.E_LIGHT };
            c.scoreProperties = new Hittable.ScoreProperties();
            c.shootProperties.damage = new DamageProperties { Damage = 10 };
            c.shootProperties.shootInterval = 0.5f;
            c.speedProperties.speed = 20;
            go.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
        }).GetComponent<Character>();
        Pool bullets = PoolOf(EngineHost.BuildPrefab("Bullet", g =>
        {
            g.AddComponent<SimpleProjectile>();
            Set(g.AddComponent<SnowballElement>(), "_snowball", Child(g, "Ball"));
        }));
        Pool explosions = PoolOf(EngineHost.BuildPrefab("Explosion", g => g.AddComponent<TriggersAreaDetection>()));
        Pool[] fxs = { PoolOf(Fx("TapFeedback")), PoolOf(Fx("GroundHit")), PoolOf(Fx("ShotFx")) };
        Snowball snowball = EngineHost.BuildPrefab("Snowball", go =>
        {
            Snowball s = go.AddComponent<Snowball>();
            Set(s, "_bulletPool", bullets);
            Set(s, "_explosionDetectionPool", explosions);
            Set(s, "_tapFeedbackPool", fxs[0]);
            Set(s, "_groundHitPool", fxs[1]);
            Set(s, "_shotFxPool", fxs[2]);
        }).GetComponent<Snowball>();
        EngineHost.RegisterScene(Map, () =>
        {
            new GameObject("InGameScene").AddComponent<InGameScene>();
            GameObject cam = new GameObject("MainCamera");
            cam.AddComponent<Camera>();
            cam.AddComponent<CameraController>();
            cam.transform.position = new Vector3(0, 30, -40);
            cam.transform.rotation = Quaternion.Euler(45, 0, 0);
            if (_yeti)
            {
                cam.AddComponent<MenuYeti>();
                GameObject yeti = new GameObject("Yeti");
                yeti.AddComponent<Animation>();
                YetiAnimator animator = yeti.AddComponent<YetiAnimator>();
                Set(animator, "_idleAnimationNames", new List<string> { "Idle01", "Idle02" });
                Set(animator, "_triangleAnimation", Child(yeti, "Triangle").AddComponent<Animation>());
            }
            new GameObject("Ground").AddComponent<BoxCollider>().size = new Vector3(200, 0.1f, 200);
            Bunker bunker = new GameObject("Bunker").AddComponent<Bunker>();
            bunker.hitPointProperties = new HittableProperties { maxHitPoint = 100 };
            bunker.transform.position = new Vector3(0, 0, -30);
            new GameObject("ShieldManager").AddComponent<ShieldManager>();
            ValbezoPath[] paths = { Path(0, new Vector3(0, 0, -10)), Path(60, new Vector3(60, 0, -10)) };
            new GameObject("Cursor").AddComponent<InGameCursor>();
            Set(new GameObject("NoShootFeedback").AddComponent<NoShootFeedback>(), "_noAmmoPool", PoolOf(Fx("NoAmmo")));
            new GameObject("Input").AddComponent<InGameInputController>();
            Set(new GameObject("AirSupportManager").AddComponent<AirSupportManager>(), "_explosiveDamage", new DamageProperties { Damage = 100, ammoType = AmmoType.E_EXPLOSIVE });

            GameObject ui = new GameObject("UIRoot");
            ui.AddComponent<UIRoot>();
            ui.AddComponent<NavigationManager>();
            GameObject uiCam = Child(ui, "Camera");
            uiCam.AddComponent<Camera>();
            uiCam.AddComponent<UICamera>();
            if (_yeti)
            {
                GameObject menu = Child(uiCam, "YetiMenu");
                Set(menu.AddComponent<MainMenuYetiScreen>(), "_mainMenu", menu.AddComponent<UIPanel>());
                Button(menu, "Button_Launch", menu, "LaunchGame");
            }
            GameObject inGame = Child(uiCam, "InGame");
            InGamePauseYetiScreen pause = inGame.AddComponent<InGamePauseYetiScreen>();
            Set(pause, "_pause", Button(inGame, "Button_Pause", inGame, "OnPause"));
            GameObject pausePanel = Child(inGame, "PausePanel");
            Set(pause, "_menuPause", pausePanel.AddComponent<UIPanel>());
            Button(pausePanel, "Button_Resume", inGame, "OnResume");
            GameObject glow = Child(inGame, "AirSupportGlow");
            glow.AddComponent<UISprite>();
            glow.AddComponent<AirSupportButtonGlow>();
            HUDInGameBFFControl hud = inGame.AddComponent<HUDInGameBFFControl>();
            Set(hud, "_rescueTeamOffers", new[] { Child(inGame, "RescueTeamOffer") });
            TopBannerAndResultPanel(uiCam, hud);

            WaveManager wm = new GameObject("WaveManager").AddComponent<WaveManager>();
            Set(wm, "_waves", _conditions.Select(c => new Wave { nextWaveCondition = c, nextWaveDelay = 1, spawnInterval = 0.2f,
                characters = Enumerable.Repeat(trooper, _perWave).ToArray(), paths = paths }).ToList());
            Set(wm, "_weaponPrefabs", new AbstractWeapon[] { snowball });
        });
    }

    // The result screen and the top banner it counts the XP on, with the children they look up by name.
    static readonly string[] ResultLabels = { "Label_BunkerStatusCount", "Label_EnemiesCount", "Label_ScoreCount", "Label_MoneyWon", "Label_MoneyWonBonus",
        "Label_TimeTitleD", "Label_TimeCountD", "Label_HighScoreCount", "Label_HighScoreTitle", "Label_Difficulty", "Label_BunkerStatusTitle",
        "Label_BunkerStatusGoal", "Label_EnemiesGoal", "Label_ScoreGoal", "Label_MissionTitle" };
    static readonly string[] ResultSprites = { "Sprite_BonusGold", "Sprite_x2", "SlicedSprite_ScoreBackground", "Sprite_Check", "SlicedSprite_Dollar",
        "SlicedSprite_ServiceCross", "SlicedSprite_ServiceCrossNo", "SlicedSprite_ServiceStar", "SlicedSprite_ServiceStarNo", "SlicedSprite_SoldierMedal",
        "SlicedSprite_SoldierMedalNo", "Sprite_MissionTitleBG" };

    static UILabel Counted(GameObject parent, string name)
    {
        UILabel label = Child(parent, name).AddComponent<UILabel>();
        Set(label.gameObject.AddComponent<TextCounter>(), "_counterLabel", label);
        return label;
    }

    static void TopBannerAndResultPanel(GameObject uiCam, HUDInGameBFFControl hud)
    {
        GameObject tb = Child(uiCam, "TopBanner");
        tb.AddComponent<UIPanel>();
        TopBannerScreenEvents banner = tb.AddComponent<TopBannerScreenEvents>();
        Set(banner, "_xpStats", Counted(tb, "Label_XpStats"));
        UIFilledSprite bar = Child(tb, "Sprite_XpBar").AddComponent<UIFilledSprite>();
        bar.gameObject.AddComponent<FillTween>();
        Set(banner, "_xpBar", bar);
        UILabel won = Child(tb, "Label_XpWon").AddComponent<UILabel>();
        won.gameObject.AddComponent<TweenScale>();
        Set(banner, "_xpWon", won);

        GameObject r = Child(uiCam, "ResultPanel");
        r.AddComponent<UIPanel>();
        Set(hud, "_resultPanel", r.AddComponent<ResultPanelBFF>());
        for (int i = 0; i < ResultLabels.Length; i++)
            if (i < 5) Counted(r, ResultLabels[i]); else Child(r, ResultLabels[i]).AddComponent<UILabel>();
        foreach (string name in ResultSprites) Child(r, name).AddComponent<UISprite>();
        foreach (string name in new[] { "Button_Action", "Button_Navigation", "Button_ShareScore", "Button_Buy" })
        {
            GameObject button = Button(r, name, r, null);
            button.AddComponent<UIButton>();
            Child(button, "Label").AddComponent<UILabel>();
        }
        r.SetActive(false);
    }

    void Load()
    {
        RegisterMission();
        LoadingSceneManager.StartLoadingLevel(Map);
        Assert.True(EngineHost.RunUntil(() => WaveManager.Instance != null, 5));
        EngineHost.Step();
    }

    static WaveManager Waves { get { return WaveManager.Instance; } }
    static Bunker TheBunker { get { return Bunker.Instance; } }
    static bool AllInCover(int count) { return Waves.ActiveEnnemies.Count == count && Waves.ActiveEnnemies.All(c => c.Covered); }
    static void KillAll() { foreach (Character c in Waves.ActiveEnnemies.ToArray()) c.Kill(null); EngineHost.Step(); }

    // ---- Jobs ----

    [Fact]
    public void BriefingLoadsTheMission_TheYetisMenuShows_LaunchStartsPlayAndTurnsTheWeaponsInputOn()
    {
        _yeti = true;
        RegisterMission();
        MissionVariables.EquippedTapWeapon = AbstractWeapon.EWeapon.E_SIMPLERIFLE; // saved, read by MissionVariables.Start
        GameObject game = new GameObject("ValbezoGame");
        game.AddComponent<MissionVariables>();
        UnityEngine.Object.DontDestroyOnLoad(game);
        GameObject briefing = new GameObject("Briefing");
        briefing.AddComponent<BriefPanelBFF>();
        EngineHost.Step();
        MissionVariables.Instance.nextMap = Map;
        briefing.SendMessage("OnStartEasyClick");
        Assert.True(EngineHost.RunUntil(() => WaveManager.Instance != null, 5));
        Assert.Equal(Map, Application.loadedLevelName);
        Assert.Equal(WaveManager.EMission.E_MISSION_EASY, Waves.CurrentMissionType);

        EngineHost.RunSeconds(1);
        Assert.True(MenuYeti.Instance.InMenu && InGameScene.Paused && Active("YetiMenu"));
        Assert.False(Waves.SceneIsReady || Active("Button_Pause"));
        Snowball snowball = (Snowball)AbstractWeapon.GetInstance(AbstractWeapon.EWeapon.E_SIMPLERIFLE);
        var shots = new List<Snowball.ENoShootCause>();
        snowball.tapShoot += shots.Add;
        EngineHost.ClickMouse(0, new Vector3(300, 200, 0));
        EngineHost.RunFrames(2);
        Assert.Empty(shots);
        Assert.Empty(Waves.ActiveEnnemies);

        Click("Button_Launch");
        EngineHost.RunSeconds(1);
        Assert.True(MenuYeti.Instance.InGame && Waves.SceneIsReady && Active("Button_Pause"));
        Assert.False(InGameScene.Paused || Active("YetiMenu"));
        Assert.Single(Waves.ActiveEnnemies);
        EngineHost.ClickMouse(0, new Vector3(300, 200, 0));
        EngineHost.RunFrames(2);
        Assert.Equal(new[] { Snowball.ENoShootCause.E_NONE }, shots);
        Assert.True(Logged("[WaveManager] Scene is ready, weapons' input on"));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void Waves_WalkTheirPathTakeCoverAndShootTheBunker_AClearedWaveBringsTheNextAsItsConditionSays()
    {
        _conditions = new[] { Wave.ENextWaveCondition.E_NEXT_WAVE_CONDITION_NOT_ANYONE_LEFT, Wave.ENextWaveCondition.E_NEXT_WAVE_CONDITION_TIMER,
            Wave.ENextWaveCondition.E_NEXT_WAVE_CONDITION_ON_DEMAND, Wave.ENextWaveCondition.E_NEXT_WAVE_CONDITION_NOT_ANYONE_LEFT };
        Load();
        var cleared = new List<Wave>();
        Waves.notAnyoneLeft += cleared.Add;
        Character trooper = Waves.ActiveEnnemies.Single();
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(0, trooper.transform.position.x);
        Assert.InRange(trooper.transform.position.z, 15, 35); // on its path, from z 40 to 10
        Assert.False(trooper.Covered);
        Assert.True(EngineHost.RunUntil(() => trooper.Covered, 90));
        Assert.Equal(new Vector3(0, 0, -10), trooper.transform.position);
        EngineHost.RunSeconds(1.1f);
        Assert.Equal(80, TheBunker.hitPointProperties.hitPoint);

        Wave first = Waves.CurrentWave;
        KillAll();
        Assert.Equal(new[] { first }, cleared);
        EngineHost.Step();
        Assert.Single(Waves.ActiveEnnemies);                        // the next wave at once
        EngineHost.RunSeconds(1.1f);
        Assert.Equal(2, Waves.ActiveEnnemies.Count);                // the timer's wave, its enemy still alive
        Assert.Single(cleared);
        KillAll();
        EngineHost.RunSeconds(1);
        Assert.Equal(2, cleared.Count);
        Assert.Empty(Waves.ActiveEnnemies);                         // on demand: nothing comes by itself
        Waves.LaunchWave();
        EngineHost.Step();
        KillAll();
        Assert.Equal(new[] { "finished True" }, _events);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void Hits_DamageByTableAndCover_DeathAtZeroGivesPoints_EnemyRatioAndBunkerDriveTheAirSupportGlow()
    {
        _perWave = 4;
        Load();
        UISprite glow = GameObject.Find("AirSupportGlow").GetComponent<UISprite>();
        Assert.True(EngineHost.RunUntil(() => Waves.ActiveEnnemies.Count == 4, 30));
        EngineHost.Step();
        Assert.True(glow.enabled);                                  // all the wave's enemies are on
        Waves.ActiveEnnemies[0].Kill(null);
        Waves.ActiveEnnemies[0].Kill(null);
        EngineHost.Step();
        Assert.True(glow.enabled);                                  // half of them: it keeps glowing
        Waves.ActiveEnnemies[0].Kill(null);
        EngineHost.Step();
        Assert.False(glow.enabled);                                 // a quarter, the bunker whole
        Assert.Equal(30, Waves.Description.score);

        Character trooper = Waves.ActiveEnnemies.Single();
        trooper.Hit(new DamageProperties { Damage = 20 });
        Assert.Equal(10, trooper.hitPointProperties.hitPoint);      // light armor halves normal ammo
        Assert.True(EngineHost.RunUntil(() => trooper.Covered, 90));
        trooper.Hit(new DamageProperties { Damage = 8 });
        Assert.Equal(8, trooper.hitPointProperties.hitPoint);       // and cover halves it again
        trooper.Hit(new DamageProperties { Damage = 4, ammoType = AmmoType.E_PIERCING });
        Assert.Equal(4, trooper.hitPointProperties.hitPoint);       // piercing goes through cover and light armor
        EngineHost.RunSeconds(0.6f);
        Assert.True(glow.enabled);                                  // the bunker was hit
        trooper.Hit(new DamageProperties { Damage = 8, ammoType = AmmoType.E_EXPLOSIVE });
        Assert.False(trooper.IsAlive);
        EngineHost.Step();
        Assert.True(trooper == null);                               // destroyed
        Assert.Equal(40, Waves.Description.score);
        Assert.Equal(4, Waves.Description.enemiesKilled);
    }

    [Fact]
    public void Bunker_LosesPoints_RepairRestoresThem_FallLosesTheMission_RescueTeamContinuesOnce()
    {
        _perWave = 3;
        Load();
        Assert.True(EngineHost.RunUntil(() => TheBunker.hitPointProperties.hitPoint < 100, 150));
        ShieldManager.Instance.Repair();
        Assert.Equal(100, TheBunker.hitPointProperties.hitPoint);

        Assert.True(EngineHost.RunUntil(() => !TheBunker.IsAlive, 150));
        Assert.Equal(new[] { "finished False" }, _events);
        Assert.True(Active("RescueTeamOffer"));
        Waves.Continue();
        Assert.Equal(new[] { "finished False", "rescue True" }, _events);
        Assert.Equal(100, TheBunker.hitPointProperties.hitPoint);
        Assert.True(EngineHost.RunUntil(() => !TheBunker.IsAlive, 150)); // the enemies shoot again
        EngineHost.Step();
        Waves.Continue();                                           // a second time: refused
        Assert.False(TheBunker.IsAlive);
        Assert.True(Logged("Continue refused"));
        Assert.True(EngineHost.RunUntil(() => _events.Count == 4, 100));
        Assert.Equal(new[] { "finished False", "rescue True", "finished False", "really False" }, _events);
        Assert.False(ScoreManager.MissionIsWon(Map, WaveManager.EMission.E_MISSION_EASY));

        // Without a continue the rescue team's time runs out, then the mission really ends.
        _events.Clear();
        Load();
        Assert.True(EngineHost.RunUntil(() => _events.Count == 3, 800));
        Assert.Equal(new[] { "finished False", "rescue False", "really False" }, _events);
    }

    [Fact]
    public void AirSupport_TheCallLaunchesAStrikeOnTheEnemiesInItsArea_ACratesAmmoRefillsTheMagazine()
    {
        _perWave = 2;
        MissionVariables.EquippedTapWeapon = AbstractWeapon.EWeapon.E_SIMPLERIFLE;
        Load();
        ShopItem bombing = Shop.Instance.GetShopItem(StaticGameData.airSupportAreaBombing);
        bombing.Give(1);
        GameObject panel = Child(GameObject.Find("Camera"), "AirSupportPanel");
        panel.AddComponent<UIPanel>();
        GameObject entry = Child(panel, "AreaBombing");
        AirSupportItemBFF item = entry.AddComponent<AirSupportItemBFF>();
        item.airSupportName = StaticGameData.airSupportAreaBombing;
        item.airSupportType = AirSupportManager.EDropType.E_DROP_TYPE_BOMBS_EXPLOSIVE;
        Child(entry, "Price").AddComponent<SerializedPriceEntry>();
        GameObject locked = Child(entry, "Locked");
        locked.AddComponent<WeaponItemLockedBFF>();
        Child(locked, "Label_Rank").AddComponent<UILabel>();
        Child(locked, "Label_RemainingRankNumber").AddComponent<UILabel>();
        GameObject button = Button(entry, "Button_Action", entry, "ActionButtonClick");
        button.AddComponent<UIButton>();
        Child(button, "Label_ActionText").AddComponent<UILabel>();
        Child(entry, "Sprite_Crate").AddComponent<UISprite>();
        EngineHost.FillPlaceholders(panel);
        EngineHost.Step();
        item.Init();
        Assert.True(EngineHost.RunUntil(() => AllInCover(2), 150));

        // A crate on its way: the call launches nothing and uses nothing, and earns no achievement.
        AirSupportManager.Instance.LaunchAirSupport(AirSupportManager.EDropType.E_DROP_TYPE_CRATE_AMMO);
        Click("Button_Action");
        Assert.Equal(1, bombing.OwnedCount);
        Assert.False(Logged("[UserGameCenter]Driver not initialized")); // what an achievement's unlock logs offline
        AbstractMagazine magazine = AbstractWeapon.GetInstance(AbstractWeapon.EWeapon.E_SIMPLERIFLE).Magazine;
        magazine.magazineProperties.currentNbShells = 1;
        EngineHost.RunSeconds(2.1f);                                // the strike's delay, then the crate lands
        Assert.Equal(magazine.magazineProperties.maxShells, magazine.magazineProperties.currentNbShells);
        Assert.False(AirSupportManager.Instance.LaunchedOrWaiting);

        Click("Button_Action");
        Assert.Equal(0, bombing.OwnedCount);
        Assert.True(AirSupportManager.Instance.LaunchedOrWaiting);
        Assert.True(Logged("[UserGameCenter]Driver not initialized"));
        EngineHost.RunSeconds(1.1f);
        Character left = Waves.ActiveEnnemies.Single();             // the one 60 units aside
        Assert.Equal(60, left.transform.position.x);
        Assert.Equal(20, left.hitPointProperties.hitPoint);
        Assert.Equal(10, Waves.Description.score);
    }

    [Fact]
    public void Pause_ThePauseButtonFreezesTheSceneAndTheYeti_ResumeRestartsThem()
    {
        _yeti = true;
        Load();
        var raised = new List<string>();
        InGameScene.PauseEvent += () => raised.Add("pause");
        InGameScene.ResumeEvent += () => raised.Add("resume");
        Animation yeti = GameObject.Find("Yeti").GetComponent<Animation>();
        Func<bool> yetiMoves = () => yeti.Cast<AnimationState>().All(s => s.speed == 1f);
        EngineHost.RunSeconds(1);
        Assert.True(InGameScene.Paused && yetiMoves());             // the menu's pause leaves the yeti moving
        Click("Button_Launch");
        EngineHost.RunSeconds(1);
        Character trooper = Waves.ActiveEnnemies.Single();

        Click("Button_Pause");
        Assert.True(InGameScene.Paused && Active("PausePanel"));
        Assert.False(Active("Button_Pause") || yetiMoves());
        Vector3 at = trooper.transform.position;
        float time = Waves.Description.missionTime;
        EngineHost.RunSeconds(1);
        Assert.Equal(at, trooper.transform.position);
        Assert.Equal(time, Waves.Description.missionTime);

        Click("Button_Resume");
        Assert.False(InGameScene.Paused || Active("PausePanel"));
        Assert.True(Active("Button_Pause") && yetiMoves());
        EngineHost.RunSeconds(0.2f);
        Assert.NotEqual(at, trooper.transform.position);
        Assert.Equal(new[] { "resume", "pause", "resume" }, raised);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void MissionEnd_VictorySavesResultAndScore_TheMapReadsTheMissionAsWon()
    {
        _perWave = 2;
        Load();
        Assert.True(EngineHost.RunUntil(() => Waves.ActiveEnnemies.Count == 2, 30));
        foreach (Character c in Waves.ActiveEnnemies.ToArray()) c.Hit(new DamageProperties { Damage = 100 });
        Assert.True(EngineHost.RunUntil(() => Active("ResultPanel"), 200));
        Assert.Equal(new[] { "finished True", "really True" }, _events);

        Restart();
        bool won;
        Assert.True(Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_LEVEL_SCORE, Map + WaveManager.EMission.E_MISSION_EASY, out won) && won);
        Assert.Equal(20, ScoreManager.GetHighScore(Map, WaveManager.EMission.E_MISSION_EASY));
        Assert.Equal(2, ScoreManager.CurrentMissionNumber());       // the map moves on to the next mission
    }

    // ---- Rules and slips ----

    [Fact]
    public void GameplayTimer_ALongerDurationLeavesAnIdleTimerIdle_ARunningOneKeepsItsTime()
    {
        var ended = new List<float>();
        GameplayTimer timer = new GameplayTimer();
        timer.timerEndedEvent += () => ended.Add(Time.time);
        timer.TimerDuration = 5;
        Assert.False(timer.inTimer);
        for (int i = 0; i < 160; i++) { timer.Update(); EngineHost.Step(); }
        Assert.Empty(ended);

        timer.StartTimer();
        for (int i = 0; i < 30; i++) { timer.Update(); EngineHost.Step(); }
        timer.TimerDuration = 2;                                    // 1 s gone: 1 s left
        for (int i = 0; i < 40; i++) { timer.Update(); EngineHost.Step(); }
        Assert.Single(ended);

        SimpleMagazineController magazine = new SimpleMagazineController();
        magazine.Start();
        magazine.CooldownBetweenTwoShells = 0.5f;                   // an idle cooldown made longer
        Assert.True(magazine.CanShoot());
        magazine.Destroy();
    }
}
