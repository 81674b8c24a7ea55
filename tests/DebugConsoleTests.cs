/*
 * Tests drive the debug console through the buttons its OnGUI draws. Spawn builds the game prefab
 * with a console child and the six command components. Press queues one button per frame. Menu
 * advances a frame and reads back what was drawn. Each test walks the same path a developer taps:
 * open with Debug, pick a category, pick a command, then give parameters. It then checks the log,
 * the shop, the saves or the scene. After any command the console returns to the category list, so
 * the next command starts from a category name, not from Debug.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Valbezo;
using Valbezo.Game;
using Xunit;

/// <summary>
/// The debug console as the Player's first scene holds it: a "DebugConsole" child of the ValbezoGame
/// prefab with the six command components, driven by pressing its own OnGUI buttons.
/// </summary>
public class DebugConsoleTests : GameTestBase
{
    /// <summary>
    /// The category names in the order the console draws them, one per command component added in
    /// Spawn.
    /// </summary>
    static readonly string[] Categories = { "Business", "Facebook", "GameCenter", "Leaks", "Shop", "Utils" };

    /// <summary>
    /// The Utils test switches to French, so the language is put back to English before the base
    /// teardown runs and leaks into the next test.
    /// </summary>
    public override void Dispose()
    {
        LocManager.ForceCurrentLanguage(LocManager.AvailableLanguages.English, false);
        base.Dispose();
    }

    /// <summary>Instantiates the ValbezoGame prefab with its console child; null if the console removed itself.</summary>
    static GameObject Spawn(bool withGame = false, int columns = 3)
    {
        // The callback fills the prefab before it is instantiated, so every component exists when
        // Awake runs on the clone.
        GameObject prefab = EngineHost.BuildPrefab("ValbezoGame", go =>
        {
            // Only the flag and moneyOnStart tests need ValbezoGame on the same object; the others
            // spawn the console alone.
            if (withGame) go.AddComponent<ValbezoGame>();
            GameObject console = new GameObject("DebugConsole");
            console.transform.parent = go.transform;
            DebugConsole dc = console.AddComponent<DebugConsole>();
            // Supplies the console's commands data from the Resources folder.
            dc._consoleCommandsJson = (TextAsset)Resources.Load("DebugConsoleCommands");
            // Sets how many columns a page of buttons has.
            dc._maxColumns = columns;
            console.AddComponent<DebugConsoleBusiness>();
            console.AddComponent<DebugConsoleFacebook>();
            console.AddComponent<DebugConsoleGameCenter>();
            console.AddComponent<DebugConsoleLeaks>();
            console.AddComponent<DebugConsoleShop>();
            console.AddComponent<DebugConsoleUtils>();
        });
        GameObject game = (GameObject)Object.Instantiate(prefab);
        // Two frames let Awake and Start run, including a console that destroys itself when the
        // build config turns it off.
        EngineHost.RunFrames(2);
        // Find returns null once the child has been destroyed, which is how callers detect the
        // removal.
        Transform child = game.transform.Find("DebugConsole");
        return child != null ? child.gameObject : null;
    }

    /// <summary>Presses each button in turn, one frame each, as a developer taps them.</summary>
    static void Press(params string[] buttons)
    {
        foreach (string b in buttons)
        {
            // The press is queued and only takes effect when OnGUI draws a button of that name
            // during the next step.
            EngineHost.PressGUIButton(b);
            EngineHost.Step();
            // A name that was not drawn in that frame fails here, so a wrong menu path is reported
            // at the press that went astray rather than at a later assert.
            Assert.Contains(b, EngineHost.LastGUIButtons); // drawn, so pressed, in that frame
        }
    }

    /// <summary>
    /// Reading the menu costs one frame, so each call also advances any pending work, such as a
    /// store answer.
    /// </summary>
    static List<string> Menu()
    {
        // One step makes OnGUI draw the current page, and the names drawn in that frame are
        // returned in order.
        EngineHost.Step();
        return EngineHost.LastGUIButtons.ToList();
    }

    [Fact]
    public void OpensPagesGoesIntoACategoryAndBack()
    {
        Assert.NotNull(Spawn(columns: 1)); // a page of one column: 8 buttons
        Assert.Equal(new[] { "Debug" }, Menu());

        Press("Debug");
        // The page's buttons come first, then the two page buttons and Debug, which are always
        // appended.
        Assert.Equal(Categories.Concat(new[] { "Previous", "Next", "Debug" }), Menu());
        // While the console is open, UICamera.DisableAllInputs is expected to be set; closing it
        // at the end clears the flag again.
        Assert.True(UICamera.DisableAllInputs);

        Press("Business");
        List<string> page = Menu();
        // A category page holds 8 commands plus Back, so Business spills onto a second page.
        Assert.Equal(new[] { "Chartboost", "Chillingo", "GetMoreGames", "Flurry", "BrandBoost", "MoPubAds", "MillenialMediaAds", "FlurryAds", "Back", "Previous", "Next", "Debug" }, page);
        Press("Next");
        // Take(8) drops the navigation buttons that follow the commands, leaving the second page's
        // eight commands.
        Assert.Equal(new[] { "PocketChange", "AdsBanners", "AdsInterstitials", "AdsOffer", "AdsRater", "CreateLocalNotifications", "DeleteAllLocalNotifications", "TermsChillingo" }, Menu().Take(8));
        Press("Next"); // the last page: stays
        // The first entry is still the second page's first command, so Next did not move past the
        // end.
        Assert.Equal("PocketChange", Menu()[0]);
        Press("Previous");
        Assert.Equal(page, Menu());
        Press("Previous"); // the first page: stays
        Assert.Equal(page, Menu());

        // Back leaves a category for the category list, and Debug then closes the console
        // entirely.
        Press("Back");
        Assert.Equal(Categories.Concat(new[] { "Previous", "Next", "Debug" }), Menu());
        Press("Debug");
        Assert.Equal(new[] { "Debug" }, Menu());
        Assert.False(UICamera.DisableAllInputs);
    }

    [Fact]
    public void WithTheFlagOffTheConsoleRemovesItselfButNotValbezoGame()
    {
        // With the display flag false, the console removes its own child object at start.
        UseBuildConfig("com.valbezo.game.debug.displayConsole", "false");
        Assert.Null(Spawn(withGame: true));
        // ValbezoGame on the parent still initialises, and its object survives, so only the child
        // is destroyed.
        Assert.True(ValbezoGame.IsInitialized);
        Assert.NotNull(GameObject.Find("ValbezoGame(Clone)"));
        // No OnGUI buttons are drawn once the console is gone.
        Assert.Equal(new string[0], Menu());
    }

    [Fact]
    public void ShopCommandsGiveCoinsAndBuyThroughTheUnpaidFacade()
    {
        Spawn();
        // FreeMoneyShop takes its amount as a parameter button, here 1000.
        Press("Debug", "Shop", "FreeMoneyShop", "1000");
        Assert.Equal(1000, Shop.Instance.CurrentMoney);
        Assert.True(Logged("Shop.FreeMoney() returned: True for 1000"));
        Assert.Equal(Categories, Menu().Take(6)); // back to the categories after a command

        // The console is already back on the category list, so Shop is pressed without Debug.
        Press("Shop", "ShopBuy", "no_advertisement");
        Assert.True(Logged("Shop.BuyItem() returned: True"));
        // The purchase answer arrives one frame after BuyItem, so the completion line is checked
        // only after this step.
        EngineHost.Step(); // the store's answer
        Assert.True(Logged("Item no_advertisement purchase has completed with result: CANCEL"));
        // A CANCEL result leaves the item unowned, and the 1000 coins are untouched.
        Assert.False(Shop.Instance.GetShopItem("NoAdvertisementItem").IsOwned);
        Assert.Equal(1000, Shop.Instance.CurrentMoney);
    }

    [Fact]
    public void ShopInitAgainDoesNotDoubleTheMoneyEvent()
    {
        Spawn();
        // Spawn alone has already initialised the shop with its money item.
        Assert.Equal("Coins", Shop.Instance.MoneyName);
        Press("Debug", "Shop", "ShopInit");
        Assert.True(Logged("Shop.Init() returned: True")); // the billing stand-in
        int raised = 0;
        // The handler is attached after the second Init, so it counts every raise of the money
        // event that follows.
        Shop.Instance.moneyHasChangedEvent += m => raised++;
        Shop.Instance.GetShopItem("Coins").Give(10, false);
        // One raise for one Give shows the repeated Init left a single notification per change.
        Assert.Equal(1, raised);
    }

    [Fact]
    public void UtilsAskForPopupOpensThePopupsTheGamesPrefabHolds()
    {
        // The MainMenu scene holds the game's prefab with the console, so no Spawn is needed here.
        EngineHost.LoadScene("MainMenu");
        EngineHost.RunFrames(2);
        Press("Debug", "Utils", "AskForPopup", "Popup2");
        Assert.NotNull(GameObject.Find("UIRoot/CameraMainHUD/AnchorCenter/PopupTutoFreeCoins(Clone)"));
        // Debug is pressed twice, closing and reopening the console, before Utils is chosen again.
        Press("Debug", "Debug", "Utils", "AskForPopup", "PopupMoney"); // a priority popup: over the first
        Assert.NotNull(GameObject.Find("UIRoot/CameraMainHUD/AnchorCenter/PopupDollar(Clone)"));
        // Stacking the second popup over the first must not throw.
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void UtilsCommandsSwitchLanguageStoreSaveLoadAndDelete()
    {
        Spawn();
        // Two panels are created so RemoveUIPanel can be shown to touch only the one it is named
        // for.
        GameObject topBanner = new GameObject("TopBanner"), navigation = new GameObject("NavigationBar");
        UIPanel banner = topBanner.AddComponent<UIPanel>(), bar = navigation.AddComponent<UIPanel>();

        Press("Debug", "Utils", "SwitchLang", "fre");
        Assert.Equal(LocManager.AvailableLanguages.French, LocManager.GetCurrentLanguage());

        // Two commands in one Press call: SetRandomValues, then a return to Utils and SaveGame.
        Press("Utils", "SetRandomValues", "Utils", "SaveGame");
        Assert.True(Logged("vec (10.0, 15.0, 20.0)"));
        Assert.NotEqual("", PlayerPrefs.GetString("MainSave"));
        // The value is overwritten after saving, so reading True again after LoadGame proves the
        // load read the saved data back.
        UserSettings.Instance.SetStoredValue(EEnvDict.Misc, "booltest", false);
        Press("Utils", "LoadGame", "Utils", "DisplayValues");
        Assert.True(Logged("booltest True"));

        Press("Utils", "DeleteSaveFile");
        // DeleteSaveFile empties the MainSave key in PlayerPrefs.
        Assert.Equal("", PlayerPrefs.GetString("MainSave"));

        Press("Utils", "RemoveUIPanel", "TopBanner");
        Assert.False(banner.enabled);
        Assert.True(bar.enabled);
        Press("Utils", "ShowGraphicInfo"); // a command without parameter
        // The graphics info is drawn as OnGUI labels rather than logged.
        Assert.Contains(EngineHost.LastGUILabels, l => l.StartsWith("ScreenRes: "));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void GameCenterCommandsRunOnTheOfflineDriver()
    {
        Spawn();
        Press("Debug", "GameCenter", "Initialize");
        Assert.True(Logged("Initialize returned: Success"));
        // SubmitRanking takes two parameters, and the second, 5, is expected to produce five score
        // submissions.
        Press("GameCenter", "SubmitRanking", "1", "5");
        Assert.Equal(5, EngineHost.Log.Count(l => l.Contains("SetHighScore returned: Success")));
        // One leaderboard page is read; its ten rows are counted below.
        Press("GameCenter", "ReadLeaderboard", "1");
        Assert.True(Logged("ReadRankingPage completed. Result=Success"));
        Assert.True(Logged("Rank=1, rating=10000, username=Player1"));
        Assert.True(Logged("Rank=2, rating=9999, username=NEW RECORD"));
        Assert.Equal(10, EngineHost.Log.Count(l => l.Contains("[DebugConsoleGameCenter] Rank=")));

        // Achievement 3 starts locked, and the same query after UnlockAchievements reports it
        // unlocked.
        Press("GameCenter", "IsAchievementUnlocked", "3");
        Assert.True(Logged("IsAchievementUnlocked for 3 returned: False"));
        Press("GameCenter", "UnlockAchievements", "3", "GameCenter", "IsAchievementUnlocked", "3");
        Assert.True(Logged("IsAchievementUnlocked for 3 returned: True"));
        Press("GameCenter", "ShowGameCenterUI");
        // The offline driver reports no external game-centre UI.
        Assert.True(Logged("has external ShowGameCenterUI returned: False"));
    }

    [Fact]
    public void BusinessCommandsReachTheirFacades()
    {
        Spawn();
        Press("Debug", "Business", "GetMoreGames");
        // Each command's result is checked through the line it logs from the facade it calls.
        Assert.True(Logged("GetMoreGames.displayGMG returned: False"));
        Press("Business", "AdsInterstitials", "Cache");
        Assert.True(Logged("Valbezo.Ads.CacheInterstitia returned: False"));
        Press("Business", "CreateLocalNotifications", "60");
        Assert.True(Logged("Delay: 60"));
        Press("Business", "TermsChillingo", "TermsTOS");
        Assert.True(Logged("[DebugConsole] TermsTOS "));
        // Flurry's LogFakeEventParams runs first, and AdsBanners Show then follows from the
        // category list.
        Press("Business", "Flurry", "LogFakeEventParams", "Business", "AdsBanners", "Show");
        Assert.True(Logged("Valbezo.Ads.ShowBanner."));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void FacebookCommandsGoThroughTheSignInStandIn()
    {
        Spawn();
        // With no answer set, Login leaves the session invalid.
        Press("Debug", "Facebook", "FacebookSession", "Login", "Facebook", "FacebookSession", "IsSessionValid");
        Assert.True(Logged("Is session valid?: False"));
        Press("Facebook", "FacebookGraphRequest", "Me");
        Assert.False(Logged("RESULT = ")); // an error answer is only logged

        // From here, a login succeeds.
        Facebook.Instance.loginAnswer = true;
        Press("Facebook", "FacebookSession", "Login", "Facebook", "FacebookGraphRequest", "Me");
        // The logged result type is a dictionary.
        Assert.True(Logged("RESULTTYPE = System.Collections.Generic.Dictionary")); // a success logs its result
        Press("Facebook", "FacebookWebDialogFeed", "PostImage"); // the screenshot is read back on the next frame
        EngineHost.Step();
        Assert.True(Logged("[Facebook] not available")); // posted
        Assert.Empty(EngineHost.Exceptions);
        Press("Facebook", "FacebookSession", "Logout", "Facebook", "FacebookSession", "IsSessionValid");
        // The exact-match count is 2: one from the failed login at the start and one after Logout.
        Assert.Equal(2, EngineHost.Log.Count(l => l == "Is session valid?: False"));
    }

    [Fact]
    public void LeaksCommandsListWhatIsLoadedAndUnloadUnusedAtlases()
    {
        Spawn();
        // The objects are created only to be found by the listing; 256 by 256 gives 65536 texels,
        // logged as 65k.
        new Texture2D(256, 256) { name = "BigTexture" };
        new Texture2D(64, 64) { name = "SmallIcon" };
        // Both atlases get a texture of their own name so the listing can pair sprites with their
        // atlas.
        new Texture2D(512, 512) { name = "MenuAtlas" };
        new Texture2D(512, 512) { name = "HudAtlas" };
        UIAtlas menu = new GameObject("MenuAtlas").AddComponent<UIAtlas>();
        UIAtlas hud = new GameObject("HudAtlas").AddComponent<UIAtlas>();
        // Only HudAtlas is used by a sprite, which decides which atlas the unload may remove.
        new GameObject("Heart").AddComponent<UISprite>().atlas = hud;

        Press("Debug", "Leaks", "ListLoadedTextures");
        Assert.True(Logged("BigTexture size 65k"));
        // The test expects the 64 by 64 texture to be left out of the listing.
        Assert.False(Logged("SmallIcon"));
        Assert.True(Logged("Heart Atlas : HudAtlas"));
        Press("Leaks", "ListLoadedGameObjects");
        // The console object itself is among the listed game objects.
        Assert.True(Logged(". DebugConsole"));
        Press("Leaks", "UnloadAtlas");
        // The unused MenuAtlas is removed, and the atlas the Heart sprite uses is kept.
        Assert.True(Logged("Atlas removed : MenuAtlas"));
        Assert.False(Logged("Atlas removed : HudAtlas"));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void AMalformedMoneyOnStartKeepsTheOneTimeGift()
    {
        // The money value "lots" cannot be a number.
        UseBuildConfig("com.valbezo.game.debug.displayConsole", "true", "com.valbezo.game.debug.moneyOnStart", "lots");
        Spawn(withGame: true);
        bool given;
        // The flag is either absent or false, so the one-time gift has not been used up by the
        // failed grant.
        Assert.False(UserSettings.Instance.GetStoredValue(EEnvDict.Progress, "alreadyHadFreeFirstTimeCoins", out given) && given);
        // No coins were granted from the unparsable value.
        Assert.Equal(0, Shop.Instance.CurrentMoney);

        // A new launch with a numeric value grants 500 coins.
        Restart();
        UseBuildConfig("com.valbezo.game.debug.displayConsole", "true", "com.valbezo.game.debug.moneyOnStart", "500");
        Spawn(withGame: true);
        Assert.Equal(500, Shop.Instance.CurrentMoney);
    }
}
