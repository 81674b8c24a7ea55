// Part of the Unity engine stand-in: Unity is the game's host and is not rebuilt here.
// The object registry: adding components, activation and the lifecycle messages, destroying, finding, SendMessage.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        internal static int s_PrefabBuildDepth;
        internal static int s_DeferWake;
        static long s_Serial;
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<WeakReference<Object>> s_Assets = new List<WeakReference<Object>>();
        static readonly List<KeyValuePair<Object, double>> s_DestroyQueue = new List<KeyValuePair<Object, double>>();
        internal static readonly List<ITicker> s_Tickers = new List<ITicker>();

        internal static void RegisterGameObject(GameObject go)
        {
            go.m_Serial = ++s_Serial;
            s_Objects.Add(go);
        }

        internal static void RegisterAsset(Object o)
        {
            if (s_Assets.Count > 4096 && s_Assets.Count % 1024 == 0) s_Assets.RemoveAll(w => !w.TryGetTarget(out _));
            s_Assets.Add(new WeakReference<Object>(o));
        }

        /// <summary>Live game objects of the scene (not prefabs), in creation order.</summary>
        internal static IEnumerable<GameObject> SceneObjects()
        {
            for (int i = 0; i < s_Objects.Count; i++)
            {
                GameObject go = s_Objects[i];
                if (!go.m_Destroyed && !go.m_Asset) yield return go;
            }
        }

        internal static void MarkAsset(GameObject go)
        {
            foreach (Transform t in go.transform.SelfAndDescendants()) t.m_GameObject.m_Asset = true;
        }

        // ---- Components and activation ----

        internal static Component AddComponent(GameObject go, Type type, bool addRequired)
        {
            // Unity throws a MissingReferenceException when AddComponent is called on a destroyed
            // game object. This stub only logs an error and returns null.
            if ((object)go == null || go.m_Destroyed) { Debug.LogError("AddComponent on a destroyed game object."); return null; }
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface)
            {
                Debug.LogError("AddComponent asking for invalid type " + type);
                return null;
            }
            if (type == typeof(Transform)) return null;
            if (addRequired)
            {
                foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                    foreach (Type req in rc.m_Types)
                        if (req != null && !req.IsAbstract && go.GetComponent(req) == null) AddComponent(go, req, true);
            }
            Component c;
            try { c = (Component)Activator.CreateInstance(type, true); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
            c.m_GameObject = go;
            go.m_Components.Add(c);
            c.OnAttached();
            if (c is MonoBehaviour mb)
            {
                s_Behaviours.Add(mb);
                SyncBehaviour(mb);
            }
            else if (c is Behaviour b) SyncEngineBehaviour(b);
            return c;
        }

        /// <summary>Brings a script's Awake/OnEnable/OnDisable up to date with its object's activity and enabled flag.</summary>
        internal static void SyncBehaviour(MonoBehaviour mb)
        {
            GameObject go = mb.m_GameObject;
            if (mb.m_Destroyed || go == null || go.m_Destroyed || go.m_Asset || s_DeferWake > 0) return;
            bool active = go.activeInHierarchy;
            if (active && !mb.m_Awoken)
            {
                mb.m_Awoken = true;
                CallMessage(mb, "Awake", null, true);
                if (mb.m_Destroyed) return;
                active = go.activeInHierarchy;
            }
            bool want = active && mb.enabled && mb.m_Awoken;
            if (want && !mb.m_Live)
            {
                mb.m_Live = true;
                CallMessage(mb, "OnEnable", null, true);
            }
            else if (!want && mb.m_Live)
            {
                mb.m_Live = false;
                CallMessage(mb, "OnDisable", null, true);
            }
            if (!active) StopCoroutines(mb);
        }

        internal static void SyncEngineBehaviour(Behaviour b)
        {
            GameObject go = b.m_GameObject;
            if (b.m_Destroyed || go == null || go.m_Destroyed || go.m_Asset || s_DeferWake > 0) return;
            bool want = b.enabled && go.activeInHierarchy;
            if (want == b.m_EngineLive) return;
            b.m_EngineLive = want;
            b.OnLiveChanged(want);
        }

        /// <summary>Brings every behaviour under the object up to date, parents before children.</summary>
        internal static void SyncHierarchy(GameObject root)
        {
            if (s_DeferWake > 0 || root.m_Asset) return;
            foreach (Transform t in root.transform.SelfAndDescendants())
                foreach (Component c in t.m_GameObject.m_Components.ToArray())
                {
                    if (c is MonoBehaviour mb) SyncBehaviour(mb);
                    else if (c is Behaviour b) SyncEngineBehaviour(b);
                }
        }

        // ---- Destroy ----

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (!obj) return;
            if (obj is Transform) { Debug.LogError("Destroying the Transform component is not permitted. Destroy the GameObject instead."); return; }
            s_DestroyQueue.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + Math.Max(0f, delay)));
        }

        static void ProcessDestroys()
        {
            if (s_DestroyQueue.Count == 0) return;
            var due = s_DestroyQueue.Where(e => e.Value <= Time.s_Time + TimeEpsilon).ToList();
            s_DestroyQueue.RemoveAll(e => e.Value <= Time.s_Time + TimeEpsilon);
            foreach (var e in due) DestroyNow(e.Key);
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.m_Destroyed) return;
            if (obj is GameObject go) DestroyGameObject(go);
            else if (obj is Transform) Debug.LogError("Destroying the Transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component c) DestroyComponent(c);
            else obj.m_Destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            List<Transform> all = go.transform.SelfAndDescendants().ToList();
            foreach (Transform t in all)
                foreach (Component c in t.m_GameObject.m_Components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb.m_Live) { mb.m_Live = false; CallMessage(mb, "OnDisable", null, true); }
                    else if (c is Behaviour b && !(c is MonoBehaviour) && b.m_EngineLive) { b.m_EngineLive = false; b.OnLiveChanged(false); }
                }
            foreach (Transform t in all)
                foreach (Component c in t.m_GameObject.m_Components.ToArray())
                    if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroying) { mb.m_Destroying = true; CallMessage(mb, "OnDestroy", null, true); }
            foreach (Transform t in all)
            {
                foreach (Component c in t.m_GameObject.m_Components)
                {
                    if (c.m_Destroyed) continue;
                    c.m_Destroyed = true;
                    c.OnDetached();
                    if (c is MonoBehaviour mb) ForgetBehaviour(mb);
                }
                t.m_GameObject.m_Destroyed = true;
            }
            Transform p = go.transform.m_Parent;
            if (p != null) p.m_Children.Remove(go.transform);
        }

        static void DestroyComponent(Component c)
        {
            // Unity refuses to remove a component that another component on the same object names
            // in RequireComponent, and logs an error. This stub destroys it regardless.
            if (c is MonoBehaviour mb)
            {
                if (mb.m_Live) { mb.m_Live = false; CallMessage(mb, "OnDisable", null, true); }
                if (mb.m_Awoken && !mb.m_Destroying) { mb.m_Destroying = true; CallMessage(mb, "OnDestroy", null, true); }
                ForgetBehaviour(mb);
            }
            else if (c is Behaviour b && b.m_EngineLive) { b.m_EngineLive = false; b.OnLiveChanged(false); }
            if (c.m_Destroyed) return;
            c.m_Destroyed = true;
            c.OnDetached();
            c.m_GameObject?.m_Components.Remove(c);
        }

        static void ForgetBehaviour(MonoBehaviour mb)
        {
            StopCoroutines(mb);
        }

        static void Compact()
        {
            s_Objects.RemoveAll(g => g.m_Destroyed);
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
            s_Tickers.RemoveAll(t => ((Component)t).m_Destroyed);
        }

        // ---- Finding ----

        internal static Object[] FindObjects(Type type, bool includeAll, bool firstOnly)
        {
            var found = new List<Object>();
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (go.m_Destroyed || (!includeAll && (go.m_Asset || !go.activeInHierarchy))) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.m_Components)
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) found.Add(c);
                if (firstOnly && found.Count > 0) break;
            }
            if (!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
                foreach (WeakReference<Object> w in s_Assets.ToArray())
                    if (w.TryGetTarget(out Object o) && !o.m_Destroyed && type.IsInstanceOfType(o)) found.Add(o);
            Type element = typeof(Object).IsAssignableFrom(type) ? type : typeof(Object);
            Array arr = Array.CreateInstance(element, found.Count);
            for (int i = 0; i < found.Count; i++) arr.SetValue(found[i], i);
            return (Object[])arr;
        }

        // ---- Messages by name ----

        static readonly Dictionary<(Type, string), MethodInfo[]> s_MethodCache = new Dictionary<(Type, string), MethodInfo[]>();

        /// <summary>Script methods with that name and at most one parameter, most derived first, private and inherited ones included.</summary>
        internal static MethodInfo[] MethodsNamed(Type type, string name)
        {
            if (s_MethodCache.TryGetValue((type, name), out MethodInfo[] found)) return found;
            var list = new List<MethodInfo>();
            for (Type t = type; t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) list.Add(m);
            found = list.ToArray();
            s_MethodCache[(type, name)] = found;
            return found;
        }

        static MethodInfo Pick(MethodInfo[] methods, object value, bool noArgument)
        {
            if (value != null)
                foreach (MethodInfo m in methods)
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1 && ps[0].ParameterType.IsInstanceOfType(value)) return m;
                }
            foreach (MethodInfo m in methods) if (m.GetParameters().Length == 0) return m;
            if (value == null && !noArgument) foreach (MethodInfo m in methods) return m;
            return null;
        }

        /// <summary>Calls a script method by name with zero or one argument (a missing argument is the default value,
        /// unless noArgument asks for a parameterless method); an IEnumerator result runs as a coroutine.</summary>
        internal static bool CallMessage(MonoBehaviour mb, string name, object value = null, bool noArgument = false)
        {
            MethodInfo[] methods = MethodsNamed(mb.GetType(), name);
            if (methods.Length == 0) return false;
            MethodInfo m = Pick(methods, value, noArgument);
            if (m == null) return false;
            object result = Invoke(mb, m, value);
            if (result is IEnumerator routine && mb.m_GameObject != null && !mb.m_Destroyed) StartCoroutine(mb, routine);
            return true;
        }

        static object Invoke(MonoBehaviour mb, MethodInfo m, object value)
        {
            object[] args = null;
            if (m.GetParameters().Length == 1)
            {
                Type pt = m.GetParameters()[0].ParameterType;
                args = new[] { value ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
            }
            try { return m.Invoke(mb, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
        }

        internal static bool Deliver(GameObject go, string methodName, object value)
        {
            if ((object)go == null || go.m_Destroyed || go.m_Asset || !go.activeInHierarchy) return false;
            bool any = false;
            foreach (Component c in go.m_Components.ToArray())
                if (c is MonoBehaviour mb && !mb.m_Destroyed)
                    any |= CallMessage(mb, methodName, value);
            return any;
        }
    }

    /// <summary>Engine components that advance with time (animation, audio).</summary>
    internal interface ITicker
    {
        void Tick(float deltaTime);
    }
}
