// Part of the Unity engine stand-in: Unity is the game's host and is not rebuilt here.
// The host's side of the engine: scenes, the frame loop, quitting, resetting, and test inputs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Drives the stand-in engine. The host registers scene builders, loads a scene and steps frames.
    /// Each frame: Start for new scripts, FixedUpdate, Update, coroutines, animation/audio,
    /// LateUpdate, OnGUI, end-of-frame coroutines, destroys, pending level loads, then time advances.
    /// </summary>
    public static partial class EngineHost
    {
        static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        static readonly List<string> s_SceneOrder = new List<string>();
        static string s_PendingLevel;
        static AsyncOperation s_PendingOp;
        internal static bool s_InFrame;

        /// <summary>Game time advanced by each frame (before Time.timeScale).</summary>
        public static float FrameStep { get; set; } = 1f / 30f;

        /// <summary>Set by Application.Quit: the host should stop its loop and call Quit().</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Every console line written through Debug (with its "Warning: "/"Error: " prefix).</summary>
        public static readonly List<string> Log = new List<string>();

        /// <summary>Exceptions thrown by scripts and caught by the engine (they are also logged).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>Whether Debug output goes to the console too (it is always kept in Log).</summary>
        public static bool EchoToConsole { get; set; } = true;

        /// <summary>URLs that the game asked to open with Application.OpenURL.</summary>
        public static readonly List<string> OpenedURLs = new List<string>();

        /// <summary>When above zero, playing an unknown animation name creates a clip of this length instead of failing.</summary>
        public static float DefaultAnimationClipLength { get; set; }

        // ---- Scenes ----

        public static void RegisterScene(string name, Action build)
        {
            if (!s_Scenes.ContainsKey(name)) s_SceneOrder.Add(name);
            s_Scenes[name] = build;
        }

        public static bool HasScene(string name) => name != null && s_Scenes.ContainsKey(name);

        /// <summary>Loads a registered scene at once (outside the frame loop): destroys the old scene, builds the new one.</summary>
        public static void LoadScene(string name)
        {
            if (!HasScene(name)) { Debug.LogError("Level '" + name + "' couldn't be loaded because it is not registered."); return; }
            LoadNow(name, null);
        }

        internal static void RequestLoad(string name, AsyncOperation op)
        {
            if (!HasScene(name))
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it is not registered.");
                return;
            }
            if (s_InFrame || Application.s_IsLoadingLevel)
            {
                // At the end of the frame, as Unity does (a load asked while loading waits for the next frame's end).
                s_PendingLevel = name;
                s_PendingOp = op;
                Application.s_IsLoadingLevel = true;
            }
            else LoadNow(name, op);
        }

        static void LoadNow(string name, AsyncOperation op)
        {
            Application.s_IsLoadingLevel = true;
            ProcessDestroys();
            foreach (GameObject go in s_Objects.ToArray())
                if (!go.m_Destroyed && !go.m_Asset && go.transform.m_Parent == null && !go.m_DontDestroyOnLoad)
                    DestroyNow(go);
            Compact();
            Application.s_LoadedLevelName = name;
            Application.s_LoadedLevel = s_SceneOrder.IndexOf(name);
            BuildScene(s_Scenes[name]);
            Application.s_IsLoadingLevel = false;
            op?.Complete();
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (!mb.m_Destroyed && mb.m_Awoken) CallMessage(mb, "OnLevelWasLoaded", Application.s_LoadedLevel);
        }

        /// <summary>Runs a builder with Awake deferred, fills unset references with placeholders, then wakes the new objects.</summary>
        static void BuildScene(Action build)
        {
            long before = s_Serial;
            s_DeferWake++;
            try { build(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { s_DeferWake--; }
            List<GameObject> roots = s_Objects.Where(g => g.m_Serial > before && !g.m_Destroyed && !g.m_Asset
                && (g.transform.m_Parent == null || g.transform.m_Parent.m_GameObject.m_Serial <= before)).ToList();
            foreach (GameObject r in roots) FillPlaceholders(r);
            if (s_DeferWake == 0)
                foreach (GameObject r in roots) if (!r.m_Destroyed) SyncHierarchy(r);
        }

        /// <summary>Builds a prefab: objects made inside the builder stay outside the scene (no Awake, no Update,
        /// not found by Find) until instantiated. Unset references get placeholders.</summary>
        public static GameObject BuildPrefab(string name, Action<GameObject> build)
        {
            s_PrefabBuildDepth++;
            GameObject root;
            try
            {
                root = new GameObject(name);
                build?.Invoke(root);
                FillPlaceholders(root);
            }
            finally { s_PrefabBuildDepth--; }
            return root;
        }

        /// <summary>Makes Resources.Load(path) answer this object (a prefab, a clip, a text...).</summary>
        public static void RegisterResource(string path, Object obj) { Resources.s_Registered[Resources.Normalize(path)] = obj; }

        // ---- The frame loop ----

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            if (s_InFrame) throw new InvalidOperationException("EngineHost.Step called from inside a frame.");
            s_InFrame = true;
            try
            {
                Input.BeginFrame();
                Time.s_DeltaTime = FrameStep * Time.timeScale;
                RunStarts();
                ForEachLive("FixedUpdate");
                ForEachLive("Update");
                RunCoroutines(false);
                foreach (ITicker t in s_Tickers.ToArray()) if (!((Component)t).m_Destroyed) t.Tick(Time.deltaTime);
                ProcessDestroys();
                ForEachLive("LateUpdate");
                GUI.BeginPass();
                ForEachLive("OnGUI");
                GUI.EndPass();
                s_InEndOfFrame = true;
                RunCoroutines(true);
                s_InEndOfFrame = false;
                ProcessDestroys();
                if (s_PendingLevel != null)
                {
                    string level = s_PendingLevel;
                    s_PendingLevel = null;
                    LoadNow(level, s_PendingOp);
                }
                Compact();
                Input.EndFrame();
            }
            finally
            {
                s_InFrame = false;
                s_InEndOfFrame = false;
            }
            Time.s_Time += FrameStep * Time.timeScale;
            Time.s_UnscaledTime += FrameStep;
            Time.s_FrameCount++;
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count && !QuitRequested; i++) Step();
        }

        /// <summary>Runs frames for that much game time.</summary>
        public static void RunSeconds(float seconds) { RunFrames(Mathf.CeilToInt(seconds / FrameStep - 1e-4f)); }

        /// <summary>Runs frames until the condition holds (checked before each frame); false if maxFrames ran out.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                if (QuitRequested) return false;
                Step();
            }
            return condition();
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 8; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                {
                    if (mb.m_Destroyed || !mb.m_Live || mb.m_Started) continue;
                    mb.m_Started = true;
                    any = true;
                    CallMessage(mb, "Start", null, true);
                }
                if (!any) break;
            }
        }

        static void ForEachLive(string message)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (!mb.m_Destroyed && mb.m_Live && mb.m_Started) CallMessage(mb, message, null, true);
        }

        // ---- Application events ----

        /// <summary>Quits the application: OnApplicationQuit to every live script, PlayerPrefs saved, then every object destroyed.</summary>
        public static void Quit()
        {
            QuitRequested = true;
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (!mb.m_Destroyed && mb.m_Awoken) CallMessage(mb, "OnApplicationQuit", null, true);
            PlayerPrefs.Save();
            foreach (GameObject go in s_Objects.ToArray())
                if (!go.m_Destroyed && !go.m_Asset && go.transform.m_Parent == null) DestroyNow(go);
            Compact();
        }

        /// <summary>
        /// Starts clean: every object dropped (without messages), scenes, resources, time, input, GUI presses, log and
        /// the PlayerPrefs cache cleared. The PlayerPrefs file stays, so a reset is also a restart of the game.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in s_Objects)
            {
                go.m_Destroyed = true;
                foreach (Component c in go.m_Components) c.m_Destroyed = true;
            }
            foreach (WeakReference<Object> w in s_Assets) if (w.TryGetTarget(out Object o)) o.m_Destroyed = true;
            s_Objects.Clear();
            s_Behaviours.Clear();
            s_Assets.Clear();
            s_Tickers.Clear();
            s_DestroyQueue.Clear();
            s_Coroutines.Clear();
            s_Scenes.Clear();
            s_SceneOrder.Clear();
            s_PendingLevel = null;
            s_PendingOp = null;
            s_LeftUnset.Clear();
            s_DeferWake = 0;
            s_PrefabBuildDepth = 0;
            s_InFrame = false;
            QuitRequested = false;
            FrameStep = 1f / 30f;
            Log.Clear();
            Exceptions.Clear();
            OpenedURLs.Clear();
            Time.ResetState();
            Input.ResetState();
            GUI.ResetState();
            Screen.ResetState();
            Application.ResetState();
            Resources.ResetState();
            Caching.ResetState();
            PlayerPrefs.DropCache();
            DefaultAnimationClipLength = 0;
        }

        // ---- Test inputs ----

        /// <summary>The first GUI.Button drawn with this text in the next OnGUI pass answers true; unmatched, the press is dropped.</summary>
        public static void PressGUIButton(string text) { GUI.s_PressedButton = text; }

        /// <summary>Texts of the GUI buttons drawn in the last OnGUI pass.</summary>
        public static IList<string> LastGUIButtons => GUI.s_LastButtons.AsReadOnly();

        /// <summary>Texts of the GUI labels and boxes drawn in the last OnGUI pass.</summary>
        public static IList<string> LastGUILabels => GUI.s_LastLabels.AsReadOnly();

        /// <summary>The key goes down in the next frame (GetKeyDown and GetKey true) and up in the frame after.</summary>
        public static void SetKeyDown(KeyCode key) { Input.s_PendingTap.Add(key); }

        /// <summary>Holds or releases a key from the next frame on.</summary>
        public static void SetKey(KeyCode key, bool held) { if (held) Input.s_PendingDown.Add(key); else Input.s_PendingUp.Add(key); }

        public static void SetMousePosition(Vector3 position) { Input.mousePosition = position; }

        /// <summary>Holds or releases a mouse button from the next frame on (GetMouseButtonDown/Up for that frame).</summary>
        public static void SetMouseButton(int button, bool held) { SetKey(KeyCode.Mouse0 + button, held); }

        /// <summary>A click: the button goes down in the next frame and up in the frame after.</summary>
        public static void ClickMouse(int button, Vector3 position) { Input.mousePosition = position; SetKeyDown(KeyCode.Mouse0 + button); }

        /// <summary>The touches seen in the next frame only.</summary>
        public static void SetTouches(params Touch[] touches) { Input.s_PendingTouches = touches ?? new Touch[0]; }
    }

    public static class Time
    {
        internal static double s_Time, s_UnscaledTime;
        internal static float s_DeltaTime = 1f / 30f;
        internal static int s_FrameCount;
        static float s_TimeScale = 1f;

        internal static void ResetState()
        {
            s_Time = s_UnscaledTime = 0;
            s_FrameCount = 0;
            s_TimeScale = 1f;
            s_DeltaTime = EngineHost.FrameStep;
        }

        public static float time => (float)s_Time;
        public static float deltaTime => s_DeltaTime;
        public static float realtimeSinceStartup => (float)s_UnscaledTime;
        public static int frameCount => s_FrameCount;

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = Math.Max(0f, value); }
        }
    }
}
