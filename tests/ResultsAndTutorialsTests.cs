using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Valbezo;
using Valbezo.Game;
using Xunit;

/// <summary>
/// Issue 9: the result screen after a mission, the medal popup, the tutorial missions and their
/// popups, played on the Player's mission scenes.
/// </summary>
public class ResultsAndTutorialsTests : GameTestBase
{
    static readonly List<string> Events = new List<string>();

    class AnalyticsRecorder : AnalyticsDriver
    {
        public void LogEvent(string name, Dictionary<string, string> d) { Events.Add(name + (d != null && d.ContainsKey("Category") ? ":" + d["Category"] : "")); }
    }

    public ResultsAndTutorialsTests()
    {
        EngineHost.DefaultAnimationClipLength = 1f;
        Events.Clear();
        Set(Analytics.instance, "_driver", new AnalyticsRecorder());
    }

    // ---- Playing the Player's mission scenes ----

    static WaveManager Waves { get { return WaveManager.Instance; } }
    static GameObject Find(string path) { return GameObject.Find(path); }
    static UILabel Label(string name) { return Find("UIRoot/ResultPanel/" + name).GetComponent<UILabel>(); }
    static AbstractValbezoPopup Shown { get { return UnityEngine.Object.FindObjectsOfType<AbstractValbezoPopup>().LastOrDefault(); } }
    static bool Showing(string prefab) { return Shown != null && Shown.linkedPrefab != null && Shown.linkedPrefab.name == prefab; }
    static bool On(AbstractValbezoPopup popup, string child) { return popup.transform.Find(child).gameObject.activeSelf; }
    static ResultPanelBFF Result { get { return Find("UIRoot").transform.Find("ResultPanel").GetComponent<ResultPanelBFF>(); } }
    static bool TallyDone { get { return Active("UIRoot/ResultPanel") && (bool)typeof(ResultPanelBFF).GetField("_animationIsFinished", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Result); } }

    /// <summary>
    /// Loads the map as the game does (null: the main menu's Play, which starts the next tutorial
    /// mission with its weapons) and launches play from the yeti's menu. Waves given: the map's
    /// trooper in waves of these sizes, one after the other.
    /// </summary>
    static void Load(string map, params int[] waves)
    {
        WaveManager old = Waves;
        if (map != null)
            LoadingSceneManager.StartLoadingLevel(map);
        else
        {
            EngineHost.LoadScene("MainMenu");
            EngineHost.RunFrames(2);
            Click("UIRoot/Splash/Button_Start");
            EngineHost.RunSeconds(1);
            Click("UIRoot/MainMenu/Button_Play");
        }
        Assert.True(EngineHost.RunUntil(() => Waves != null && Waves != old, 5));
        EngineHost.Step();
        if (waves.Length > 0)
        {
            Wave first = ((List<Wave>)typeof(WaveManager).GetField("_waves", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Waves))[0];
            Set(Waves, "_waves", waves.Select(n => new Wave { characters = Enumerable.Repeat(first.characters[0], n).ToArray(), paths = first.paths, spawnInterval = 0.1f }).ToList());
        }
        Click("UIRoot/MainMenuYetiScreen/Button_Launch");
        Assert.True(EngineHost.RunUntil(() => Waves.SceneIsReady, 100));
    }

    /// <summary>Shoots down every enemy as it comes until the condition holds.</summary>
    static void ShootUntil(Func<bool> done, int frames = 1500)
    {
        Assert.True(EngineHost.RunUntil(() =>
        {
            foreach (Character c in Waves.ActiveEnnemies.ToArray()) c.Hit(new DamageProperties { Damage = 1000 });
            return done();
        }, frames));
    }

    /// <summary>
    /// Plays the loaded mission to its result screen: the bunker loses bunkerDamage points, then the
    /// enemies are shot as they come until the last wave is cleared, or, for a defeat, the first
    /// kills ones are shot and the bunker falls.
    /// </summary>
    static void EndMission(bool victory, int bunkerDamage = 0, int kills = 0)
    {
        Bunker.Instance.Hit(new DamageProperties { Damage = bunkerDamage });
        ShootUntil(() => victory ? Active("UIRoot/ResultPanel") : Waves.Description.enemiesKilled >= kills);
        if (victory) return;
        Bunker.Instance.Hit(new DamageProperties { Damage = 1000 });
        Assert.True(EngineHost.RunUntil(() => Active("UIRoot/ResultPanel"), 400));
    }

