// Stand-in for Unity's Android bridge (AndroidJavaClass/Object, AndroidJNI): calls answer harmlessly; the external storage directory is a folder "external" under Application.persistentDataPath.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's Android bridge with no Java behind it: calls do nothing and return defaults
    /// (empty string, zero, null, a new placeholder object, IntPtr.Zero), except getPath and
    /// getAbsolutePath, which create and return an "external" folder under
    /// Application.persistentDataPath.
    /// </summary>
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { ClassName = className; }
        internal string ClassName { get; }
        static object Default(Type t, string method)
        {
            if (t == typeof(string))
            {
                if (method == "getPath" || method == "getAbsolutePath")
                {
                    var p = Path.Combine(Application.persistentDataPath, "external");
                    Directory.CreateDirectory(p);
                    return p;
                }
                return "";
            }
            if (typeof(AndroidJavaObject).IsAssignableFrom(t)) return new AndroidJavaObject("java.lang.Object");
            return t.IsValueType ? Activator.CreateInstance(t) : null;
        }
        public void Call(string method, params object[] args) { }
        public T Call<T>(string method, params object[] args) => (T)Default(typeof(T), method);
        public void CallStatic(string method, params object[] args) { }
        public T CallStatic<T>(string method, params object[] args) => (T)Default(typeof(T), method);
        public T Get<T>(string field) => (T)Default(typeof(T), field);
        public T GetStatic<T>(string field) => (T)Default(typeof(T), field);
        public void Set<T>(string field, T v) { }
        public void SetStatic<T>(string field, T v) { }
        public void Dispose() { }
    }
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
    public struct jvalue { public bool z; public byte b; public char c; public short s; public int i; public long j; public float f; public double d; public IntPtr l; }
    public static class AndroidJNI
    {
        public static IntPtr FindClass(string name) => IntPtr.Zero;
        public static IntPtr GetStaticMethodID(IntPtr c, string n, string sig) => IntPtr.Zero;
        public static IntPtr NewStringUTF(string s) => IntPtr.Zero;
        public static void CallStaticVoidMethod(IntPtr c, IntPtr m, jvalue[] a) { }
        public static int AttachCurrentThread() => 0;
        public static int DetachCurrentThread() => 0;
    }
}
