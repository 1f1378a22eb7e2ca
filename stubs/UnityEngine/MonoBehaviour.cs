// Stand-in for the Unity engine API (UnityEngine): MonoBehaviour lifecycle, coroutine calls and message lookup by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;
        [NonSerialized] bool live;

        public bool useGUILayout { get; set; } = true;

        internal void Activate()
        {
            if (!awoken)
            {
                awoken = true;
                Messages.Call(this, "Awake");
            }
            if (enabled && !live && !destroyed && gameObject.activeInHierarchy)
            {
                live = true;
                Messages.Call(this, "OnEnable");
            }
        }

        internal void Deactivate(bool stopCoroutines = true)
        {
            if (live)
            {
                live = false;
                Messages.Call(this, "OnDisable");
            }
            if (stopCoroutines)
                Coroutines.StopAll(this);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Coroutines.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        // Finds the (possibly private) IEnumerator method by name; StopCoroutine(name) stops it.
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Messages.Find(GetType(), methodName);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started: no such method on " + GetType().Name);
                return null;
            }
            object[] args = m.GetParameters().Length == 1 ? new[] { value } : null;
            return Coroutines.Start(this, (IEnumerator)m.Invoke(this, args), methodName);
        }

        public void StopCoroutine(string methodName)
        {
            Coroutines.Stop(c => ReferenceEquals(c.owner, this) && c.methodName == methodName);
        }

        public void StopAllCoroutines()
        {
            Coroutines.StopAll(this);
        }
    }

    // Message methods (Awake, Update, OnMouseUp...) found by name; the most derived declaration wins.
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out MethodInfo found))
                return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        break;
                    }
            cache[(type, name)] = found;
            return found;
        }

        // Calls the method if the component has it; exceptions are logged, as Unity does.
        internal static bool Call(MonoBehaviour target, string name, object arg = null)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null)
                return false;
            try
            {
                object result = m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null);
                // Any message that returns IEnumerator runs as a coroutine here, Awake included,
                // while Unity cannot run Awake as a coroutine.
                if (result is IEnumerator routine)
                    target.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }
    }
}
