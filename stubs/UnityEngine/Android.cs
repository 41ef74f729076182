// Stand-in for Unity's Android player (the host): there is no Java side here; the camera permission
// dialog is answered by the user's answer that the host sets.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        public T Call<T>(string methodName, params object[] args) where T : AndroidJavaObject, new() { return new T(); }

        public T GetStatic<T>(string fieldName) where T : AndroidJavaObject, new() { return new T(); }

        public void CallStatic(string methodName, params object[] args) { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }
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

        public static void RequestUserPermission(string permission)
        {
            if (userGrants) { granted.Add(permission); }
        }
    }
}
