// Part of the Unity engine stand-in: Unity is the game's host and is not rebuilt here.
// The base of every engine object: identity, name, Unity's null semantics, instantiate and destroy.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;

        [NonSerialized] internal int m_InstanceID;
        [NonSerialized] internal bool m_Destroyed;
        [NonSerialized] internal bool m_DontDestroyOnLoad;
        [NonSerialized] string m_Name = "";

        public Object()
        {
            m_InstanceID = ++s_NextId;
            if (!(this is Component) && !(this is GameObject)) EngineHost.RegisterAsset(this);
        }

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName() => m_Name;
        internal virtual void SetName(string value) { m_Name = value ?? ""; }

        /// <summary>Alive: not destroyed, and for a component, attached to a game object.</summary>
        internal virtual bool Exists => !m_Destroyed;

        public override string ToString() => Exists ? name + " (" + GetType().FullName + ")" : "null";

        public override bool Equals(object other)
        {
            if (other == null) return !Exists;
            Object o = other as Object;
            return (object)o != null && (ReferenceEquals(this, o) || this == o);
        }

        public override int GetHashCode() => m_InstanceID;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || !a.Exists;
            bool bNull = (object)b == null || !b.Exists;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => (object)o != null && o.Exists;

        /// <summary>A copy of a non-scene object (texture, material, clip...); the default copies its fields.</summary>
        internal virtual Object CloneAsset()
        {
            Object copy = (Object)MemberwiseClone();
            copy.m_InstanceID = ++s_NextId;
            copy.m_Destroyed = false;
            copy.m_DontDestroyOnLoad = false;
            EngineHost.RegisterAsset(copy);
            return copy;
        }

        // ---- Instantiate ----

        public static T Instantiate<T>(T original) where T : Object => (T)EngineHost.Clone(original, null, null, null, false);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => (T)EngineHost.Clone(original, position, rotation, null, false);

        // ---- Destroy ----

        /// <summary>Destroys the object at the end of the frame; until then it stays usable.</summary>
        public static void Destroy(Object obj) { EngineHost.QueueDestroy(obj, 0f); }

        /// <summary>Keeps the object's root game object (and its children) through level loads.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            if (!target) return;
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.m_DontDestroyOnLoad = true;
            else target.m_DontDestroyOnLoad = true;
        }

        // ---- Find ----

        public static Object FindObjectOfType(Type type)
        {
            Object[] all = EngineHost.FindObjects(type, false, true);
            return all.Length > 0 ? all[0] : null;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object[] FindObjectsOfType(Type type) => EngineHost.FindObjects(type, false, false);

        public static T[] FindObjectsOfType<T>() where T : Object => (T[])EngineHost.FindObjects(typeof(T), false, false);
    }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
