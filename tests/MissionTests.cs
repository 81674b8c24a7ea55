/*
 * Drives the mission scene end to end through the engine host: each test builds its waves with
 * Load, advances simulated time with RunSeconds or RunUntil, clicks UI paths by name, then checks
 * the wave manager, bunker, HUD, shop and saved scores. The constructor records the wave manager's
 * three end events in _events as strings such as "finished False", so tests can compare their
 * order. _perWave and _conditions must be set before Load, because Load reads them once to build
 * the wave list. Play and Win chain the title screen, the map and a whole mission for the tutorial
 * tests, clearing _events and the log between missions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Valbezo;
using Valbezo.Game;
using Xunit;

/// <summary>
/// Playing a mission (issue 7) on the Player's mission scene: the yeti's menu and pause screens,
/// the waves walking their paths to the shoot zones, the bunker and its shield, the air support,
/// and the HUD with its result panel.
/// </summary>
public class MissionTests : GameTestBase
{
    const string Map = "Map_01";
    /// <summary>
    /// Filled in event order by the constructor's handlers; the bool is concatenated, so it reads
    /// "True" or "False". Win clears it after each mission.
    /// </summary>
    readonly List<string> _events = new List<string>();
    /// <summary>
    /// Troopers per wave: Load repeats the one trooper template this many times in every wave.
    /// </summary>
    int _perWave = 1;
    /// <summary>
    /// Load builds exactly one wave per entry, so the default is a single wave whose clearing ends
    /// the mission.
    /// </summary>
    Wave.ENextWaveCondition[] _conditions = { Wave.ENextWaveCondition.E_NEXT_WAVE_CONDITION_NOT_ANYONE_LEFT };

    public MissionTests()
    {
        // Puts a fresh ScoreManager in its static field so each test starts from its own score
        // state.
        SetStatic(typeof(ScoreManager), "_instance", new ScoreManager()); // made with its class, not on demand
        // Gives the host's animation clips a known one-second default length, which the timed
        // waits below rely on.
        EngineHost.DefaultAnimationClipLength = 1f;
        WaveManager.MissionHasFinishedEvent += (v, d) => _events.Add("finished " + v);
        WaveManager.MissionHasReallyFinishedEvent += (v, d) => _events.Add("really " + v);
        WaveManager.RescueTeamHasFinishedEvent += (v, d) => _events.Add("rescue " + v);
        // Tutorials off for every mission loaded through Load; Play sets this override back to
        // "false".
        BuildConfigVariables.Instance.SetOverrideVariable("com.valbezo.game.debug.DeactivateTuto", "true");
    }

    // ---- The mission scene ----

    /// <summary>
    /// The Player's Map, its tutorial off, opening on the yeti's menu (Launch starts play unless
    /// launch is false). Its troopers made light-armored, shooting the bunker 10 points every 0.5 s
    /// and walking 20 units/s; its waves as the test sets them, along the centre path and one 60
    /// units aside with its own shoot zone.
    /// </summary>
    void Load(bool launch = true, Action start = null)
    {
        // Kept so the wait below ends only when the new scene's WaveManager has replaced this one,
        // not on a stale instance.
        WaveManager old = Waves;
        (start ?? (() => LoadingSceneManager.StartLoadingLevel(Map)))();
        // RunUntil returns false if the condition never holds within its bound, failing the test
        // instead of hanging.
        Assert.True(EngineHost.RunUntil(() => Waves != null && Waves != old, 5));
        EngineHost.Step();
        // The private _waves list is read by reflection; its first wave's first character becomes
        // the template for every trooper, edited in place, so all waves share the settings below.
        Character trooper = ((List<Wave>)typeof(WaveManager).GetField("_waves", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Waves))[0].characters[0];
        trooper.hitPointProperties.armorType = HittableProperties.EArmorType.E_LIGHT;
        trooper.shootProperties.damage.Damage = 10;
        // At 10 damage every 0.5 s, 1.1 s in cover gives two shots, so the bunker goes from 100 to
        // 80 in the waves test.
        trooper.shootProperties.shootInterval = 0.5f;
        // At 20 units/s a trooper covers about 10 units in 0.5 s, which the waves test checks
        // along z.
        trooper.speedProperties.speed = 20;
        // The aside path is a copy of Path_Center moved 60 along x; the air support test finds its
        // survivor at x 60.
        GameObject centre = GameObject.Find("Path_Center"), aside = UnityEngine.Object.Instantiate(centre);
        aside.transform.position += new Vector3(60, 0, 0);
        // Placed 60 along x from the centre path's cover point at (0, 39, -33), so troopers on the
        // copied path have their own place to stop.
        new GameObject("ShootZone_Aside").AddComponent<ShootZone>().transform.position = new Vector3(60, 39, -33);
        ValbezoPath[] paths = { centre.GetComponent<ValbezoPath>(), aside.GetComponent<ValbezoPath>() };
        // Example: _perWave 4 with the default conditions gives one wave of four troopers, spawned
        // 0.2 s apart on both paths, with a one-second delay before the next wave.
        Set(Waves, "_waves", _conditions.Select(c => new Wave { nextWaveCondition = c, nextWaveDelay = 1, spawnInterval = 0.2f,
            characters = Enumerable.Repeat(trooper, _perWave).ToArray(), paths = paths }).ToList());
        // With launch false the scene stays on the yeti's menu, paused, as the briefing and pause
        // tests need.
        if (launch) { Click("UIRoot/MainMenuYetiScreen/Button_Launch"); Assert.True(EngineHost.RunUntil(() => Waves.SceneIsReady, 100)); }
    }

    static WaveManager Waves { get { return WaveManager.Instance; } }
    static Bunker TheBunker { get { return Bunker.Instance; } }
    /// <summary>
    /// True only when exactly count enemies are active and every one of them is in cover.
    /// </summary>
    static bool AllInCover(int count) { return Waves.ActiveEnnemies.Count == count && Waves.ActiveEnnemies.All(c => c.Covered); }
    /// <summary>
    /// Loops over a copy so the loop is unaffected if Kill changes ActiveEnnemies; the step lets
    /// the deaths be processed before the caller checks.
    /// </summary>
    static void KillAll() { foreach (Character c in Waves.ActiveEnnemies.ToArray()) c.Kill(null); EngineHost.Step(); }

    // ---- Jobs ----

    [Fact]
    public void BriefingLoadsTheMission_TheYetisMenuShows_LaunchStartsPlayAndTurnsTheWeaponsInputOn()
    {
        MissionVariables.EquippedTapWeapon = AbstractWeapon.EWeapon.E_SIMPLERIFLE; // saved, read by MissionVariables.Start
        // The briefing lives in the main menu, so the mission is started from there through its
        // Easy button rather than by loading the map directly.
        EngineHost.LoadScene("MainMenu");
        EngineHost.RunFrames(2);
        MissionVariables.Instance.nextMap = Map;
        GameObject.Find("UIRoot").transform.Find("Briefing").gameObject.SetActive(true);
        Load(false, () => Click("UIRoot/Briefing/Button_Easy"));
        Assert.Equal(Map, Application.loadedLevelName);
        Assert.Equal(WaveManager.EMission.E_MISSION_EASY, Waves.CurrentMissionType);

        EngineHost.FrameStep = 1f / 25f; // at 25 fps the camera's moves end past their ratio 1
        EngineHost.RunSeconds(1);
        Assert.True(MenuYeti.Instance.InMenu && InGameScene.Paused && Active("UIRoot/MainMenuYetiScreen"));
        Assert.Equal(new Vector3(9, 71, -9), Camera.main.transform.position); // the menu view, reached
        Assert.False(Waves.SceneIsReady || Active("UIRoot/HUD/Button_Pause"));
        // The listener is attached before launch so a tap on the menu can be told apart from a
        // refused shot: before launch it must not be raised at all.
        Snowball snowball = (Snowball)AbstractWeapon.GetInstance(AbstractWeapon.EWeapon.E_SIMPLERIFLE);
        var shots = new List<Snowball.ENoShootCause>();
        snowball.tapShoot += shots.Add;
        EngineHost.ClickMouse(0, new Vector3(300, 200, 0));
        EngineHost.RunFrames(2);
        // Not even a no-shoot cause is reported, so the weapons' input is off while the menu
        // shows.
        Assert.Empty(shots);
        Assert.Empty(Waves.ActiveEnnemies);

        Click("UIRoot/MainMenuYetiScreen/Button_Launch");
        EngineHost.RunSeconds(1);
        Assert.True(MenuYeti.Instance.InGame && Waves.SceneIsReady && Active("UIRoot/HUD/Button_Pause"));
        Assert.Equal(new Vector3(0, 100, -60), Camera.main.transform.position); // the scene's game view
        Assert.False(InGameScene.Paused || Active("UIRoot/MainMenuYetiScreen"));
        Assert.Single(Waves.ActiveEnnemies);
        EngineHost.ClickMouse(0, new Vector3(300, 200, 0));
        EngineHost.RunFrames(2);
        // The same tap after launch reaches the weapon and shoots, reported as E_NONE.
        Assert.Equal(new[] { Snowball.ENoShootCause.E_NONE }, shots);
        Assert.True(Logged("[WaveManager] Scene is ready, weapons' input on"));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void Waves_WalkTheirPathTakeCoverAndShootTheBunker_AClearedWaveBringsTheNextAsItsConditionSays()
    {
        // Trace: clearing wave 1 (not anyone left) brings wave 2 at once; wave 2's timer brings
        // wave 3 after its one-second delay with wave 2's enemy still alive; wave 3 is on demand,
        // so wave 4 needs LaunchWave; clearing wave 4 ends the mission with "finished True".
        _conditions = new[] { Wave.ENextWaveCondition.E_NEXT_WAVE_CONDITION_NOT_ANYONE_LEFT, Wave.ENextWaveCondition.E_NEXT_WAVE_CONDITION_TIMER,
            Wave.ENextWaveCondition.E_NEXT_WAVE_CONDITION_ON_DEMAND, Wave.ENextWaveCondition.E_NEXT_WAVE_CONDITION_NOT_ANYONE_LEFT };
        Load();
        var cleared = new List<Wave>();
        Waves.notAnyoneLeft += cleared.Add;
        Character trooper = Waves.ActiveEnnemies.Single();
        EngineHost.RunSeconds(0.5f);
        Assert.Equal(0, trooper.transform.position.x);
        // Spawn timing moves the trooper a little, so a range around z -10 is accepted.
        Assert.InRange(trooper.transform.position.z, -21, -5); // on its path, from z 0 to -26
        Assert.False(trooper.Covered);
        Assert.True(EngineHost.RunUntil(() => trooper.Covered, 90));
        Assert.Equal(new Vector3(0, 39, -33), trooper.transform.position);
        EngineHost.RunSeconds(1.1f);
        // Two shots of 10 from 100.
        Assert.Equal(80, TheBunker.hitPointProperties.hitPoint);

        Wave first = Waves.CurrentWave;
        KillAll();
        // notAnyoneLeft is raised once, with the wave that was cleared.
        Assert.Equal(new[] { first }, cleared);
        EngineHost.Step();
        Assert.Single(Waves.ActiveEnnemies);                        // the next wave at once
        EngineHost.RunSeconds(1.1f);
        Assert.Equal(2, Waves.ActiveEnnemies.Count);                // the timer's wave, its enemy still alive
        Assert.Single(cleared);
        new GameObject("Tuto").AddComponent<TutoManager>();          // a tutorial asks for the on-demand wave
        KillAll();
        EngineHost.RunSeconds(1);
        Assert.Equal(2, cleared.Count);
        Assert.Empty(Waves.ActiveEnnemies);                         // on demand: nothing comes by itself
        // Starts the fourth wave by hand, as nothing launched it after the on-demand wave was
        // cleared.
        Waves.LaunchWave();
        EngineHost.Step();
        KillAll();
        // Only the win event: the later "really" event has not been raised yet.
        Assert.Equal(new[] { "finished True" }, _events);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void Hits_DamageByTableAndCover_DeathAtZeroGivesPoints_EnemyRatioAndBunkerDriveTheAirSupportGlow()
    {
        // Four troopers spawned 0.2 s apart, so all four are on within the 30 bound.
        _perWave = 4;
        Load();
        UISprite glow = GameObject.Find("UIRoot/HUD/Button_AirSupport").GetComponent<UISprite>();
        Assert.True(EngineHost.RunUntil(() => Waves.ActiveEnnemies.Count == 4, 30));
        EngineHost.Step();
        Assert.True(glow.enabled);                                  // all the wave's enemies are on
        Waves.ActiveEnnemies[0].Kill(null);
        Waves.ActiveEnnemies[0].Kill(null);
        EngineHost.Step();
        // Two of four killed still leaves the glow on.
        Assert.True(glow.enabled);                                  // half of them: it keeps glowing
        Waves.ActiveEnnemies[0].Kill(null);
        EngineHost.Step();
        // One of four left with the bunker at full points turns it off.
        Assert.False(glow.enabled);                                 // a quarter, the bunker whole
        // Three kills for 30 points: 10 per kill, which the fourth kill below brings to 40.
        Assert.Equal(30, Waves.Description.score);

        Character trooper = Waves.ActiveEnnemies.Single();
        trooper.Hit(new DamageProperties { Damage = 20 });
        // From 20 points: 20 halved to 10 leaves 10.
        Assert.Equal(10, trooper.hitPointProperties.hitPoint);      // light armor halves normal ammo
        Assert.True(EngineHost.RunUntil(() => trooper.Covered, 90));
        // 8 halved by light armor to 4, then by cover to 2: 10 minus 2 leaves 8.
        trooper.Hit(new DamageProperties { Damage = 8 });
        Assert.Equal(8, trooper.hitPointProperties.hitPoint);       // and cover halves it again
        // All 4 taken: 8 minus 4 leaves 4.
        trooper.Hit(new DamageProperties { Damage = 4, ammoType = AmmoType.E_PIERCING });
        Assert.Equal(4, trooper.hitPointProperties.hitPoint);       // piercing goes through cover and light armor
        // 0.6 s in cover is longer than one 0.5 s shot interval, so the trooper hits the bunker at
        // least once.
        EngineHost.RunSeconds(0.6f);
        Assert.True(glow.enabled);                                  // the bunker was hit
        // 8 explosive against 4 points left; the test only needs it dead.
        trooper.Hit(new DamageProperties { Damage = 8, ammoType = AmmoType.E_EXPLOSIVE });
        Assert.False(trooper.IsAlive);
        EngineHost.Step();
        // Compared with == because a destroyed Unity object equals null there while the C#
        // reference itself remains.
        Assert.True(trooper == null);                               // destroyed
        Assert.Equal(40, Waves.Description.score);
        Assert.Equal(4, Waves.Description.enemiesKilled);
    }

    [Fact]
    public void Bunker_LosesPoints_RepairRestoresThem_FallLosesTheMission_RescueTeamContinuesOnce()
    {
        // Three troopers, so the bunker is damaged quickly enough for the 150 bound.
        _perWave = 3;
        Load();
        Assert.True(EngineHost.RunUntil(() => TheBunker.hitPointProperties.hitPoint < 100, 150));
        ShieldManager.Instance.Repair();
        // Repair restores the bunker's full 100 points.
        Assert.Equal(100, TheBunker.hitPointProperties.hitPoint);

        // 100 minus 95 leaves 5, so one 10-point shot takes it to -5.
        TheBunker.Hit(new DamageProperties { Damage = 95 }); // the enemies' next shot takes it below zero
        Assert.True(EngineHost.RunUntil(() => !TheBunker.IsAlive, 150));
        Assert.True(TheBunker.hitPointProperties.hitPoint < 0);
        Assert.Equal(new[] { "finished False" }, _events);
        Assert.True(Active("UIRoot/HUD/RescueTeam"));
        // The rescue team's continue raises "rescue True" and restores the bunker to 100.
        Waves.Continue();
        Assert.Equal(new[] { "finished False", "rescue True" }, _events);
        Assert.Equal(100, TheBunker.hitPointProperties.hitPoint);
        Assert.True(EngineHost.RunUntil(() => !TheBunker.IsAlive, 150)); // the enemies shoot again
        EngineHost.Step();
        Waves.Continue();                                           // a second time: refused
        // The refused continue leaves the bunker dead.
        Assert.False(TheBunker.IsAlive);
        Assert.True(Logged("Continue refused"));
        // Waits for the second loss and then the really-finished event.
        Assert.True(EngineHost.RunUntil(() => _events.Count == 4, 100));
        Assert.Equal(new[] { "finished False", "rescue True", "finished False", "really False" }, _events);
        // A lost mission is not saved as won.
        Assert.False(ScoreManager.MissionIsWon(Map, WaveManager.EMission.E_MISSION_EASY));

        // Without a continue the rescue team's time runs out, then the mission really ends.
        _events.Clear();
        // A fresh load gives a fresh bunker; with no continue called, the 800 bound covers the
        // rescue team's time running out.
        Load();
        Assert.True(EngineHost.RunUntil(() => _events.Count == 3, 800));
        Assert.Equal(new[] { "finished False", "rescue False", "really False" }, _events);
    }

    [Fact]
    public void AirSupport_TheCallLaunchesAStrikeOnTheEnemiesInItsArea_NothingWhileACrateIsOnItsWay()
    {
        _perWave = 2;
        Load();
        ShopItem bombing = Shop.Instance.GetShopItem(StaticGameData.airSupportAreaBombing);
        // Exactly one bombing owned, so the counts below show whether a call used it.
        bombing.Give(1);
        // Opens the air support panel whose action button is clicked below.
        Click("UIRoot/HUD/Button_AirSupport");
        string action = "UIRoot/AirSupport/" + StaticGameData.airSupportAreaBombing + "/Button_Action";
        Assert.True(EngineHost.RunUntil(() => AllInCover(2), 150));

        // A crate on its way: the call launches nothing and uses nothing, and earns no achievement.
        AirSupportManager.Instance.LaunchAirSupport(AirSupportManager.EDropType.E_DROP_TYPE_CRATE_AMMO);
        Click(action);
        Assert.Equal(1, bombing.OwnedCount);
        Assert.False(UserGameCenter.Instance.IsAchievementUnlocked((int)EAchievementsBFF.E_ACHIEVEMENT_02));
        EngineHost.RunSeconds(2.1f);                                // the strike's delay, then the crate lands
        Assert.False(AirSupportManager.Instance.LaunchedOrWaiting);

        Click(action);
        // The call now spends the single bombing, going from 1 to 0.
        Assert.Equal(0, bombing.OwnedCount);
        Assert.True(AirSupportManager.Instance.LaunchedOrWaiting);
        Assert.True(UserGameCenter.Instance.IsAchievementUnlocked((int)EAchievementsBFF.E_ACHIEVEMENT_02));
        EngineHost.RunSeconds(1.1f);
        Character left = Waves.ActiveEnnemies.Single();             // the one 60 units aside
        Assert.Equal(60, left.transform.position.x);
        // The survivor still has its 20 points, so the strike hit only the centre path.
        Assert.Equal(20, left.hitPointProperties.hitPoint);
        // One kill at 10 points: only the centre trooper died.
        Assert.Equal(10, Waves.Description.score);
    }

    [Fact]
    public void Hud_AWeaponsLoadingBarFollowsItsReload()
    {
        MissionVariables.EquippedTapWeapon = AbstractWeapon.EWeapon.E_SIMPLERIFLE;
        Load();
        UIFilledSprite bar = GameObject.Find("UIRoot/HUD/Weapon_Tap/Sprite_LoadingBar").GetComponent<UIFilledSprite>();
        EngineHost.ClickMouse(0, new Vector3(300, 200, 0)); // a shot starts the reload
        EngineHost.RunSeconds(1);
        // Near half after one second, and back to 0 by 2.5 s.
        Assert.InRange(bar.fillAmount, 0.4f, 0.6f);
        EngineHost.RunSeconds(1.5f);
        Assert.Equal(0, bar.fillAmount);                   // reloaded
    }

    [Fact]
    public void Pause_ThePauseButtonFreezesTheSceneAndTheYeti_ResumeRestartsThem()
    {
        // Left on the menu so the menu's pause can be compared with the HUD's.
        Load(false);
        var raised = new List<string>();
        InGameScene.PauseEvent += () => raised.Add("pause");
        InGameScene.ResumeEvent += () => raised.Add("resume");
        Animation yeti = GameObject.Find("Yeti").GetComponent<Animation>();
        // The yeti counts as moving only if every animation state runs at speed 1.
        Func<bool> yetiMoves = () => yeti.Cast<AnimationState>().All(s => s.speed == 1f);
        EngineHost.RunSeconds(1);
        Assert.True(InGameScene.Paused && yetiMoves());             // the menu's pause leaves the yeti moving
        Click("UIRoot/MainMenuYetiScreen/Button_Launch");
        EngineHost.RunSeconds(1);
        Character trooper = Waves.ActiveEnnemies.Single();

        Click("UIRoot/HUD/Button_Pause");
        Assert.True(InGameScene.Paused && Active("UIRoot/PauseMenu"));
        Assert.False(Active("UIRoot/HUD/Button_Pause") || yetiMoves());
        Vector3 at = trooper.transform.position;
        float time = Waves.Description.missionTime;
        // A second of simulated time while paused must move neither the trooper nor the mission
        // clock.
        EngineHost.RunSeconds(1);
        Assert.Equal(at, trooper.transform.position);
        Assert.Equal(time, Waves.Description.missionTime);

        Click("UIRoot/PauseMenu/Button_Resume");
        Assert.False(InGameScene.Paused || Active("UIRoot/PauseMenu"));
        Assert.True(Active("UIRoot/HUD/Button_Pause") && yetiMoves());
        EngineHost.RunSeconds(0.2f);
        Assert.NotEqual(at, trooper.transform.position);
        // Subscribed after the menu had already paused, so the launch is recorded as the first
        // resume, then the HUD pause and its resume.
        Assert.Equal(new[] { "resume", "pause", "resume" }, raised);
        Assert.Empty(EngineHost.Exceptions);
    }

    // ---- The tutorial chain and the map (issue 13) ----

    /// <summary>The title screen's Play, the tutorials on; saved: the tutorial steps done and the maps won.</summary>
    void Play(string[] done, params string[] won)
    {
        BuildConfigVariables.Instance.SetOverrideVariable("com.valbezo.game.debug.DeactivateTuto", "false");
        foreach (string key in done)
            UserSettings.Instance.SetStoredValue(key == "hasFinishTutoCover" ? EEnvDict.DICT_TYPE_GENERAL : EEnvDict.USER, key, true);
        foreach (string map in won)
            UserSettings.Instance.SetStoredValue(EEnvDict.E_LEVEL_SCORE, map + WaveManager.EMission.E_MISSION_EASY, true);
        EngineHost.LoadScene("MainMenu");
        EngineHost.RunFrames(2);
        Go("UIRoot/Splash/Button_Start");
        Go("UIRoot/MainMenu/Button_Play");
    }

    /// <summary>
    /// Waits until the menu navigation has finished switching, then steps once so the next screen
    /// has started before the next click.
    /// </summary>
    static void Go(string path) { Click(path); Assert.True(EngineHost.RunUntil(() => !NavigationManager.IsSwitching, 100)); EngineHost.Step(); }

    /// <summary>The mission loaded, launched, its enemies killed as they come (once its lesson has launched a wave), and its result left.</summary>
    void Win(string map)
    {
        Assert.True(EngineHost.RunUntil(() => Waves != null && Application.loadedLevelName == map, 10));
        EngineHost.Step();
        Click("UIRoot/MainMenuYetiScreen/Button_Launch");
        Assert.True(EngineHost.RunUntil(() =>
        {
            // The cover tutorial's popup is dismissed whenever it shows, as the mission waits on
            // it.
            GameObject ok = GameObject.Find("UIRoot/CameraMainHUD/AnchorCenter/PopupTutoCover(Clone)/Button_Ok");
            if (ok != null) UICamera.Notify(ok, "OnClick", null);
            // Enemies are killed only after the log shows the first wave launched, so a tutorial
            // gets to launch it before the kills start.
            if (Logged("Wave 0 launched")) foreach (Character c in Waves.ActiveEnnemies.ToArray()) c.Kill(null);
            return _events.Contains("really True");
        }, 3000));
        // Cleared so the next mission or assert sees only its own events and log lines.
        _events.Clear();
        EngineHost.Log.Clear();
        // The result panel's action is clicked on every step until the main menu is loaded again.
        Assert.True(EngineHost.RunUntil(() => { Click("UIRoot/ResultPanel/Button_Action"); return Application.loadedLevelName == "MainMenu"; }, 3000));
        EngineHost.RunFrames(2);
    }

    [Fact]
    public void TheCoverTutorialMissionWon_ClearsItsMapAsAnEasyWin()
    {
        // First tutorial done and Map_01 won, so Play leads to Map_02a.
        Play(new[] { "hasFinishTuto1" }, "Map_01");
        Win("Map_02a");                                             // launched by Play as the tutorial mission
        Assert.True(ScoreManager.MissionIsWon("Map_02a", WaveManager.EMission.E_MISSION_EASY));
    }

    [Fact]
    public void AClearedTutorialMapFromTheMap_PlaysItsMissionWithoutItsTutorial_AndItsWavesEndIt()
    {
        // All three tutorial maps saved as won, so Map_01 can be picked from the map.
        Play(new[] { "hasFinishTuto1", "hasFinishTutoCover" }, "Map_01", "Map_02a", "Map_02b");
        Go("UIRoot/Map/EuropeMap(Clone)/Drag/Map_01");
        Go("UIRoot/Map/EuropeMap(Clone)/Drag/Map_01");              // a second tap starts it
        Click("UIRoot/Briefing/Button_Easy");
        Win("Map_01");
        Assert.False(Logged("[TutoInstantiator] Starting tutorial"));
        Assert.True(ScoreManager.MissionIsWon("Map_01", WaveManager.EMission.E_MISSION_EASY));
    }

    [Fact]
    public void TheMapTutorialsBriefing_OpensTheArmorTutorial_ItsBuyThenOkOrItsSkipGoOnToTheMission()
    {
        Play(new[] { "hasFinishTuto1", "hasFinishTutoCover" }, "Map_01", "Map_02a");
        Go("UIRoot/Map/StartPanel/Button_Start");                   // Map_02b, the map tutorial's mission
        Click("UIRoot/Briefing/Button_Easy");
        EngineHost.RunFrames(2);
        // The purchase popup is instantiated while still in the main menu, before any mission
        // loads.
        UIButton ok = GameObject.Find("UIRoot/PopupArmorPurchase(Clone)/Button_Ok").GetComponent<UIButton>();
        Assert.False(ok.isEnabled);                                 // until the shield is full
        Assert.True(Active("UIRoot/PopupArmorPurchase(Clone)/Label_Tuto") && !Active("UIRoot/PopupArmorPurchase(Clone)/Label_InApp"));
        Assert.Equal("MainMenu", Application.loadedLevelName);
        Click("UIRoot/PopupArmorPurchase(Clone)/Price/Button_Buy");
        Assert.True(ok.isEnabled);
        // Buying in the tutorial leaves no ArmorRepairTuto in the shop's count.
        Assert.Equal(0, Shop.Instance.GetShopItem("ArmorRepairTuto").OwnedCount);
        Click("UIRoot/PopupArmorPurchase(Clone)/Button_Ok");
        Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Map_02b", 10));

        // Back through the title screen and the map; the saved steps are not set again.
        Play(new string[0]);                                        // the back key skips it
        Go("UIRoot/Map/StartPanel/Button_Start");
        Click("UIRoot/Briefing/Button_Easy");
        EngineHost.SetKeyDown(KeyCode.Escape);
        Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "Map_02b", 10));
    }

    [Fact]
    public void TheMapTutorialsWin_EndsTheTutorials_Map03aOpens_AndTheSecondReturnAfterReachesTheInterstitial()
    {
        Play(new[] { "hasFinishTuto1", "hasFinishTutoCover" }, "Map_01", "Map_02a");
        Go("UIRoot/Map/StartPanel/Button_Start");
        Click("UIRoot/Briefing/Button_Easy");
        // Escape skips the armor popup so Win can take over the mission.
        EngineHost.SetKeyDown(KeyCode.Escape);
        Win("Map_02b");
        // After Map_02b the ads log reports a mission that is not pair.
        Assert.True(Logged("[Ads] Mission is not pair"));
        Go("UIRoot/Armory/Button_Continue");
        Assert.Equal(UIMapTileBFF.EMapTileState.CurrentSelected, GameObject.Find("UIRoot/Map/EuropeMap(Clone)/Drag/Map_03a").GetComponent<UIMapTileBFF>().CurrentState);
        Go("UIRoot/Map/StartPanel/Button_Start");
        Click("UIRoot/Briefing/Button_Easy");
        Win("Map_03a");
        // After Map_03a the interstitial is asked for; no provider is found in the host.
        Assert.True(Logged("[Ads] Show interstitial after end tuto and for pair missions"));
        Assert.True(Logged("[Ads] Could not find any interstitial provider"));
    }

    [Fact]
    public void EveryWeaponTheArmoryEquips_IsCreatedInTheMission()
    {
        foreach (AbstractWeapon.EWeapon weapon in AbstractWeapon.GetNonNullWeapons())
            Shop.Instance.GetShopItem(AbstractWeapon.weaponInfoByWeaponType[(int)weapon].name).SetOwnedCount(1);
        EngineHost.LoadScene("MainMenu");
        EngineHost.RunFrames(2);
        Go("UIRoot/NavigationBar/Button_Weapons");
        // true includes inactive cards, since the armory's cards are searched without being shown.
        foreach (WeaponItemBFF card in GameObject.Find("UIRoot").transform.Find("Armory").GetComponentsInChildren<WeaponItemBFF>(true))
            card.SendMessage("ActionButtonClick");                  // equips it: the last card of each gesture stays
        // Loaded without launch, which is enough for the equipped weapons to be created.
        Load(false);
        Assert.True(Logged("E_SIMPLERIFLE created as E_TAP"));
        Assert.False(Logged("No prefab for the equipped weapon"));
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
        // Never started, so 160 steps at duration 5 raise nothing.
        for (int i = 0; i < 160; i++) { timer.Update(); EngineHost.Step(); }
        Assert.Empty(ended);

        timer.StartTimer();
        // 30 steps, which the comment below counts as one second.
        for (int i = 0; i < 30; i++) { timer.Update(); EngineHost.Step(); }
        timer.TimerDuration = 2;                                    // 1 s gone: 1 s left
        // 40 more steps run past the second left, and the timer ends exactly once.
        for (int i = 0; i < 40; i++) { timer.Update(); EngineHost.Step(); }
        Assert.Single(ended);

        SimpleMagazineController magazine = new SimpleMagazineController();
        magazine.Start();
        magazine.CooldownBetweenTwoShells = 0.5f;                   // an idle cooldown made longer
        // The longer cooldown set while idle does not block the first shot.
        Assert.True(magazine.CanShoot());
        magazine.Destroy();
    }

    [Fact]
    public void Sound_TheMusicAndTheVictorySoundPlayAtTheSavedVolumes()
    {
        // Saved volumes read by the mission when it starts; 0.3 and 0.4 differ so music and
        // effects can be told apart.
        Valbezo.Game.UserSettings.Instance.SetStoredValue(Valbezo.Game.EEnvDict.UserPreferences, "MusicVolume", 0.3f);
        Valbezo.Game.UserSettings.Instance.SetStoredValue(Valbezo.Game.EEnvDict.UserPreferences, "SoundVolume", 0.4f);
        Load();
        AudioSource music = GameObject.Find("UIRoot/CameraMainHUD").GetComponent<AudioSource>();
        Assert.True(music.isPlaying);
        Assert.Equal(0.3f, music.volume);
        Assert.True(EngineHost.RunUntil(() => Waves.ActiveEnnemies.Count == 1, 30));
        KillAll();
        Assert.True(EngineHost.RunUntil(() => Active("UIRoot/ResultPanel"), 200));
        // Single fails unless exactly one source under the AudioManager is playing at the result
        // panel.
        AudioSource victory = GameObject.Find("AudioManager").GetComponentsInChildren<AudioSource>().Single(s => s.isPlaying);
        Assert.Equal("Victory", victory.clip.name);
        Assert.Equal(0.4f, victory.volume);
    }
}
