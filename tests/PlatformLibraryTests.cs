/*
 * Exercises the desktop platform library end to end, one game start per test, driving the
 * singletons through their public calls and checking what the player would see. Settings are
 * written, synchronized and read back after a restart; build-config entries are registered as XML
 * resources and read through PlatformBridge and BuildConfigVariables; ads, game-centre and service
 * plug-ins are called with and without their Java objects, which are put into private fields by
 * reflection. Plug-in answers arrive through GameObject managers found by name and sent messages,
 * so each test sends the message only after the call that waits for it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Valbezo;
using Valbezo.Game;
using Valbezo.Utils;
using Xunit;

/// <summary>
/// The platform library on the desktop player: one test per job, then its slips.
/// Each test starts a new game in its own data folder (VALBEZO_DATA_PATH).
/// </summary>
public class PlatformLibraryTests : GameTestBase
{
    /// <summary>
    /// Wraps text as UTF-8 bytes in a TextAsset, so a test can register an XML document as a
    /// resource for the code that loads resources by name.
    /// </summary>
    static TextAsset Text(string text)
    {
        return new TextAsset("test", System.Text.Encoding.UTF8.GetBytes(text));
    }

    [Fact]
    public void Settings_SurviveARestartThroughPlayerPrefsAndCleanSaveEmptiesThem()
    {
        UserSettings settings = UserSettings.Instance;
        // One value of each stored kind (string, float, int, bool, Vector3), spread over four
        // dictionaries, so the restart shows that every kind and every dictionary round-trips.
        settings.SetStoredValue(EEnvDict.Player, "name", "Joe");
        settings.SetStoredValue(EEnvDict.Progress, "ratio", 2.5f);
        settings.SetStoredValue(EEnvDict.Progress, "level", 7);
        settings.SetStoredValue(EEnvDict.UserPreferences, "music", true);
        settings.SetStoredValue(EEnvDict.Misc, "where", new Vector3(1, 2, 3));
        Assert.Equal(ESaveValbezoError.NoError, settings.Synchronize());
        // Synchronize writes the whole save under the PlayerPrefs key MainSave, so an empty string
        // here would mean nothing reached PlayerPrefs.
        Assert.NotEqual("", PlayerPrefs.GetString("MainSave"));

        Restart();
        settings = UserSettings.Instance;
        Assert.Equal(ESaveValbezoError.NoError, settings.ResLoadInfo);
        string s; float f; int i; bool b;
        Assert.True(settings.GetStoredValue(EEnvDict.Player, "name", out s) && s == "Joe");
        Assert.True(settings.GetStoredValue(EEnvDict.Progress, "ratio", out f) && f == 2.5f);
        Assert.True(settings.GetStoredValue(EEnvDict.Progress, "level", out i) && i == 7);
        Assert.True(settings.GetStoredValue(EEnvDict.UserPreferences, "music", out b) && b);
        Dictionary<string, object> misc;
        settings.GetEnvironnementDict(EEnvDict.Misc, out misc);
        // A Vector3 comes back from the save as Vector3Serializable rather than Vector3, so it is
        // read from the raw dictionary and compared component by component.
        Vector3Serializable v = (Vector3Serializable)misc["where"];
        Assert.Equal(new[] { 1f, 2f, 3f }, new[] { v.x, v.y, v.z });
        // A read of another type is refused; a float read as an int is floored.
        Assert.False(settings.GetStoredValue(EEnvDict.Player, "name", out b));
        // The float 2.5 read into an int gives 2.
        Assert.True(settings.GetStoredValue(EEnvDict.Progress, "ratio", out i) && i == 2);

        // CleanSave empties the save, so the next start reports FileNotExist and no key can be
        // read at all.
        Assert.Equal(ESaveValbezoError.NoError, UserSettingsSerialization.CleanSave());
        Restart();
        Assert.Equal(ESaveValbezoError.FileNotExist, UserSettings.Instance.ResLoadInfo);
        Assert.False(UserSettings.Instance.GetStoredValue(EEnvDict.Player, "name", out s));
    }

    /// <summary>
    /// Reads build-config values through both the raw bridge and the typed BuildConfigVariables
    /// wrapper, and checks the two spellings of a plug-in flag.
    /// </summary>
    [Fact]
    public void BuildConfig_IsReadFromTheDesktopFileWithOverridesAndBothPluginFlagForms()
    {
        Assert.Equal("true", PlatformBridge.Instance.GetBuildConfigVariable("com.valbezo.game.debug.displayConsole"));
        Assert.True(BuildConfigVariables.Instance.ContainsVariable("com.valbezo.game.debug.displayConsole"));
        Assert.True(BuildConfigVariables.Instance.GetVariableAsBool("com.valbezo.game.debug.displayConsole"));
        // A key absent from the build file comes back as null, and a plug-in with no flag counts
        // as disabled.
        Assert.Null(PlatformBridge.Instance.GetBuildConfigVariable("valbezo.ads.disable"));
        Assert.False(PlatformBridge.Instance.IsPluginEnabled("com.valbezo.ads"));

        // An override wins for the indexer and for the typed readers.
        BuildConfigVariables.Instance["com.valbezo.game.debug.displayConsole"] = "false";
        Assert.Equal("false", BuildConfigVariables.Instance["com.valbezo.game.debug.displayConsole"]);
        Assert.False(BuildConfigVariables.Instance.GetVariableAsBool("com.valbezo.game.debug.displayConsole"));

        // The singletons are dropped before a new config is registered; otherwise the instances
        // already made would keep answering from the earlier file.
        ForgetSingletons();
        // Tapjoy uses the "<plugin>.enabled" form and Flurry the bare "<plugin>" key; both forms
        // set to "true" enable the plug-in, and "false" disables it.
        UseBuildConfig("com.valbezo.tapjoy.enabled", "true", "com.valbezo.flurry", "true", "com.valbezo.mopub.enabled", "false", "com.valbezo.x.count", "12");
        Assert.True(PlatformBridge.Instance.IsPluginEnabled("com.valbezo.tapjoy"));
        Assert.True(PlatformBridge.Instance.IsPluginEnabled("com.valbezo.flurry"));
        Assert.False(PlatformBridge.Instance.IsPluginEnabled("com.valbezo.mopub"));
        Assert.Equal(12, BuildConfigVariables.Instance.GetVariableAsInteger("com.valbezo.x.count", 3));
        // The value "true" is not a number, so the integer reader falls back to the given default
        // 3, while "12" parses to 12.
        Assert.Equal(3, BuildConfigVariables.Instance.GetVariableAsInteger("com.valbezo.game.debug.displayConsole", 3));
    }

    /// <summary>
    /// The level comes first from an entry keyed by the device model; only when no model matches is
    /// the graphics device name used, and only when neither matches is the level estimated.
    /// </summary>
    [Fact]
    public void GraphicsLevel_ComesFromDeviceModelThenGraphicsDeviceThenTheEstimate()
    {
        // The shipped file lists no device, so the stand-in's device gets the estimate.
        PlatformBridge bridge = new PlatformBridge();
        Assert.Equal(bridge.ComputeConfigGraphAuto(false), bridge.GraphConfigUsed.ToString());

        // Both lists match this machine: the device maps to Low and the graphics processor to
        // UltraLow. The key is the trimmed graphics device name, since the lookup has to match it
        // exactly.
        string both = "<c><devices><entry key=\"" + SystemInfo.deviceModel + "\">Low</entry></devices>"
                    + "<graphicprocessor><entry key=\"" + SystemInfo.graphicsDeviceName.Trim() + "\">UltraLow</entry></graphicprocessor></c>";
        EngineHost.RegisterResource("graphic_config_properties", Text(both));
        // Low rather than UltraLow shows that the device-model entry wins over the
        // graphics-processor entry.
        Assert.Equal(ConfigList.LowConfig, new PlatformBridge().GraphConfigUsed);

        // Renaming the device key so that it no longer matches leaves only the graphics-processor
        // entry, which gives UltraLow.
        EngineHost.RegisterResource("graphic_config_properties", Text(both.Replace(SystemInfo.deviceModel, "GT-I9100")));
        Assert.Equal(ConfigList.UltraLowConfig, new PlatformBridge().GraphConfigUsed);
    }

    /// <summary>
    /// With no provider enabled, every Ads call still answers its callback, right away and with
    /// false (or an empty coin list), so callers never wait forever.
    /// </summary>
    [Fact]
    public void Ads_WithoutProvidersAnswerAsAdsSaysAndDisableAdsHoldsForTheNextStart()
    {
        List<string> answers = new List<string>();
        Ads ads = Ads.Instance;
        Assert.True(Ads.IsEnable);
        ads.ShowSplashInterstitial(r => answers.Add("splash " + r));
        ads.CacheInterstitial("menu", r => answers.Add("cache " + r));
        ads.ShowInterstitial("menu", r => answers.Add("show " + r));
        ads.ShowRewardedAds(ERewardedAdsType.E_REWARDED_ADS_TYPE_ANY, true, r => answers.Add("rewarded " + r));
        ads.CacheOffer(ERewardedAdsType.Video, r => answers.Add("offer " + r));
        ads.CheckRewardedCoinsOnAds(list => answers.Add("coins " + list.Count));
        Assert.Equal(new[] { "splash False", "cache False", "show False", "rewarded False", "offer False", "coins 0" }, answers);
        Assert.False(ads.IsRewardedAdsAvailable(ERewardedAdsType.InRewardPanel));
        Assert.False(ads.HasFeature(ERewardedAdsType.E_OFFERWALL_ADS));
        ads.ShowBanner("menu");
        ads.ShowBubbles();
        // ShowBanner with no banner provider shows nothing, and the banner height stays 0 pixels.
        Assert.False(Ads.DisplayingBanner);
        Assert.Equal(0, ads.GetBannerAdsHeightInPixels());

        Ads.DisableAds();
        Assert.False(Ads.IsEnable);
        // DisableAds is only expected to survive the restart once the settings are synchronized.
        UserSettings.Instance.Synchronize();
        Restart();
        Ads.Instance.ShowSplashInterstitial(r => answers.Add("splash " + r));
        Assert.False(Ads.IsEnable);
        // After the restart, a splash request still answers false, because the disabled state was
        // read back from the save.
        Assert.Equal("splash False", answers[answers.Count - 1]);
    }

    /// <summary>
    /// Turning on only the com.valbezo.ads flag is enough for ShowBanner to set DisplayingBanner.
    /// </summary>
    [Fact]
    public void Ads_TheAdsPluginIsTheBannerProvider()
    {
        UseBuildConfig("com.valbezo.ads", "true");
        Ads.Instance.ShowBanner("menu");
        Assert.True(Ads.DisplayingBanner);
        Ads.Instance.HideBanner(); // a static: left as found
    }

    [Fact]
    public void Ads_ThePluginsAnswerEachCallerOnceWithOrWithoutTheirJavaSide()
    {
        // Without the Java side, the ads plug-in (interstitials) and Burstly (offers) answer false.
        UseBuildConfig("com.valbezo.ads", "true", "com.valbezo.burstly", "true");
        List<string> answers = new List<string>();
        new BurstlyAndroid().ShowOffer(r => answers.Add("offer " + r));
        Ads ads = Ads.Instance;
        ads.ShowSplashInterstitial(r => answers.Add("splash " + r));
        ads.CacheInterstitial("menu", r => answers.Add("cache " + r));
        ads.ShowInterstitial("menu", r => answers.Add("show " + r));
        ads.ShowRewardedAds(ERewardedAdsType.E_REWARDED_ADS_TYPE_WALL, false, r => answers.Add("wall " + r));
        ads.CheckRewardedCoinsOnAds(list => answers.Add("coins " + list.Count));
        ads.SpendRewardCoins(null);
        // Each caller is answered exactly once and in call order; SpendRewardCoins(null) adds
        // nothing and throws nothing.
        Assert.Equal(new[] { "offer False", "splash False", "cache False", "show False", "wall False", "coins 0" }, answers);

        // With it, the show is answered when the game comes back, and the coins stay in the caller's list.
        GartaroAdsAndroid gartaro = new GartaroAdsAndroid();
        // A Java object in _javaInstance makes the Gartaro plug-in take its Java path, where the
        // show is answered only once the game resumes.
        Set(gartaro, "_javaInstance", new AndroidJavaObject("none"));
        gartaro.ShowInterstitial("menu", r => answers.Add("back " + r));
        // OnApplicationPause(false) is the resume: it answers the pending show with true.
        GameObject.Find("ValbezoGartaroAdsAndroidManager").SendMessage("OnApplicationPause", false);
        Set(ValbezoBurstlyAndroidManager._driver, "_javaInstance", new AndroidJavaObject("none")); // the ads' Burstly, made last
        List<OfferData> kept = null;
        ads.CheckRewardedCoinsOnAds(list => kept = list);
        // The offer-wall message "wall/12" becomes one OfferData of amount 12 in the list handed
        // to CheckRewardedCoinsOnAds, which the test kept by reference.
        GameObject.Find("ValbezoBurstlyAndroidManager").SendMessage("OnOfferwallCoinsReceived", "wall/12");
        Assert.Equal("back True", answers[answers.Count - 1]);
        Assert.Equal(12, Assert.Single(kept).Amount);

        // Chartboost keeps the accepted show's callback when a second show is refused.
        ChartboostAndroid chartboost = new ChartboostAndroid();
        Set(chartboost, "_chartboostPlugin", new AndroidJavaObject("none"));
        answers.Clear();
        // While the first show is pending, a second show is refused at once with false, and the
        // first callback stays stored.
        chartboost.ShowInterstitial("menu", r => answers.Add("first " + r));
        chartboost.ShowInterstitial("menu", r => answers.Add("second " + r));
        GameObject.Find("ValbezoChartboostAndroidManager").SendMessage("OnShowInterstitial", "success");
        // The second answer comes first because it was given synchronously; the success message
        // then reaches only the first caller.
        Assert.Equal(new[] { "second False", "first True" }, answers);
    }

    /// <summary>
    /// Only the build flag valbezo.ads.disable is set, not the player setting, and it is enough to
    /// make Ads.IsEnable false while the instance still exists.
    /// </summary>
    [Fact]
    public void Ads_TheBuildFlagDisablesAdsThoughThePlayerNeverDid()
    {
        UseBuildConfig("valbezo.ads.disable", "true");
        Assert.NotNull(Ads.Instance);
        Assert.False(Ads.IsEnable);
    }

    /// <summary>
    /// Records how often caching was asked for and keeps the show callback, so the test decides
    /// when the show answers; it always reports itself cached.
    /// </summary>
    class FakeInterstitial : IAdsInterstialProvider
    {
        public int Caches;
        public Action<bool> PendingShow;
        public void CacheInterstitial(string sLocation, Action<bool> completionAction) { Caches++; }
        public bool IsInterstitialCached(string sLocation) { return true; }
        public void ShowInterstitial(string sLocation, Action<bool> completionAction) { PendingShow = completionAction; }
    }

    /// <summary>
    /// With autocache on, the provider that showed is cached again when its answer comes, and the
    /// caller's answer waits for that re-cache.
    /// </summary>
    [Fact]
    public void Ads_AutoCacheRecachesTheProviderThatShowedWhenItAnswersLater()
    {
        UseBuildConfig("valbezo.ads.autocache", "true");
        Ads ads = Ads.Instance;
        FakeInterstitial first = new FakeInterstitial(), second = new FakeInterstitial();
        // The private provider list is replaced so that the two recording providers are the only
        // ones Ads can choose from.
        typeof(Ads).GetField("_interstitialProviders", BindingFlags.Instance | BindingFlags.NonPublic)
            .SetValue(ads, new List<IAdsInterstialProvider> { first, second });

        bool? shown = null;
        ads.ShowInterstitial("menu", r => shown = r);
        // The show is answered late through the stored callback; this answer triggers the
        // re-cache.
        first.PendingShow(true);
        Assert.Equal(1, first.Caches);
        // Only the provider that showed is re-cached: second was never used, so its count stays 0.
        Assert.Equal(0, second.Caches);
        Assert.Null(shown); // the caller waits for the re-cache, which this provider never answers
    }

    /// <summary>
    /// Drives the offline game-centre driver through initialization, sign-out and sign-in,
    /// achievements and rankings.
    /// </summary>
    [Fact]
    public void GameCentre_UsesTheOfflineDriverForSignInAchievementsAndRankings()
    {
        List<int> unlocked = new List<int>();
        Action<int> onUnlocked = id => unlocked.Add(id);
        // The handler is static, so it is removed in finally to keep it from counting unlocks in
        // later tests.
        UserGameCenter.onAchievementUnlocked += onUnlocked;
        try
        {
            UserGameCenter gc = UserGameCenter.Instance;
            EUserGameCenterResult? result = null;
            // Initialization answers Success and leaves the player signed in, with no separate
            // SignIn needed.
            gc.Initialize(new UserGameCenterFakeAchievements(new[] { "First", "Second" }), r => result = r);
            Assert.Equal(EUserGameCenterResult.Success, result);
            Assert.True(gc.IsInitialized() && gc.IsSignedIn() && gc.CanSignInOrOut());
            gc.SignOut();
            Assert.False(gc.IsSignedIn());
            gc.SignIn(r => result = r);
            Assert.True(gc.IsSignedIn());

            // Unlocking the same achievement twice raises the event only once.
            gc.UnlockAchievements(1);
            gc.UnlockAchievements(1);
            Assert.Equal(new[] { 1 }, unlocked);
            Assert.True(gc.IsAchievementUnlocked(1));
            Assert.False(gc.IsAchievementUnlocked(0));
            bool stored;
            // Achievement 1 is stored in the Player dictionary under its name from the config
            // array, "Second", as true.
            Assert.True(UserSettings.Instance.GetStoredValue(EEnvDict.Player, "Second", out stored) && stored);

            gc.SubmitRanking(0, 99999, r => result = r);
            Assert.Equal(EUserGameCenterResult.Success, result);
            result = null;
            gc.ReadRankingPage(0, ERankingPopulationFilter.All, 10, 1, r => result = r);
            Assert.Equal(EUserGameCenterResult.Success, result);
            // The submitted 99999 comes back as rank 1, with the rating as a string.
            RankingRow top = gc.GetRankingAt(1).Value;
            Assert.Equal(1u, top.rank);
            Assert.Equal("99999", top.rating);
            // The total size is 11, yet only ranks 1 to 10 are readable; rank 11 gives null.
            Assert.Equal(11u, gc.GetRankingTotalSize());
            bool joeIsMe = false;
            for (int rank = 1; rank <= 10; rank++)
                joeIsMe |= gc.GetRankingAt(rank).Value.username == "Joe" && gc.GetRankingAt(rank).Value.userLinkType == EUserLinkType.Me;
            Assert.True(joeIsMe);
            Assert.Null(gc.GetRankingAt(11));
        }
        finally
        {
            // Runs even when an assertion fails, so the static event never keeps this test's
            // handler.
            UserGameCenter.onAchievementUnlocked -= onUnlocked;
        }
    }

    /// <summary>
    /// Declares no achievements and maps leaderboard 0 to the GameCircle board "board", the least
    /// config the submission needs.
    /// </summary>
    class GameCircleBoards : IUserGameCenterConfig, IUserGameCenterGameCircleConfig
    {
        public string[] Achievements { get { return new string[0]; } }
        public string[] AchievementsGameCircleCorrespondance { get { return new string[0]; } }
        public string[] LeaderboardsGameCircleCorrespondance { get { return new[] { "board" }; } }
    }

    [Fact]
    public void GameCentre_GameCircleAnswersEachScoreSubmissionOnce()
    {
        UserGameCenterGameCircle gc = new UserGameCenterGameCircle();
        gc.Initialize(new GameCircleBoards(), null);
        Set(GameCircleSingleton.Instance, "_isInitialized", true); // the stand-in never reports ready
        // The success event is a private static delegate, so the test raises it directly, once
        // after each submission.
        FieldInfo succeeded = typeof(GameCircleManager).GetField("submitScoreSucceededEvent", BindingFlags.Static | BindingFlags.NonPublic);
        List<string> answers = new List<string>();
        gc.SubmitRanking(0, 1, ERankingAggregation.Max, r => answers.Add("first " + r));
        ((Action)succeeded.GetValue(null))();
        gc.SubmitRanking(0, 2, ERankingAggregation.Max, r => answers.Add("second " + r));
        ((Action)succeeded.GetValue(null))();
        // Two raises give two answers, one per caller, so the first callback is never called a
        // second time.
        Assert.Equal(new[] { "first Success", "second Success" }, answers);
    }

    /// <summary>
    /// With no driver, every service refuses or does nothing and throws nothing; after a restart
    /// with rater settings in the build config, the rater is enabled and opens its configured URL.
    /// </summary>
    [Fact]
    public void Services_OnTheDesktopRefuseWithoutDriversAndRateThisAppOpensItsUrl()
    {
        Analytics.instance.LogEvent("start", new Dictionary<string, string> { { "k", "v" } });
        LocalNotification.Instance.CreateNotification("n", "d", DateTime.Now, "icon", "sound");
        LocalNotification.Instance.DeleteAllNotifications();
        // All three checks must be false; the OR makes the assertion fail if any one of them is
        // true.
        Assert.False(GoogleCloudMessaging.Instance.IsEnabled() || GoogleCloudMessaging.Instance.IsRegistered() || GoogleCloudMessaging.Instance.Register(true));
        Assert.False(GetMoreGames.instance.IsEnabled() || GetMoreGames.instance.DisplayGMG());
        Assert.False(RateThisApp.Instance.IsEnable());
        Assert.False(PocketChange.instance.enabled || PocketChange.instance.HasReward());
        PocketChange.instance.RewardTokens();
        bool chartboostAnswered = false;
        Assert.False(Chartboost.Instance.IsInterstitialCached("menu"));
        // Without a driver, Chartboost never calls the callback and logs an error instead.
        Chartboost.Instance.ShowInterstitial("menu", r => chartboostAnswered = true);
        Assert.False(chartboostAnswered);
        Assert.Contains("Error: [Chartboost] Chartboost driver not found!", EngineHost.Log);
        ChillingoOfferSDK.Instance.ShowBubbles();
        DistantSaveCloud.Instance.SendDistantSave();

        Restart();
        // These values go into the config read after the restart, so the rater and PocketChange
        // take them when they are next created.
        UseBuildConfig("valbezo.rater.enabled", "true", "valbezo.rater.url", "market://details?id=game", "com.valbezo.pocketchange", "true");
        Assert.True(RateThisApp.Instance.IsEnable());
        RateThisApp.Instance.LaunchRateThisApp();
        // Launching the rater opens exactly one URL, the configured one.
        Assert.Equal(new[] { "market://details?id=game" }, EngineHost.OpenedURLs);
        Assert.True(PocketChange.instance.enabled);
    }

    [Fact]
    public void EncryptorDecryptor_GivesTheTextBack()
    {
        string secret = EncryptorDecryptor.Instance.EncryptAndBase64("Valbezo 42!", "key");
        // The text encrypts to 22 Base64 characters.
        Assert.Equal(22, secret.Length);
        Assert.Equal("Valbezo 42!", EncryptorDecryptor.Instance.DecryptAndBase64(secret, "key"));
        // Decrypting with another key must not give the text back.
        Assert.NotEqual("Valbezo 42!", EncryptorDecryptor.Instance.DecryptAndBase64(secret, "other"));
        // A null key still round-trips.
        Assert.Equal("abc", EncryptorDecryptor.Instance.DecryptAndBase64(EncryptorDecryptor.Instance.EncryptAndBase64("abc", null), null));
    }

    /// <summary>
    /// Parses XML with a prolog, comments, entities and whitespace, and reads build-config entries
    /// of the &lt;Entry name value&gt; shape.
    /// </summary>
    [Fact]
    public void Xml_ParserAndBuildConfigParserReadTheGameShapes()
    {
        XMLElement root = new XMLParser("<?xml version=\"1.0\"?><!-- shop --><Shop moneyName=\"Coins &amp; more\">"
                                       + "<Items><Item name='a'><Tag>x &lt; y</Tag></Item></Items>\n  <!-- end --></Shop>").Parse();
        Assert.Equal("Shop", root.value);
        Assert.Equal("Coins & more", root.Attributes[0].value);
        IXMLNode items = root.Children[0];
        // The newline and comment after Items yield no node, so Shop has exactly one child.
        Assert.Single(root.Children);
        IXMLNode tag = items.Children[0].Children[0];
        // Text inside an element becomes a child node of type Text, with entities decoded and its
        // Parent set to that element.
        Assert.Equal(XMLNodeType.Text, tag.Children[0].type);
        Assert.Equal("x < y", tag.Children[0].value);
        Assert.Same(tag, tag.Children[0].Parent);
        // Mismatched tags and input that is not XML both give null, not a partial tree.
        Assert.Null(new XMLParser("<a><b></a>").Parse());
        Assert.Null(new XMLParser("not xml").Parse());

        // Two entries named a, one entry with no value, and an element other than Entry exercise
        // the build-config parser's rules.
        EngineHost.RegisterResource("TestConfig", Text("<root><Entry name=\"a\" value=\"1\"/><Entry name=\"a\" value=\"2\"/>"
                                                                + "<Entry name=\"b\"/><Other name=\"c\" value=\"3\"/></root>"));
        SimpleBuildConfigXmlParser parser = new SimpleBuildConfigXmlParser();
        parser.Parse("TestConfig");
        // When a name repeats, the first value ("1") is kept.
        Assert.Equal("1", parser.GetBuildConfigVariable("a"));
        // An Entry without a value is not stored, and elements other than Entry are ignored.
        Assert.False(parser.ContainsBuildConfigVariable("b") || parser.ContainsBuildConfigVariable("c"));
    }
}
