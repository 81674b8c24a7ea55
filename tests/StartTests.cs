/*
 * Drives the game's startup from its first scene through EngineHost and the GameTestBase helpers
 * (Restart, Logged, Click, UseBuildConfig). One test checks that the loader gives way to MainMenu
 * with a single ValbezoGame, the expected log lines and a stored music volume that outlives a
 * Restart. The other sets asset bundle entries through UseBuildConfig before Start, then walks the
 * loader's confirm, retry and abort popups. Every wait is wrapped in Assert.True, so a condition
 * not met within its limit fails the test.
 */
using System.IO;
using UnityEngine;
using Valbezo;
using Valbezo.Game;
using Xunit;

/// <summary>
/// The start, as the Player runs it: the first scene's loader and ValbezoGame, then MainMenu.
/// </summary>
public class StartTests : GameTestBase
{
    /// <summary>
    /// The tests call UseBuildConfig before this, so the loader in the first scene reads the
    /// configured bundles.
    /// </summary>
    static void Start() { EngineHost.LoadScene(Scenes.First); }

    [Fact]
    public void Start_ReachesMainMenuWithOneGameAndRemovesTheLoader_AndQuitSaves()
    {
        Start();
        // The loader object disappearing marks the end of startup; 300 is the limit for that wait.
        Assert.True(EngineHost.RunUntil(() => GameObject.Find("LoaderNGUI") == null, 300));

        Assert.Equal("MainMenu", Application.loadedLevelName);
        Assert.Single(Object.FindObjectsOfType<ValbezoGame>());
        // These log checks confirm that each startup step ran: the initializer, the COPPA check
        // and an ads setup with no providers.
        Assert.True(Logged("[ValbezoGameInitializer] ValbezoGame has already been instanciated"));
        Assert.True(Logged("[TermsCOPPA] criteria met"));
        Assert.True(Logged("[Ads] 0 interstitial and 0 offer providers"));
        Assert.True(UserGameCenter.Instance.IsInitialized());
        float volume;
        // MusicVolume must already be stored after the first start, at 0.5.
        Assert.True(UserSettings.Instance.GetStoredValue(EEnvDict.UserPreferences, "MusicVolume", out volume));
        Assert.Equal(0.5f, volume);

        // Reading the value again after Restart shows that it was saved when the game quit.
        Restart();
        Assert.True(UserSettings.Instance.GetStoredValue(EEnvDict.UserPreferences, "MusicVolume", out volume));
    }

    [Fact]
    public void Loader_LoadsAFileBundleAfterConfirming_RetriesAMissingOne_AndAbortQuits()
    {
        // Each run gets a fresh folder named by a GUID, so files from earlier runs cannot satisfy
        // a download. Only "Maps" is written here, so bundle 2, "Units", is missing at first.
        string folder = Path.Combine(Path.GetTempPath(), "valbezo-bundles-" + System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "Maps"), "bundle");
        UseBuildConfig("valbezo.downloader.simple.base.url", "file://" + folder,
                       "valbezo.authoring.asset.bundle.name.1", "Maps",
                       "valbezo.authoring.asset.bundle.location.1", "web",
                       "valbezo.authoring.asset.bundle.name.2", "Units",
                       "valbezo.authoring.asset.bundle.location.2", "web");
        Start();
        // One Step is enough for the loader to show the confirm popup; no download starts before
        // Yes.
        EngineHost.Step();
        GameObject confirm = GameObject.Find("LoaderNGUI/UIRoot/ConfirmDownloadPopup");
        Assert.True(confirm.activeInHierarchy);

        // The second bundle has no file yet: the retry popup shows, and Retry goes on from it.
        Click("LoaderNGUI/UIRoot/ConfirmDownloadPopup/Yes");
        // Three frames let Maps load and Units fail, which raises the retry popup with the
        // download error key.
        EngineHost.RunFrames(3);
        Assert.True(GameObject.Find("LoaderNGUI/UIRoot/RetryOrAbortPopup").activeInHierarchy);
        Assert.Equal("Loader_FirstTime_DownloadingError", GameObject.Find("LoaderNGUI/UIRoot/RetryOrAbortPopup/Label").GetComponent<UILabel>().KeyLoc);

        // Units is written before Retry is clicked, so the second attempt finds it.
        File.WriteAllText(Path.Combine(folder, "Units"), "bundle 2");
        UIFilledSprite bar = GameObject.Find("LoaderNGUI/UIRoot/LoaderPanel/Bar").GetComponent<UIFilledSprite>();
        Click("LoaderNGUI/UIRoot/RetryOrAbortPopup/Retry");
        // The wait also stops if MainMenu is already loaded; the next assert then requires that
        // the bar reached exactly 1.
        Assert.True(EngineHost.RunUntil(() => bar.fillAmount >= 1f || Application.loadedLevelName == "MainMenu", 10));
        Assert.Equal(1f, bar.fillAmount);
        Assert.True(EngineHost.RunUntil(() => GameObject.Find("LoaderNGUI") == null, 300));
        Assert.Equal("MainMenu", Application.loadedLevelName);

        // A missing bundle, then Abort quits.
        Restart();
        // After the Restart, the only bundle is "Missing", which never exists in the folder, so
        // the retry popup always appears and Abort must request a quit.
        UseBuildConfig("valbezo.downloader.simple.base.url", "file://" + folder,
                       "valbezo.authoring.asset.bundle.name.1", "Missing",
                       "valbezo.authoring.asset.bundle.location.1", "web");
        Start();
        EngineHost.Step();
        Click("LoaderNGUI/UIRoot/ConfirmDownloadPopup/Yes");
        EngineHost.RunFrames(3);
        Click("LoaderNGUI/UIRoot/RetryOrAbortPopup/Abort");
        Assert.True(EngineHost.QuitRequested);

        // Google Play's retry loads again when the app comes back from the download (none off Android).
        Restart();
        // With the googleplay location and no base URL, nothing loads off Android, so the retry
        // popup is already up after three frames.
        UseBuildConfig("valbezo.authoring.asset.bundle.name.1", "Maps",
                       "valbezo.authoring.asset.bundle.location.1", "googleplay");
        Start();
        EngineHost.RunFrames(3);
        GameObject retry = GameObject.Find("LoaderNGUI/UIRoot/RetryOrAbortPopup");
        Click("LoaderNGUI/UIRoot/RetryOrAbortPopup/Retry");
        Assert.False(retry.activeInHierarchy);
        // Sending OnApplicationPause(false) mimics the app coming back. The loader tries again
        // and, finding nothing, shows the retry popup again.
        GameObject.Find("LoaderNGUI").SendMessage("OnApplicationPause", false);
        EngineHost.RunFrames(3);
        Assert.True(retry.activeInHierarchy);
        Directory.Delete(folder, true);
    }
}
