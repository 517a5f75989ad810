// Stand-in for Unity's Java bridge: AndroidJavaClass("com.unity3d.player.UnityPlayer") hands out
// the device's activity (stubs/Android), and Call runs the activity's method of that name.
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        internal object target;

        public void Call(string methodName, params object[] args) => Invoke(methodName, args);
        public T Call<T>(string methodName, params object[] args) => (T)Invoke(methodName, args);

        object Invoke(string methodName, object[] args)
        {
            MethodInfo m = target?.GetType().GetMethods().FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length == args.Length);
            // A missing method throws InvalidOperationException here, where Unity throws
            // AndroidJavaException; methods are matched only by name and argument count, not
            // argument types.
            if (m == null) throw new InvalidOperationException("java.lang.NoSuchMethodError: " + methodName);
            return m.Invoke(target, args);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        readonly string className;
        public AndroidJavaClass(string className) { this.className = className; }

        public T GetStatic<T>(string fieldName)
        {
            if (className != "com.unity3d.player.UnityPlayer" || fieldName != "currentActivity")
                throw new InvalidOperationException("java.lang.NoSuchFieldError: " + className + "." + fieldName);
            return (T)(object)new AndroidJavaObject { target = Android.UnityPlayerActivity.Current };
        }
    }
}
