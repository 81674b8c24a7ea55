// Part of the Unity engine stand-in: Unity is the game's host and is not rebuilt here.
// Instantiate's copy of serialized state, and the placeholders for references a scene builder leaves unset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        static readonly Assembly s_EngineAssembly = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> s_FieldCache = new Dictionary<Type, FieldInfo[]>();
        static readonly HashSet<(Object, string)> s_LeftUnset = new HashSet<(Object, string)>();
        const int MaxPlaceholderDepth = 2;

        // ---- Instantiate ----

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent, bool worldSpace)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = original.CloneAsset();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root;
            s_DeferWake++;
            try
            {
                root = CopyHierarchy(source, map);
                foreach (KeyValuePair<Object, Object> pair in map.ToList())
                    if (pair.Key is Component c && !(c is Transform)) CopySerializedFields(c, pair.Value, map);
                root.name = source.name + "(Clone)";
                if (parent != null) root.transform.SetParent(parent, worldSpace);
                if (position.HasValue) root.transform.position = position.Value;
                if (rotation.HasValue) root.transform.rotation = rotation.Value;
            }
            finally { s_DeferWake--; }
            if (s_DeferWake == 0) SyncHierarchy(root);
            return original is GameObject ? root : map[original];
        }

        static GameObject CopyHierarchy(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer, isStatic = src.isStatic };
            go.m_ActiveSelf = src.m_ActiveSelf;
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            foreach (Component c in src.m_Components)
            {
                if (c.m_Destroyed || c is Transform) continue;
                Component n;
                try { n = (Component)Activator.CreateInstance(c.GetType(), true); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); continue; }
                n.m_GameObject = go;
                go.m_Components.Add(n);
                n.OnAttached();
                if (n is MonoBehaviour mb) s_Behaviours.Add(mb);
                map[c] = n;
            }
            foreach (Transform child in src.transform.m_Children)
            {
                GameObject cg = CopyHierarchy(child.m_GameObject, map);
                cg.transform.m_Parent = go.transform;
                go.transform.m_Children.Add(cg.transform);
            }
            return go;
        }

        static void CopySerializedFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(src.GetType()))
                if (TryCopyValue(f.GetValue(src), map, 0, out object copy)) f.SetValue(dst, copy);
        }

        /// <summary>Copies a serialized value: Unity objects by reference (remapped into the clone), the rest by value.</summary>
        static bool TryCopyValue(object v, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = v;
            // A null value is copied as null here. Unity's serializer gives a null field of a
            // serializable class, array or list a new empty value, so a Unity clone would hold an
            // instance where this copy holds null.
            if (v == null) return true;
            if (v is Object o) { if (map.TryGetValue(o, out Object m)) result = m; return true; }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string) return true;
            if (depth > 10) { result = null; return true; }
            if (t.IsArray)
            {
                var src = (Array)v;
                Array arr = Array.CreateInstance(t.GetElementType(), src.Length);
                for (int i = 0; i < src.Length; i++)
                    arr.SetValue(TryCopyValue(src.GetValue(i), map, depth + 1, out object e) ? e : src.GetValue(i), i);
                result = arr;
                return true;
            }
            if (IsList(t))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v) list.Add(TryCopyValue(item, map, depth + 1, out object e) ? e : item);
                result = list;
                return true;
            }
            if (t.IsValueType)
            {
                if (t.Assembly == s_EngineAssembly) return true;
                foreach (FieldInfo f in SerializedFields(t))
                    if (TryCopyValue(f.GetValue(v), map, depth + 1, out object e)) f.SetValue(v, e);
                return true;
            }
            if (!IsSerializableLeaf(t)) return true;
            // The copy takes the value's runtime type. Unity stores plain serialized class fields
            // by their declared type, so in Unity a derived instance comes back as the base type.
            object copy = Create(t);
            foreach (FieldInfo f in SerializedFields(t))
                if (TryCopyValue(f.GetValue(v), map, depth + 1, out object e)) f.SetValue(copy, e);
            result = copy;
            return true;
        }

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        static object Create(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        /// <summary>Fields Unity saves: public or [SerializeField], not static, readonly, [NonSerialized] or of an unsaved type.
        /// The engine's own component fields are all saved unless [NonSerialized].</summary>
        static FieldInfo[] SerializedFields(Type type)
        {
            if (s_FieldCache.TryGetValue(type, out FieldInfo[] cached)) return cached;
            var list = new List<FieldInfo>();
            for (Type k = type; k != null && k != typeof(object) && k != typeof(Object); k = k.BaseType)
            {
                bool engine = k.Assembly == s_EngineAssembly;
                foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsLiteral) continue;
                    if (engine) { if (!f.IsInitOnly) list.Add(f); continue; }
                    if (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
                    if (IsSerializableType(f.FieldType)) list.Add(f);
                }
            }
            cached = list.ToArray();
            s_FieldCache[type] = cached;
            return cached;
        }

        static bool IsSerializableType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableLeaf(t.GetElementType());
            if (IsList(t)) return IsSerializableLeaf(t.GetGenericArguments()[0]);
            return IsSerializableLeaf(t);
        }

        static bool IsSerializableLeaf(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray || t.IsAbstract || t.IsInterface || t.IsPointer || t.ContainsGenericParameters) return false;
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.Assembly == s_EngineAssembly) return t.IsValueType || t.IsSerializable;
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return t.IsSerializable;
        }

        // ---- Placeholders ----

        /// <summary>Marks serialized reference fields that the placeholder walk must leave null.</summary>
        public static void LeaveUnset(Object component, params string[] fieldNames)
        {
            foreach (string n in fieldNames) s_LeftUnset.Add((component, n));
        }

        /// <summary>
        /// Gives every script under root a value for each serialized field left unset (not those [HideInInspector] marks): a blank child game object named after
        /// the field carrying a component of the field's type, a blank asset, an empty array or list, an empty string, or a
        /// new serializable object. Awake of the new objects comes after the walk.
        /// </summary>
        public static void FillPlaceholders(GameObject root)
        {
            // Unity has no such step: a serialized reference left unassigned there stays null.
            // Code that runs after this walk therefore finds objects that Unity would not give it.
            if (!root) return;
            s_DeferWake++;
            try
            {
                foreach (Transform t in root.transform.SelfAndDescendants().ToList())
                    foreach (Component c in t.m_GameObject.m_Components.ToArray())
                        if (c.GetType().Assembly != s_EngineAssembly) FillObject(c, c, 0, 0);
            }
            finally { s_DeferWake--; }
            if (s_DeferWake == 0) SyncHierarchy(root);
        }

        static void FillObject(object target, Component owner, int depth, int placeholderDepth)
        {
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                if (f.DeclaringType.Assembly == s_EngineAssembly) continue;
                if (target is Object o && s_LeftUnset.Contains((o, f.Name))) continue;
                if (f.IsDefined(typeof(HideInInspector), false)) continue;
                Type ft = f.FieldType;
                object v = f.GetValue(target);
                if (v == null)
                {
                    if (ft == typeof(string)) v = "";
                    else if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (IsList(ft)) v = Activator.CreateInstance(ft);
                    else if (typeof(Object).IsAssignableFrom(ft)) v = MakePlaceholder(ft, f.Name, owner, placeholderDepth);
                    else if (depth < 7 && !ft.IsValueType && IsSerializableLeaf(ft))
                    {
                        v = Create(ft);
                        FillObject(v, owner, depth + 1, placeholderDepth);
                    }
                    if (v != null) f.SetValue(target, v);
                    continue;
                }
                if (depth >= 7 || v is Object || v is string || ft.IsPrimitive || ft.IsEnum) continue;
                if (v is IList items && (ft.IsArray || IsList(ft)))
                {
                    foreach (object item in items)
                        if (item != null && IsPlain(item.GetType())) FillObject(item, owner, depth + 1, placeholderDepth);
                }
                else if (IsPlain(v.GetType()))
                {
                    FillObject(v, owner, depth + 1, placeholderDepth);
                    if (ft.IsValueType) f.SetValue(target, v);
                }
            }
        }

        static bool IsPlain(Type t)
            => !t.IsPrimitive && !t.IsEnum && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
               && t.Assembly != s_EngineAssembly && IsSerializableLeaf(t);

        static Object MakePlaceholder(Type type, string fieldName, Component owner, int placeholderDepth)
        {
            if (placeholderDepth >= MaxPlaceholderDepth) return null;
            if (type == typeof(Renderer)) type = typeof(MeshRenderer);
            else if (type == typeof(Collider)) type = typeof(BoxCollider);
            else if (type == typeof(Texture)) type = typeof(Texture2D);
            if (type == typeof(GameObject) || type == typeof(Transform) || type == typeof(Component))
            {
                var go = new GameObject(fieldName);
                go.transform.SetParent(owner.transform, false);
                return type == typeof(GameObject) ? (Object)go : go.transform;
            }
            if (type.IsAbstract || type.IsInterface || type == typeof(Object)) return null;
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (type == typeof(Behaviour) || type == typeof(MonoBehaviour)) return null;
                var go = new GameObject(fieldName);
                go.transform.SetParent(owner.transform, false);
                Component c = AddComponent(go, type, true);
                if (c != null && type.Assembly != s_EngineAssembly) FillObject(c, c, 0, placeholderDepth + 1);
                return c;
            }
            try
            {
                var asset = (Object)Activator.CreateInstance(type, true);
                asset.name = fieldName;
                return asset;
            }
            catch (Exception) { return null; }
        }
    }
}