    static void ClickOk()
    {
        EngineHost.RunSeconds(1.1f);
        UICamera.Notify(Shown.transform.Find("Button_Ok").gameObject, "OnClick", null);
        EngineHost.Step();
    }

    /// <summary>Runs the tally to its end, closing the new medal popups on the way.</summary>
    static void FinishTally()
    {
        while (EngineHost.RunUntil(() => TallyDone || Showing("PopupNewMedal"), 600) && !TallyDone) ClickOk();
        Assert.True(TallyDone);
        EngineHost.Step();
    }

    // ---- Result screen ----

    [Fact]
    public void Victory_TalliesTheMissionAndOpensEachNewMedal_ContinueGoesBackToTheMenu()
    {
        Load("Map_02b", 13, 13);
        EndMission(true, 10);
        ResultPanelBFF r = Result;
        Assert.Equal("ResultMenu_VictoryBg", Find("UIRoot/ResultPanel/SlicedSprite_ScoreBackground").GetComponent<UISprite>().spriteName);
        Assert.Equal("Menu_Play", Label("Button_Action/Label").KeyLoc);
        Assert.False(Active("UIRoot/ResultPanel/Button_Navigation"));
        Assert.Equal("Map_02b_Title", Label("Label_MissionTitle").KeyLoc);
        Assert.Equal(new[] { "75%", "25", "250" }, new[] { "Label_BunkerStatusGoal", "Label_EnemiesGoal", "Label_ScoreGoal" }.Select(n => Label(n).text));

        // Each counter stops on the medal it has just won: bunker, enemies, score.
        string[][] steps = { new[] { "Label_BunkerStatusCount", "90 %", "E_MEDAL_SOLDIER_MEDAL" }, new[] { "Label_EnemiesCount", "26", "E_MEDAL_SERVICE_CROSS" }, new[] { "Label_ScoreCount", "260", "E_MEDAL_SERVICE_STAR" } };
        foreach (string[] step in steps)
        {
            Assert.True(EngineHost.RunUntil(() => Showing("PopupNewMedal"), 200), step[0]);
            Assert.Equal(step[1], Label(step[0]).text);
            Assert.True(ScoreManager.HasEarnedMedal("Map_02b", (ScoreManager.EMedal)Enum.Parse(typeof(ScoreManager.EMedal), step[2])));
            Assert.False(r.soldierMedalButton.enabled); // buttons wait for the end of the tally
            ClickOk();
        }
        Assert.True(EngineHost.RunUntil(() => TallyDone, 400));
        Assert.Equal("26", Label("Label_MoneyWon").text);
        Assert.Equal(26, Shop.Instance.CurrentMoney);
        Assert.True(r.soldierMedalButton.enabled && r.serviceCrossButton.enabled && r.serviceStarButton.enabled);
        Assert.False(Active("UIRoot/ResultPanel/Button_ShareScore"));   // no Facebook session

        Click("UIRoot/ResultPanel/Button_Action");  // continue: back to the main menu
        EngineHost.RunFrames(2);
        Assert.Equal("MainMenu", Application.loadedLevelName);
        Restart();  // the win and the high score are saved
        Assert.True(ScoreManager.MissionIsWon("Map_02b", WaveManager.EMission.E_MISSION_EASY));
        Assert.Equal(260, ScoreManager.GetHighScore("Map_02b", WaveManager.EMission.E_MISSION_EASY));
    }

