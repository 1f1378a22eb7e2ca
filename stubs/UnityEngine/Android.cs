// Stand-in for the Unity engine API (UnityEngine): Android Java bridge; there is no Java runtime here, so every use throws.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        protected AndroidJavaObject()
        {
            throw new PlatformNotSupportedException("No Java runtime in this build");
        }

        public void Call(string methodName, params object[] args)
        {
            throw new PlatformNotSupportedException("No Java runtime in this build");
        }

        public T Call<T>(string methodName, params object[] args)
        {
            throw new PlatformNotSupportedException("No Java runtime in this build");
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            throw new PlatformNotSupportedException("No Java runtime in this build");
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
        }
    }
}
