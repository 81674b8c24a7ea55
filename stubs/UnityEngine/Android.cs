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
        public void CallStatic(string methodName, params object[] args) { Invoke(null, methodName, args); }
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) => Answer<ReturnType>(Invoke(null, methodName, args));
        public FieldType Get<FieldType>(string fieldName) => default(FieldType);
        public void Set<FieldType>(string fieldName, FieldType val) { }
        public FieldType GetStatic<FieldType>(string fieldName) => default(FieldType);
        public void SetStatic<FieldType>(string fieldName, FieldType val) { }
        public IntPtr GetRawObject() => IntPtr.Zero;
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
    /// <summary>Development-build assertions: a failure is logged as an error, not thrown.</summary>
    public static class Assert
    {
        static void Check(bool ok, string what, string message)
        {
            if (!ok) Debug.LogAssertion("Assertion failed. " + what + (string.IsNullOrEmpty(message) ? "" : "\n" + message));
        }

        public static void IsTrue(bool condition, string message = null) { Check(condition, "Value was False", message); }
        public static void IsFalse(bool condition, string message = null) { Check(!condition, "Value was True", message); }
        public static void IsNull(object value, string message = null) { Check(IsNullish(value), "Value was not Null", message); }
        public static void IsNotNull(object value, string message = null) { Check(!IsNullish(value), "Value was Null", message); }
        public static void AreEqual<T>(T expected, T actual, string message = null) { Check(Equals(expected, actual), "Expected: " + expected + " == " + actual, message); }
        public static void AreNotEqual<T>(T expected, T actual, string message = null) { Check(!Equals(expected, actual), "Expected: " + expected + " != " + actual, message); }
        static bool IsNullish(object value) => value == null || (value is Object o && !o);
    }
}
