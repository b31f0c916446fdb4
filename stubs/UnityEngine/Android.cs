// Stand-in for the Unity engine's Android bridge (not Unity itself). The game's Android side (MSDK
// sign-in, Midas billing, the download service) is not rebuilt: each Call is printed and recorded
// in Host.AndroidCalls, and nothing is answered. In particular no payment is ever reported by it.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        readonly string className;

        public AndroidJavaObject(string className) { this.className = className; }

        public void Call(string methodName, params object[] args)
        {
            string call = methodName + " " + string.Join(" ", args);
            Host.AndroidCalls.Add(call);
            Console.WriteLine("[Android] " + className + "." + call);
        }

        /// <summary>A static field of the class, such as UnityPlayer.currentActivity.</summary>
        public T GetStatic<T>(string fieldName) => (T)(object)new AndroidJavaObject(fieldName);

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