    [Fact]
    public void Defeat_RetriesTheMissionOrGoesBackToTheMenu()
    {
        Load("Map_02b");
        EndMission(false, 0, 2);
        Assert.Equal("ResultMenu_DefeatBg", Find("UIRoot/ResultPanel/SlicedSprite_ScoreBackground").GetComponent<UISprite>().spriteName);
        Assert.Equal("Menu_Retry", Label("Button_Action/Label").KeyLoc);
        Assert.Equal("ResultMenu_Bunker", Label("Label_BunkerStatusTitle").KeyLoc);
        Assert.True(Active("UIRoot/ResultPanel/Button_Navigation"));
        Assert.True(EngineHost.RunUntil(() => TallyDone, 600));
        Assert.False(Showing("PopupNewMedal"));
        Assert.False(ScoreManager.HasEarnedMedal("Map_02b", ScoreManager.EMedal.E_MEDAL_SOLDIER_MEDAL)); // no medal on a defeat
        Assert.Equal(new[] { "0 %", "2", "20" }, new[] { "Label_BunkerStatusCount", "Label_EnemiesCount", "Label_ScoreCount" }.Select(n => Label(n).text));

        MissionVariables.Instance.nextMission = WaveManager.EMission.E_MISSION_HARD;
        WaveManager old = Waves;
        Click("UIRoot/ResultPanel/Button_Action");  // retry: the same mission again
        Assert.True(EngineHost.RunUntil(() => Waves != null && Waves != old, 5));
        Assert.Equal("Map_02b", Application.loadedLevelName);
        Assert.Equal(WaveManager.EMission.E_MISSION_EASY, MissionVariables.Instance.nextMission);
        Assert.False(Active("UIRoot/ResultPanel")); // a new mission scene, its result panel hidden

        Click("UIRoot/MainMenuYetiScreen/Button_Launch");
        EndMission(false);
        Assert.True(EngineHost.RunUntil(() => TallyDone, 600));
        Click("UIRoot/ResultPanel/Button_Navigation");  // to menu
        EngineHost.RunFrames(2);
        Assert.Equal("MainMenu", Application.loadedLevelName);
    }

    [Fact]
    public void TheCoinDoublerDoublesTheMissionCoins()
    {
        Load("Map_02b", 3);
        EndMission(true);
        FinishTally();
        Assert.Equal(3, Shop.Instance.CurrentMoney);
        Assert.False(Find("UIRoot/ResultPanel/Sprite_x2").GetComponent<UISprite>().enabled);

        Shop.Instance.GetShopItem("Coins").Give(5000);
        Click("UIRoot/ResultPanel/Button_Buy");   // bought on the result screen: this mission's coins again
        Assert.Equal(6, Shop.Instance.CurrentMoney);
        Assert.True(Find("UIRoot/ResultPanel/Sprite_x2").GetComponent<UISprite>().enabled && Find("UIRoot/ResultPanel/Sprite_Check").GetComponent<UISprite>().enabled);

        Load("Map_02b", 3);
        EndMission(true);
        Assert.False(Label("Label_MoneyWonBonus").enabled);
        FinishTally();
        Assert.Equal(12, Shop.Instance.CurrentMoney);
        Assert.True(Label("Label_MoneyWonBonus").enabled);
        Assert.Equal(new[] { "3", "3" }, new[] { "Label_MoneyWon", "Label_MoneyWonBonus" }.Select(n => Label(n).text));
    }

    [Fact]
    public void AfterTheTutorialsTheResultScreenOffersPromosAndTheRaterAsksOnce()
    {
        UseBuildConfig("valbezo.rater.enabled", "true", "valbezo.rater.url", "http://rate");
        ForgetSingletons();
        UserSettings.Instance.SetStoredValue(EEnvDict.E_LOCAL_USER, "hasFinishTutoUpgrade", true);
        UserSettings.Instance.SetStoredValue(EEnvDict.Player, "playerXp", 450);
        Load("Map_10b", 10);
        EndMission(true);   // 550 XP: the second level
        FinishTally();
        foreach (string popup in new[] { "PopupLevelUp1", "PopupLevelUpPromo", "PopupRater" })
        {
            Assert.True(Showing(popup), popup);
            ClickOk();
        }
        Assert.Null(Shown);
        Assert.Equal(1, ScoreManager.LevelIndex);

        Load("Map_10b", 1);
        EndMission(true);   // no level-up, and the rater has asked already
        Assert.True(EngineHost.RunUntil(() => TallyDone, 600));
        EngineHost.RunFrames(2);
        Assert.Null(Shown);

        Load("Map_10b");
        EndMission(false);
        Assert.True(EngineHost.RunUntil(() => TallyDone, 600));
        Click("UIRoot/ResultPanel/Button_Action");   // the first retry offers the retry promo; its OK retries
        Assert.True(Showing("PopupRetryPromo"));
        int loads = EngineHost.Log.Count(l => l == "[LoadingSceneManager] Loading Map_10b");
        ClickOk();
        Assert.Equal(loads + 1, EngineHost.Log.Count(l => l == "[LoadingSceneManager] Loading Map_10b"));
    }

