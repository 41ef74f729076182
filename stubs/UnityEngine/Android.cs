// Stand-in for Unity's Android player (the host): there is no Java side here, and the Java bridge, as Unity's,
// works on Android alone; the permission dialog is answered, after the frame that shows it, by the user's answer
// that the host sets.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        /// <summary>
        /// This calls nothing and returns a new T. Unity's version calls the Java method and
        /// returns its result.
        /// </summary>
        public T Call<T>(string methodName, params object[] args) where T : AndroidJavaObject, new() { return new T(); }

        public T GetStatic<T>(string fieldName) where T : AndroidJavaObject, new() { return new T(); }

        public void CallStatic(string methodName, params object[] args) { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
            if (Application.platform != RuntimePlatform.Android) { throw new Exception("AndroidJavaClass " + className + ": no Java off Android"); }
        }
    }
}

namespace UnityEngine.Android
{
    public static class Permission
    {
        /// <summary>Host side: the user's answer to the permission dialog.</summary>
        public static bool userGrants;

        /// <summary>Host side: the permissions granted so far.</summary>
        public static readonly HashSet<string> granted = new HashSet<string>();

        public static bool HasUserAuthorizedPermission(string permission) { return granted.Contains(permission); }

        static readonly List<(string, PermissionCallbacks)> asked = new List<(string, PermissionCallbacks)>();

        public static void RequestUserPermission(string permission, PermissionCallbacks callbacks) { asked.Add((permission, callbacks)); }

        /// <summary>Host side: the user answers the dialogs shown so far.</summary>
        internal static void Answer()
        {
            foreach ((string permission, PermissionCallbacks callbacks) in asked)
            {
                if (userGrants) { granted.Add(permission); }
                else { callbacks.Denied(permission); }
            }
            asked.Clear();
        }
    }

    public class PermissionCallbacks
    {
        public event Action<string> PermissionDenied;

        internal void Denied(string permission) { PermissionDenied?.Invoke(permission); }
    }
}
