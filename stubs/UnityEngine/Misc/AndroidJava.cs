// Stand-in for the Unity engine (UnityEngine.AndroidJavaObject/AndroidJavaClass): the native plug-in's side is the host's; calls are recorded in Host.NativeCalls, their answers come back through Host.SendNative.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        private readonly string m_ClassName;

        public AndroidJavaObject(string className, params object[] args) { m_ClassName = className; }

        // Nothing runs here: the call is recorded for the host; results are the type's default.
        public void CallStatic(string methodName, params object[] args)
        {
            Host.NativeCalls.Add((m_ClassName, methodName, args));
            Host.Output?.Invoke("native " + methodName + " " + string.Join(" | ", args));
        }
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            CallStatic(methodName, args);
            return default(ReturnType);
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