    [Fact]
    public void MedalPopupShowsTheMedalAndItsObjectiveAndAllowsOkAfterASecond()
    {
        Load("Map_02b", 1);
        EndMission(true, 10);   // only the bunker medal
        FinishTally();
        ResultPanelBFF r = Result;
        Assert.True(r.soldierMedalButton.enabled);
        Assert.False(r.serviceCrossButton.enabled || r.serviceStarButton.enabled);

        Click("UIRoot/ResultPanel/Button_SoldierMedal");
        PopupMedalBFF popup = (PopupMedalBFF)Shown;
        Assert.Equal("PopupMedal", popup.linkedPrefab.name);
        Assert.Equal("MedalBunker_Title", popup.transform.Find("Label_Title").GetComponent<UILabel>().KeyLoc);
        Assert.Equal("Bunker armor goal: 75", popup.transform.Find("Label_Desc").GetComponent<UILabel>().text);
        Assert.True(On(popup, "Sprite_soldierMedal") && On(popup, "Sprite_VictoryAura"));
        Assert.False(On(popup, "Sprite_soldierMedalBackground"));
        EngineHost.RunSeconds(0.5f);
        Assert.False(On(popup, "Button_Ok"));
        ClickOk();
        Assert.Null(Shown);

        r.SendMessage("OnServiceCrossClick");   // a medal not won: its place only, no aura
        popup = (PopupMedalBFF)Shown;
        Assert.Equal("Enemies goal: 25", popup.transform.Find("Label_Desc").GetComponent<UILabel>().text);
        Assert.True(On(popup, "Sprite_serviceCrossBackground"));
        Assert.False(On(popup, "Sprite_serviceCross") || On(popup, "Sprite_VictoryAura"));
    }

    [Fact]
    public void AMedalAndHighScoreGivenBeforeTheScreenInits_AreShownOnceItInits()
    {
        Load("Map_02b", 1);
        ResultPanelBFF r = Result;
        NavigationManager.SetActiveState(r.transform, true);   // shown as the HUD shows it, before its Start
        r.SetAlreadyWonMedal(ScoreManager.EMedal.E_MEDAL_SERVICE_STAR, true);
        r.isHighScore = true;
        r.setWinState(true);
        Assert.True(r.transform.Find("SlicedSprite_ServiceStar").GetComponent<UISprite>().enabled);
        Assert.False(r.transform.Find("SlicedSprite_ServiceStarNo").GetComponent<UISprite>().enabled);
        Assert.Equal("Menu_NewHighScore", r.transform.Find("Label_HighScoreTitle").GetComponent<UILabel>().KeyLoc);
    }

    [Fact]
    public void AHighScoreCanBeSharedAndTheShareIsLogged()
    {
        Facebook.Instance.loginAnswer = true;
        Facebook.Instance.Login();
        Load("Map_02b", 1);
        EndMission(true);
        FinishTally();
        Assert.Equal("Menu_NewHighScore", Label("Label_HighScoreTitle").KeyLoc);
        Assert.True(Active("UIRoot/ResultPanel/Button_ShareScore"));
        Click("UIRoot/ResultPanel/Button_ShareScore");
        Assert.Contains("Posts:HighScore", Events);   // slip ResultPanelBFF OnShareScoreClick: the analytics are sent
    }

    // ---- Tutorials ----

    static void Press(string popup)
    {
        Assert.True(EngineHost.RunUntil(() => Showing(popup), 600), popup);
        Assert.True(InGameScene.Paused);
        ClickOk();
        Assert.False(InGameScene.Paused);
    }

    // The tutorial's popups and narrative texts, in order.
    static List<string> TutoSteps { get { return EngineHost.Log.Where(l => l.StartsWith("[TutoManager]")).Select(l => l.Split(' ').Last()).ToList(); } }

    /// <summary>A long press on the screen point, held for the given time, as the player's finger gives it.</summary>
    static void LongPress(Vector3 world, float seconds)
    {
        EngineHost.SetMousePosition(CameraController.Instance.camera.WorldToScreenPoint(world));
        EngineHost.SetMouseButton(0, true);
        EngineHost.RunSeconds(seconds);
        EngineHost.SetMouseButton(0, false);
        EngineHost.Step();
    }

