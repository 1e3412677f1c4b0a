// Stand-in for Unity's Android Java bridge (there is no Java VM here): calls are only recorded (class name, method,
// arguments) in a static list; nothing is run, nothing throws.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaCall
    {
        public string ClassName;
        public string Method;
        public object[] Args;
    }

    public class AndroidJavaObject : System.IDisposable
    {
        public static readonly List<AndroidJavaCall> Calls = new List<AndroidJavaCall>();

        protected readonly string m_className;

        protected AndroidJavaObject(string className) { m_className = className ?? ""; }

        public void CallStatic(string methodName, params object[] args)
        {
            Calls.Add(new AndroidJavaCall { ClassName = m_className, Method = methodName ?? "", Args = args ?? new object[0] });
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
