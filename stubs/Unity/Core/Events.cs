// Stand-in for the Unity engine's UnityEvent system: runtime listeners, and persistent listeners set up by the
// scene (the host adds them where the editor would have wired them in the inspector).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal class PersistentCall
        {
            public Object target;
            public MethodInfo method;
            public object[] args;
        }

        internal List<PersistentCall> persistent = new List<PersistentCall>();
        readonly List<Delegate> listeners = new List<Delegate>();

        // Host-facing: what the editor's inspector wiring does. With no args, the event's own arguments are passed.
        public void AddPersistentListener(Object target, string methodName, params object[] args)
        {
            MethodInfo m = null;
            for (Type t = target.GetType(); t != null && m == null; t = t.BaseType)
            {
                foreach (var c in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (c.Name == methodName && (args.Length == 0 || c.GetParameters().Length == args.Length)) { m = c; break; }
                }
            }
            if (m == null) throw new MissingMethodException(target.GetType().Name, methodName);
            persistent.Add(new PersistentCall { target = target, method = m, args = args });
        }

        public int GetPersistentEventCount() => persistent.Count;
        public Object GetPersistentTarget(int index) => persistent[index].target;
        public string GetPersistentMethodName(int index) => persistent[index].method.Name;

        protected void AddDelegate(Delegate d) { if (d != null) listeners.Add(d); }
        /// <summary>
        /// List.Remove drops only the first matching delegate, so a listener added twice stays
        /// subscribed after one RemoveListener call. Unity's RemoveListener drops every runtime
        /// call with the same target and method at once.
        /// </summary>
        protected void RemoveDelegate(Delegate d) { listeners.Remove(d); }
        public void RemoveAllListeners() { listeners.Clear(); }

        protected void InvokeAll(object[] eventArgs)
        {
            foreach (var call in persistent.ToArray())
            {
                if (call.target == null) continue;
                var ps = call.method.GetParameters();
                object[] a = call.args.Length > 0 ? call.args : (ps.Length == 0 ? null : eventArgs);
                call.method.Invoke(call.target, a);
            }
            foreach (var l in listeners.ToArray())
            {
                try
                {
                    l.DynamicInvoke(eventArgs);
                }
                catch (TargetInvocationException e)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }

        // Used by the engine when it clones an object: persistent calls follow the clone, runtime listeners don't.
        internal UnityEventBase CloneWith(Func<Object, Object> remap)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (var c in persistent)
            {
                copy.persistent.Add(new PersistentCall { target = remap(c.target), method = c.method, args = c.args });
            }
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddDelegate(call);
        public void RemoveListener(UnityAction call) => RemoveDelegate(call);
        public void Invoke() => InvokeAll(Array.Empty<object>());
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddDelegate(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveDelegate(call);
        public void Invoke(T0 arg0) => InvokeAll(new object[] { arg0 });
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => AddDelegate(call);
        public void RemoveListener(UnityAction<T0, T1> call) => RemoveDelegate(call);
        public void Invoke(T0 arg0, T1 arg1) => InvokeAll(new object[] { arg0, arg1 });
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => AddDelegate(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => RemoveDelegate(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) => InvokeAll(new object[] { arg0, arg1, arg2 });
    }
}
