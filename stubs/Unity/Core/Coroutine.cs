// Stand-in for the Unity engine's coroutines and yield instructions, resumed by the player loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < until;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Phase { Update, FixedUpdate, EndOfFrame }
        static readonly List<Coroutine> running = new List<Coroutine>();

        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string methodName;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        Phase phase;
        int frame;
        float until = -1;
        Coroutine awaited;
        AsyncOperation awaitedOp;
        internal bool done;

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var c = new Coroutine { owner = owner, root = routine, methodName = methodName };
            c.stack.Push(routine);
            running.Add(c);
            c.Step();
            return c;
        }

        internal void Stop()
        {
            done = true;
            running.Remove(this);
        }

        internal static void StopWhere(Predicate<Coroutine> match)
        {
            foreach (var c in running.ToArray()) if (match(c)) c.Stop();
        }

        internal static void Resume(Phase phase)
        {
            foreach (var c in running.ToArray())
            {
                if (c.done || c.phase != phase) continue;
                if (c.owner == null) { c.Stop(); continue; }
                if (phase == Phase.Update && c.frame >= Time.frameCount) continue;
                if (c.until >= 0 && Time.time < c.until) continue;
                if (c.awaited != null && !c.awaited.done) continue;
                if (c.awaitedOp != null && !c.awaitedOp.isDone) continue;
                c.Step();
            }
        }

        void Step()
        {
            until = -1; awaited = null; awaitedOp = null; phase = Phase.Update; frame = Time.frameCount;
            while (!done)
            {
                var top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Stop(); return; }
                    continue;
                }
                object y = top.Current;
                switch (y)
                {
                    case Coroutine co:
                        if (co.done) continue;
                        awaited = co;
                        return;
                    case IEnumerator e:
                        stack.Push(e);
                        continue;
                    case AsyncOperation op:
                        if (op.isDone) continue;
                        awaitedOp = op;
                        return;
                    case WaitForSeconds w:
                        until = Time.time + w.seconds;
                        return;
                    case WaitForEndOfFrame _:
                        phase = Phase.EndOfFrame;
                        frame = -1;
                        return;
                    case WaitForFixedUpdate _:
                        phase = Phase.FixedUpdate;
                        frame = -1;
                        return;
                    default:
                        return;
                }
            }
        }
    }
}
