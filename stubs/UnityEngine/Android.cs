// Stand-in for the Unity engine API (UnityEngine): Android Java bridge. There is no Java runtime here: Call and CallStatic
// go by method name to the stand-in registered for the Java class's name (the host's Register), and a class with none
// throws. A Java side answers the game with UnityPlayer.UnitySendMessage, delivered at the next frame.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        static readonly Dictionary<string, Type> classes = new Dictionary<string, Type>();
        Type type;
        object target;

        // The host's side: the type whose public methods (static ones for CallStatic) stand in for the Java class.
        public static void Register(string className, Type standIn)
        {
            classes[className] = standIn;
        }

        protected AndroidJavaObject(string className)
        {
            if (!classes.TryGetValue(className, out type))
                throw new PlatformNotSupportedException("No Java runtime in this build");
        }

        AndroidJavaObject(object target)
        {
            this.target = target;
            type = target.GetType();
        }

        public void Call(string methodName, params object[] args)
        {
            Invoke(target, methodName, args);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return Result<T>(Invoke(target, methodName, args));
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return Result<T>(Invoke(null, methodName, args));
        }

        object Invoke(object on, string name, object[] args)
        {
            MethodInfo m = type.GetMethod(name, BindingFlags.Public | (on == null ? BindingFlags.Static : BindingFlags.Instance))
                ?? throw new MissingMethodException("java.lang.NoSuchMethodError: " + name);
            try
            {
                return m.Invoke(on, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        static T Result<T>(object value)
        {
            return typeof(T) == typeof(AndroidJavaObject) && value != null ? (T)(object)new AndroidJavaObject(value) : (T)value;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }

    // com.unity3d.player.UnityPlayer's message from the Java side: the named object's scripts get the method at the next frame.
    public static class UnityPlayer
    {
        static readonly List<(string obj, string method, string message)> pending = new List<(string, string, string)>();

        public static void UnitySendMessage(string objectName, string method, string message)
        {
            lock (pending)
                pending.Add((objectName, method, message));
        }

        // The messages sent since the last frame; drop = an app restart's loss of them.
        internal static void Deliver(bool drop = false)
        {
            (string obj, string method, string message)[] list;
            lock (pending)
            {
                list = drop ? new (string, string, string)[0] : pending.ToArray();
                pending.Clear();
            }
            foreach (var m in list)
            {
                GameObject go = GameObject.Find(m.obj);
                if (go == null)
                    Debug.LogWarning("UnitySendMessage: object " + m.obj + " not found");
                else
                    EngineHost.SendMessage(go, m.method, m.message);
            }
        }
    }
}
