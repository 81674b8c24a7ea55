// Part of the Unity engine stand-in: Unity is the game's host and is not rebuilt here.
// The Android bridge. No Android device or Java plug-in exists here: objects can be made but are empty, and every call
// does nothing and answers the default value (null for objects and strings), so callers take their "plug-in missing" paths.
// A Java class that has a stand-in (a loaded class of the same full name, e.g. com.valbezo.billinghub.BillingHubPlugin)
// is reached instead: a class's calls go to its static methods, an object it answered to that object's methods.
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        readonly Type m_Class;
        readonly object m_Instance;

        public AndroidJavaObject(string className, params object[] args)
        {
            m_Class = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className)).FirstOrDefault(t => t != null);
        }

        AndroidJavaObject(object instance) { m_Class = instance.GetType(); m_Instance = instance; }

        public void Call(string methodName, params object[] args) { Invoke(m_Instance, methodName, args); }
        public ReturnType Call<ReturnType>(string methodName, params object[] args) => Answer<ReturnType>(Invoke(m_Instance, methodName, args));
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) => Answer<ReturnType>(Invoke(null, methodName, args));
        public void Dispose() { }

        object Invoke(object target, string methodName, object[] args)
        {
            MethodInfo method = m_Class?.GetMethod(methodName, BindingFlags.Public | (target == null ? BindingFlags.Static : BindingFlags.Instance));
            return method == null ? null : method.Invoke(target, args);
        }

        static ReturnType Answer<ReturnType>(object value)
        {
            if (typeof(ReturnType) == typeof(AndroidJavaObject) && value != null) return (ReturnType)(object)new AndroidJavaObject(value);
            return value is ReturnType answer ? answer : default(ReturnType);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

namespace UnityEngine.Assertions
{
    /// <summary>The game imports this namespace but calls none of its assertions.</summary>
    public static class Assert { }
}
