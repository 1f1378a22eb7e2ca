// Stand-in for the Unity engine API (UnityEngine): coroutines, resumed once per frame after Update.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal double resumeAt;
        internal int lastFrame;
        internal bool done;
    }

    internal static class Coroutines
    {
        internal static readonly List<Coroutine> running = new List<Coroutine>();

        // Runs synchronously up to the first yield.
        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
                return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogWarning("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, methodName = methodName };
            co.stack.Push(routine);
            running.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            co.lastFrame = EngineHost.frameCount;
            while (true)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.done = true;
                    return;
                }
                if (co.done)
                    return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        co.done = true;
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.waitFor = current;
                if (current is WaitForSeconds wait)
                    co.resumeAt = EngineHost.time + wait.seconds;
                return;
            }
        }

        static bool Ready(Coroutine co)
        {
            switch (co.waitFor)
            {
                case WaitForSeconds _: return EngineHost.time >= co.resumeAt - 1e-6;
                case WWW www: return www.isDone;
                case AsyncOperation op: return op.isDone;
                case Coroutine other: return other.done;
                // Any other yielded value, null included, resumes on the next frame after Update.
                // Unity instead resumes WaitForEndOfFrame late in the same frame and
                // WaitForFixedUpdate after the physics step.
                default: return true;
            }
        }

        internal static void ResumeAll()
        {
            foreach (Coroutine co in running.ToArray())
            {
                if (co.done || co.lastFrame == EngineHost.frameCount)
                    continue;
                if (!co.owner || !co.owner.gameObject.activeInHierarchy)
                    co.done = true;
                else if (Ready(co))
                    Step(co);
            }
            running.RemoveAll(c => c.done);
        }

        internal static void Stop(Predicate<Coroutine> match)
        {
            foreach (Coroutine co in running)
                if (match(co))
                    co.done = true;
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            Stop(c => ReferenceEquals(c.owner, owner));
        }
    }
}
