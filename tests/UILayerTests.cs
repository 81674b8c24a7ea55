/*
 * Exercises NavigationManager, NotificationsManager, the audio managers and LocManager on the
 * UIRoot of the MainMenu scene, adding screens and popups built from plain GameObjects. Recorder
 * components on those objects append "name:message" to the shared Received list whenever the
 * engine delivers a message by name, so tests can assert the exact order. Popups come from
 * EngineHost.BuildPrefab, with their titleLabel and descLabel fields set by reflection. Tests that
 * cross a Restart check values saved through UserSettings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The UI layer (NGUI stand-in, navigation, popups, localisation, audio) through the game's own
/// classes, on the UI root of the Player's MainMenu scene and screens made of plain objects.
/// </summary>
public class UILayerTests : GameTestBase
{
    /// <summary>What the screens and targets received, in order ("A:onSwitchStart"...).</summary>
    static readonly List<string> Received = new List<string>();

    /// <summary>
    /// Its methods are private and reached only through engine messaging by name; each one records
    /// the name of its GameObject.
    /// </summary>
    public class Recorder : MonoBehaviour
    {
        void onSwitchStartExit() { Received.Add(name + ":onSwitchStartExit"); }
        void onSwitchStart() { Received.Add(name + ":onSwitchStart"); }
        void onSwitchMiddle() { Received.Add(name + ":onSwitchMiddle"); }
        void onSwitchFinished() { Received.Add(name + ":onSwitchFinished"); }
        /// <summary>
        /// The popup's configured target call ("Target", "OnYes") arrives here with the popup
        /// object as its argument.
        /// </summary>
        void OnYes(GameObject popup) { Received.Add(name + ":OnYes"); }
    }

    /// <summary>
    /// xUnit builds a new instance for each test, but Received is static, so it is cleared here to
    /// keep one test's messages out of the next.
    /// </summary>
    public UILayerTests() { Received.Clear(); }

    /// <summary>The Player's MainMenu scene: its UI root's NavigationManager, UI camera and the popups' anchor.</summary>
    static NavigationManager BuildUIRoot()
    {
        EngineHost.LoadScene("MainMenu");
        // One Step after loading lets the scene run a frame before its NavigationManager is
        // fetched.
        EngineHost.Step();
        return GameObject.Find("UIRoot").GetComponent<NavigationManager>();
    }

    static UIPanel NewScreen(string name)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<UIPanelAlpha>();
        go.AddComponent<Recorder>();
        // The screen starts inactive, so the tests must activate it before a switch; UIPanel is
        // added last, after UIPanelAlpha and Recorder.
        go.SetActive(false);
        return go.AddComponent<UIPanel>();
    }

    static T NewPopup<T>(string name) where T : AbstractValbezoPopup
    {
        GameObject prefab = EngineHost.BuildPrefab(name, go =>
        {
            T popup = go.AddComponent<T>();
            UILabel title = NGUITools.AddWidget<UILabel>(go);
            UILabel desc = NGUITools.AddWidget<UILabel>(go);
            // GetField finds public instance fields only, so T must expose titleLabel and
            // descLabel publicly, or SetValue throws on null.
            typeof(T).GetField("titleLabel").SetValue(popup, title);
            typeof(T).GetField("descLabel").SetValue(popup, desc);
        });
        return prefab.GetComponent<T>();
    }

    /// <summary>
    /// The title label is added before the description, so index 0 is the title.
    /// </summary>
    static string Title(Transform popup) { return popup.GetComponentsInChildren<UILabel>()[0].text; }

    static void Frame(KeyCode key)
    {
        // The key is set before the Step, so that frame sees the press.
        EngineHost.SetKeyDown(key);
        EngineHost.Step();
    }

    [Fact]
    public void ScreenSwitch_EachTransitionBringsTheScreenInWithItsMessagesBackReturnsAndASecondSwitchIsDropped()
    {
        NavigationManager nav = BuildUIRoot();
        UIPanel a = NewScreen("A"), b = NewScreen("B"), c = NewScreen("C");
        a.gameObject.SetActive(true);
        NavigationManager.SetInitialScreen(a);

        // Covers every ETransitionType. B is activated before each switch because the return
        // switch at the end of each pass hides it again.
        foreach (ETransitionType type in Enum.GetValues(typeof(ETransitionType)))
        {
            Received.Clear();
            b.gameObject.SetActive(true);
            NavigationManager.LaunchSwitchStatic(a, b, type);
            Assert.True(EngineHost.RunUntil(() => !NavigationManager.IsSwitching, 100));
            Assert.Equal(new[] { "A:onSwitchStartExit", "B:onSwitchStart", "B:onSwitchMiddle", "B:onSwitchFinished" }, Received);
            Assert.Same(b, NavigationManager.CurrentScreen);
            Assert.True(b.gameObject.activeSelf);
            Assert.False(a.gameObject.activeSelf);
            // After any transition the new screen sits at the origin and input is enabled again.
            Assert.Equal(Vector3.zero, b.transform.localPosition);
            Assert.False(UICamera.DisableAllInputs);

            Received.Clear();
            // Passing null as the target goes back to the previous screen, A.
            nav.LaunchSwitch(b, null, type);
            Assert.True(EngineHost.RunUntil(() => !NavigationManager.IsSwitching, 100));
            // As in the engine, an inactive screen gets no message: onSwitchStart reaches only a shown one.
            Assert.Equal(new[] { "B:onSwitchStartExit", "A:onSwitchMiddle", "A:onSwitchFinished" }, Received);
            Assert.Same(a, NavigationManager.CurrentScreen);
            Assert.False(b.gameObject.activeSelf);
        }

        nav.LaunchSwitch(a, b, ETransitionType.FromRight);
        // This second switch arrives while the first is still running and is dropped: B ends
        // current and C stays hidden.
        nav.LaunchSwitch(a, c, ETransitionType.None);
        Assert.True(EngineHost.RunUntil(() => !NavigationManager.IsSwitching, 100));
        Assert.Same(b, NavigationManager.CurrentScreen);
        Assert.False(c.gameObject.activeSelf);
    }

    [Fact]
    public void Popups_QueuedOneAtATimeForcedFirstBackKeyClosesFloatingTextEndsAndConfirmYesSends()
    {
        NavigationManager nav = BuildUIRoot();
        Transform anchor = nav.refAnchorForPopup.transform;
        PopupConfirm confirm = NewPopup<PopupConfirm>("PopupConfirm");
        new GameObject("Target").AddComponent<Recorder>();

        // The arguments are the title key, the description key, the target object's name and the
        // method to call on Yes. Only the first call shows a popup; the second is queued and adds
        // no child.
        Assert.True(NotificationsManager.AskForPopup(confirm, anchor, new object[] { "Menu_Ok", "Menu_Ok", "Target", "OnYes" }));
        Assert.False(NotificationsManager.AskForPopup(confirm, anchor, new object[] { "Menu_Retry", "Menu_Retry", "Target", "OnYes" }));
        Assert.Equal(1, anchor.childCount);
        // A forced popup (last argument true) is shown at once beside the first, though the call
        // returns false. It moves the first to x = -2 * Screen.width.
        Assert.False(NotificationsManager.AskForPopup(confirm, anchor, new object[] { "Menu_Buy", "Menu_Buy", "Target", "OnYes" }, true));
        Transform first = anchor.GetChild(0), forced = anchor.GetChild(1);
        Assert.Equal("Buy", Title(forced));
        Assert.Equal(-2 * Screen.width, first.localPosition.x);

        // Yes on the forced popup sends OnYes to Target and brings the first popup back to (0, 0,
        // -50). The Step lets the forced one go.
        forced.gameObject.SendMessage("OnClickYes");
        Assert.Equal(new[] { "Target:OnYes" }, Received);
        Assert.Equal(new Vector3(0, 0, -50), first.localPosition);
        EngineHost.Step();

        // Escape closes the first popup, and the queued Retry popup is then shown; a second Escape
        // closes it and leaves none.
        Frame(KeyCode.Escape);
        Assert.Equal(1, anchor.childCount);
        Assert.Equal("Retry", Title(anchor.GetChild(0)));
        Frame(KeyCode.Escape);
        Assert.Equal(0, anchor.childCount);
        Assert.False(NotificationsManager.DisplayingPopup);

        GameObject floating = EngineHost.BuildPrefab("FloatingText", go => { go.AddComponent<UILabel>(); go.AddComponent<SkippableFloatingText>(); });
        Assert.True(NotificationsManager.AskForFloatingText(floating.GetComponent<SkippableFloatingText>(), anchor, "Hello"));
        Assert.Equal("Hello", anchor.GetComponentInChildren<UILabel>().text);
        // The floating text ends by itself; 2.1 seconds is enough for it to be removed.
        EngineHost.RunSeconds(2.1f);
        Assert.Equal(0, anchor.childCount);
        Assert.False(NotificationsManager.DisplayingFloatingText);

        // A popup shown as itself (no parent) is put aside by a forced one and back after it.
        PopupConfirm own = UnityEngine.Object.Instantiate(confirm);
        // This popup is parented by hand and passed with a null anchor, so it is shown as itself.
        own.transform.parent = anchor;
        Assert.True(NotificationsManager.AskForPopup(own, null, new object[] { "Menu_Ok", "Menu_Ok" }));
        Assert.False(NotificationsManager.AskForPopup(confirm, anchor, new object[] { "Menu_Buy", "Menu_Buy" }, true));
        Assert.Equal(-2 * Screen.width, own.transform.localPosition.x);
        // Closing the forced popup with No returns the popup it pushed aside to x = 0.
        anchor.GetChild(1).SendMessage("OnClickNo");
        Assert.Equal(0, own.transform.localPosition.x);
    }

    [Fact]
    public void BackKey_WithNothingOpenAsksToQuitAndYesQuits()
    {
        NavigationManager nav = BuildUIRoot();
        nav.popupConfirm = NewPopup<PopupConfirmExitGame>("PopupConfirmExitGame");
        Transform anchor = nav.refAnchorForPopup.transform;
        // Clicking Start leaves the title screen, so Escape has no back action to take.
        UICamera.Notify(GameObject.Find("UIRoot/Splash/Button_Start"), "OnClick", null); // the title screen: no back button shown
        Assert.True(EngineHost.RunUntil(() => !NavigationManager.IsSwitching, 100));

        // Escape with no popup asks to quit, a second Escape closes that popup, and a third asks
        // again.
        Frame(KeyCode.Escape);
        Assert.Equal("Quit", Title(anchor.GetChild(0)));
        Frame(KeyCode.Escape);
        Assert.Equal(0, anchor.childCount);
        Frame(KeyCode.Escape);
        Assert.Equal(1, anchor.childCount);
        anchor.GetChild(0).gameObject.SendMessage("OnClickYes");
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void Audio_SoundAndMusicVolumesAreSavedAndRestoredAtTheNextStart()
    {
        AudioSource menuMusic = BuildUIRoot().GetComponentInChildren<UICamera>().GetComponent<AudioSource>();
        AudioManager.SetVolume(0.3f);
        MusicManager.SetVolume(0.2f);
        // AudioManager's volume is the sound volume NGUI uses; the menu music is the AudioSource
        // on the UI camera's object.
        Assert.Equal(0.3f, NGUITools.soundVolume);
        Assert.Equal(0.2f, menuMusic.volume);
        // Synchronize stores both volumes before Restart, so the new scene can read them back.
        Valbezo.Game.UserSettings.Instance.Synchronize();

        Restart();
        // New managers in a fresh scene read the stored volumes when loaded: music 0.2, and sound
        // 0.3 as shown by the log line.
        EngineHost.RegisterScene("Audio", () =>
        {
            new GameObject("Sound").AddComponent<AudioManager>();
            GameObject music = new GameObject("Music");
            music.AddComponent<AudioSource>();
            music.AddComponent<MusicManager>();
        });
        EngineHost.LoadScene("Audio");
        EngineHost.Step();
        Assert.Equal(0.2f, GameObject.Find("Music").GetComponent<AudioSource>().volume);
        Assert.Contains("[AudioManager] Volume = 0.3", EngineHost.Log);
        Assert.Equal(0.3f, NGUITools.soundVolume);
    }

    [Fact]
    public void Localisation_EnglishTextMissingKeyLanguageEventsAndKeyLocLabel()
    {
        Assert.Equal("OK", LocManager.GetLocalisation("Menu_Ok"));
        // A missing key comes back as the key itself.
        Assert.Equal("No_Such_Key", LocManager.GetLocalisation("No_Such_Key"));

        UILabel label = new GameObject("Label").AddComponent<UILabel>();
        label.text = "raw";
        // An empty KeyLoc leaves the label's text unchanged.
        label.KeyLoc = "";
        Assert.Equal("raw", label.text);
        label.KeyLoc = "Menu_Play";
        Assert.Equal("Play", label.text);

        int gui = 0, preloading = 0;
        LocManager.LanguageHasChanged onGui = () => gui++, onPreloading = () => preloading++;
        LocManager.EventLanguageHasChangedForGUI += onGui;
        LocManager.EventLanguageHasChangedForPreloading += onPreloading;
        try
        {
            // Registering the French file under Loc/TextData_fre gives the switch something to
            // load; forcing French with true fires each event once and relabels the label to
            // "Jouer".
            EngineHost.RegisterResource("Loc/TextData_fre", new TextAsset("TextData_fre", System.Text.Encoding.UTF8.GetBytes("<TextData><TextEntry key=\"Menu_Play\" text=\"Jouer\"/></TextData>")));
            LocManager.ForceCurrentLanguage(LocManager.AvailableLanguages.French, true);
            Assert.Equal((1, 1), (gui, preloading));
            Assert.Equal("Jouer", label.text);

            // A language without its file keeps the current texts.
            LocManager.ForceCurrentLanguage(LocManager.AvailableLanguages.German, true);
            // German has no registered file, so neither counter moves and the French text stays.
            Assert.Equal((1, 1), (gui, preloading));
            Assert.Equal("Jouer", LocManager.GetLocalisation("Menu_Play"));
        }
        finally
        {
            // The finally block restores English even if an assert failed, so later tests see
            // English texts and no leftover handlers.
            LocManager.ForceCurrentLanguage(LocManager.AvailableLanguages.English, false);
            LocManager.EventLanguageHasChangedForGUI -= onGui;
            LocManager.EventLanguageHasChangedForPreloading -= onPreloading;
        }
        // Once English is restored, the label shows "Play" again.
        Assert.Equal("Play", label.text);
    }
}
