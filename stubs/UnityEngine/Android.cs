// Stand-in for the Unity 4 engine's bridge to Java (AndroidJavaObject, AndroidJavaClass). Every call is
// written to UnityHost.Log and handed on to UnityHost.Java, which stubs/Native sets to its stand-in of
// the Android activity; without it the call is only recorded.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        private readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
        }

        public void Call(string methodName, params object[] args)
        {
            Send(methodName, args);
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            return (ReturnType)Send(methodName, args);
        }

        /// <summary>
        /// A static field of the class; an object (such as UnityPlayer.currentActivity) is named after it.
        /// </summary>
        public FieldType GetStatic<FieldType>(string fieldName)
        {
            if (typeof(FieldType) == typeof(AndroidJavaObject))
            {
                return (FieldType)(object)new AndroidJavaObject(fieldName);
            }
            return (FieldType)Send(fieldName, new object[0]);
        }

        private object Send(string methodName, object[] args)
        {
            UnityHost.Record("java " + className + "." + methodName + "(" + string.Join(", ", Array.ConvertAll(args ?? new object[0], Convert.ToString)) + ")");
            return UnityHost.Java == null ? null : UnityHost.Java(className, methodName, args ?? new object[0]);
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