    [Fact]
    public void FirstMissionTutorialTeachesStepByStepThenLoadsTheNextTutorialMission()
    {
        Assert.True(TutoManager.ShouldLaunchTutoMission1);
        Load(null);
        Assert.Equal("Map_01", Application.loadedLevelName);
        Press("PopupTutoDefendBunker");
        Assert.True(EngineHost.RunUntil(() => Logged("Wave 0 launched"), 200));   // after 5 s
        Press("PopupTutoCameraAndTap");
        ShootUntil(() => Showing("PopupTutoLongPress"));   // two waves, the second at once
        Press("PopupTutoLongPress");

        // The long-press lesson: only the huge snowball answers, the practice targets come up.
        HittableTarget[] targets = TutoManager.Instance.GetComponentsInChildren<HittableTarget>();
        Assert.Equal(3, targets.Count(t => t.gameObject.activeSelf && t.IsAlive));
        Assert.True(CameraController.Instance.GetComponent<SceneDownlight>().Enable);
        EngineHost.RunSeconds(0.6f);   // the camera's move
        LongPress(new Vector3(-45, 24, -18), 1.5f);   // loaded, rolled far aside: a miss, load again
        EngineHost.RunSeconds(2.5f);
        LongPress(new Vector3(0, 24, -18), 1.5f);   // rolled down over the targets
        Assert.True(EngineHost.RunUntil(() => Logged("_narrativeTextLongPressHasHit"), 150));
        Assert.False(CameraController.Instance.GetComponent<SceneDownlight>().Enable);
        Assert.All(targets, t => Assert.False(t.IsAlive || t.gameObject.activeSelf));

        ShootUntil(() => Logged("_narrativeTextWellDoneMortar"));   // the wave the tutorial launched
        Press("PopupTutoAirSupportIncoming");   // 3 s later, the next wave still there
        Assert.True(EngineHost.RunUntil(() => Logged("E_DROP_TYPE_BOMBS_NAPALM launched"), 60));
        ShootUntil(() => Active("UIRoot/ResultPanel"));
        Assert.Equal(new[] { "PopupTutoDefendBunker", "TutoDefendBunker", "PopupTutoCameraAndTap", "TutoFindFirstEnemy", "TutoMoreEnemiesRifle", "PopupTutoLongPress",
            "TutoLoadLongPress", "TutoLongPressLoaded", "TutoLoadLongPress", "TutoLongPressLoaded", "TutoLongPressHasHit", "TutoMoreEnemiesMortar", "TutoWellDoneMortar",
            "PopupTutoAirSupportIncoming", "TutoAirSupport", "TutoLastEnemies", "TutoVictory" }, TutoSteps);
        Assert.False(Logged("unless you cheated"));

        FinishTally();
        Click("UIRoot/ResultPanel/Button_Action");
        EngineHost.RunFrames(3);
        Assert.Equal("Map_02a", Application.loadedLevelName);
        Assert.False(TutoManager.ShouldLaunchTutoMission1);
        Assert.True(TutoManager.ShouldLaunchTutoMission2);
        Assert.Contains("tutorialFirstMissionComplete", Events);
        Assert.Equal(new[] { AbstractWeapon.EWeapon.E_SIMPLERIFLE, AbstractWeapon.EWeapon.E_MORTAR, AbstractWeapon.EWeapon.E_NAPALM, AbstractWeapon.EWeapon.E_NONE },
            new[] { MissionVariables.EquippedTapWeapon, MissionVariables.EquippedLongPressWeapon, MissionVariables.EquippedDoubleFingerSlideWeapon, MissionVariables.EquippedDoubleLongPressWeapon });
        Assert.Equal(WaveManager.EMission.E_MISSION_TUTO, MissionVariables.Instance.nextMission);
    }

    [Fact]
    public void TheFirstTutorialMissionLostCanOnlyBeRetried()
    {
        Load(null);
        Press("PopupTutoDefendBunker");
        EndMission(false);
        Assert.True(Logged("The player has lost the tuto"));
        Assert.False(Active("UIRoot/ResultPanel/Button_Navigation"));
        Assert.Equal("Menu_Retry", Label("Button_Action/Label").KeyLoc);
        Assert.True(TutoManager.ShouldLaunchTutoMission1);
    }

    static void PopupComesAt(string popup, float seconds)
    {
        EngineHost.RunSeconds(seconds - 0.3f);
        Assert.False(Showing(popup), popup + " too early");
        Press(popup);
    }

