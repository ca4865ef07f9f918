// Stand-in for Unity's UnityEngine.AndroidJavaObject / AndroidJavaClass (engine, not rebuilt): Java interop with only the one chain the
// game uses, UnityPlayer.currentActivity.moveTaskToBack(...), which sends the app to the background (OnApplicationPause(true)).
using System;

namespace UnityEngine
{
    public class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }

    public class AndroidJavaObject : IDisposable
    {
        private const string PlayerClass = "com.unity3d.player.UnityPlayer";
        private const string ActivityClass = "com.unity3d.player.UnityPlayerActivity";

        protected readonly string className;

        /// <summary>
        /// The arguments are ignored and no Java instance is created, unlike Unity's constructor.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
        }

        public T Call<T>(string methodName, params object[] args)
        {
            object r = Invoke(methodName, args);
            return r == null ? default(T) : (T)r;
        }

        public T GetStatic<T>(string fieldName)
        {
            if (className == PlayerClass && fieldName == "currentActivity" && typeof(T) == typeof(AndroidJavaObject))
                return (T)(object)new AndroidJavaObject(ActivityClass);
            throw new AndroidJavaException("java.lang.NoSuchFieldError: no static field " + fieldName + " in " + className);
        }

        private object Invoke(string methodName, object[] args)
        {
            // This one call is answered without Java: it pauses the simulated app and returns
            // true. Any other method throws AndroidJavaException.
            if (className == ActivityClass && methodName == "moveTaskToBack")
            {
                Stubs.Loop.SetApplicationPause(true);
                return true;
            }
            throw new AndroidJavaException("java.lang.NoSuchMethodError: no method " + methodName + " in " + className);
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
