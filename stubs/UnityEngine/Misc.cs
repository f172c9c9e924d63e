// Stand-in for UnityEngine.LogType, CrashReport and the Android bridge (AndroidJavaObject, AndroidJavaClass):
// no crash reports exist, and there is no Java VM, so a Java call throws (callers catch it).
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4,
    }

    public sealed class CrashReport
    {
        public static CrashReport[] reports
        {
            get { return new CrashReport[0]; }
        }

        public string text { get; private set; } = "";

        public void Remove()
        {
        }
    }

    public class AndroidJavaObject : IDisposable
    {
        protected readonly string className;

        /// <summary>
        /// The args are ignored and no Java object is created; only the class name is kept.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
        }

        public T Call<T>(string methodName, params object[] args)
        {
            throw new InvalidOperationException("No Java VM: cannot call " + className + "." + methodName);
        }

        public T GetStatic<T>(string fieldName)
        {
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                return (T)(object)new AndroidJavaObject(className + "." + fieldName);
            }
            throw new InvalidOperationException("No Java VM: cannot read " + className + "." + fieldName);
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