    [Fact]
    public void CoverTutorial_ShowsItsTrooperThenItsPopup_ThePopupShowsTheInputsHintAndLeadsToTheArmory()
    {
        UserSettings.Instance.SetStoredValue(EEnvDict.USER, "hasFinishTuto1", true);
        Shop.Instance.GetShopItem("PowerRifle").SetOwnedCount(1);
        Shop.Instance.GetShopItem("Coins").Give(1000);
        Load(null);
        Assert.Equal("Map_02a", Application.loadedLevelName);
        Character trooper = Waves.ActiveEnnemies.Single();   // the one the lesson shows
        Assert.False(trooper.takesDamage);
        Assert.True(EngineHost.RunUntil(() => Showing("PopupTutoCover"), 300));   // 5 s, then the camera's move
        Assert.True(trooper.takesDamage);
        PopupTutoCoverBFF popup = (PopupTutoCoverBFF)Shown;
        Assert.True(InGameScene.Paused);
        Assert.True(On(popup, "Hint_Touch") && !On(popup, "Hint_Mouse") && !On(popup, "Hint_Pad"));
        InputStateMachine.SetInputType(InputStateMachine.EInputType.MOUSE);
        Assert.True(On(popup, "Hint_Mouse") && !On(popup, "Hint_Touch"));
        Assert.False(On(popup, "Button_Ok"));
        EngineHost.RunSeconds(1.1f);
        Assert.True(On(popup, "Button_Ok"));

        Assert.True(On(popup, "Button_Piercing"));   // the rifle has no piercing bullets: the armory is offered
        UICamera.Notify(popup.transform.Find("Button_Piercing").gameObject, "OnClick", null);
        EngineHost.Step();
        Assert.Null(Shown);
        Assert.False(InGameScene.Paused);
        Assert.True(Logged("[HUD] armory from the cover tutorial"));
        Assert.True(Logged("Narrative text _narrativeTextCover"));   // the tutorial goes on
        EngineHost.RunSeconds(6.1f);   // highlight off after 3 s, the lesson ends 3 s later
        Assert.Contains("tutorialCoverComplete", Events);
        Assert.True(Logged("Wave 0 launched"));
        Assert.False(TutoManager.ShouldLaunchTutoMission2);

        Click("UIRoot/Armory/Weapon_E_SIMPLERIFLE/Button_Action");   // the in-mission armory: the equipped rifle's upgrades
        Assert.True(EngineHost.RunUntil(() => !NavigationManager.IsSwitching, 100));
        Click("UIRoot/Upgrade/Upgrade_4/Button_Buy");
        Assert.True(Shop.Instance.GetShopItem("PowerRiflePiercingBullets").IsOwned);

        AbstractValbezoPopup prefab = popup.linkedPrefab;
        InGameScene.Pause();   // a pause already there stays after OK
        NotificationsManager.AskForPopup(prefab);
        Assert.False(On(Shown, "Button_Piercing"));
        ClickOk();
        Assert.True(InGameScene.Paused);
    }

    [Fact]
    public void AutoFireAndFlamethrowerTutorials_ShowTheirPopupThenTheWave_AFirstWinOffersTheFlamethrower()
    {
        Load("Map_06a");
        Assert.True(TutoAutoFire.AutoFire);
        PopupComesAt("PopupTutoAutoFire", 5f);   // its OK launches the wave
        Assert.True(Logged("Wave 0 launched"));

        Load("Map_04b");
        Assert.False(TutoAutoFire.AutoFire);   // off once its scene is left
        Assert.True(TutoDedeLaBraise.DedeLaBraise);
        EngineHost.Log.Clear();
        PopupComesAt("PopupTutoDedeLaBraise", 5f);   // its OK launches the wave
        Assert.True(Logged("Wave 0 launched"));
        ShootUntil(() => Logged("Wave 3 launched"));
        Press("PopupTutoAirSupportIncoming");   // two waves cleared: the camera shows the next, then the air support
        ShootUntil(() => Active("UIRoot/ResultPanel"));
        Assert.True(EngineHost.RunUntil(() => Showing("PopupDedeLaBraise"), 5));   // a first win: before the tally
        Assert.Equal("", Label("Label_ScoreCount").text);   // the counters wait for its OK
        ClickOk();
        Assert.Contains("tutorialFlamethrowerComplete", Events);
        FinishTally();

        // Won already: the flag is down, the tally starts at once.
        Load("Map_04b", 1);
        Assert.False(TutoDedeLaBraise.DedeLaBraise);
        Press("PopupTutoDedeLaBraise");
        ShootUntil(() => Active("UIRoot/ResultPanel"));
        EngineHost.RunFrames(1);
        Assert.False(Showing("PopupDedeLaBraise"));
        Assert.Single(Events, "tutorialFlamethrowerComplete");
    }
}
