// Part of the Unity engine stand-in: Unity is the game's host and is not rebuilt here.
// The Android bridge. No Android device or Java plug-in exists here: objects can be made but are empty, and every call
// does nothing and answers the default value (null for objects and strings), so callers take their "plug-in missing" paths.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }

        public void Call(string methodName, params object[] args) { }
        public ReturnType Call<ReturnType>(string methodName, params object[] args) => default(ReturnType);
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) => default(ReturnType);
        public void Dispose() { }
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
