// Stand-in for the Unity engine's Object: identity, destruction (a destroyed Object equals null), cloning, finding.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 52, HideAndDontSave = 61 }
    public enum FindObjectsInactive { Exclude, Include }
    public enum FindObjectsSortMode { None, InstanceID }

    public class Object
    {
        static int nextId;
        internal readonly int instanceId = ++nextId;
        internal bool destroyed;
        string objectName = "";

        public virtual string name { get => objectName; set => objectName = value; }
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() => instanceId;
        public override string ToString() => $"{name} ({GetType().Name})";
        public override int GetHashCode() => instanceId;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Engine.ScheduleDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj)) return;
            Engine.DestroyNow(obj);
        }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        internal virtual void OnDestroyInternal() { }

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null, false, default, default);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Clone(original, parent, false, default, default);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Engine.Clone(original, parent, false, default, default, worldPositionStays);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Engine.Clone(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Engine.Clone(original, parent, true, position, rotation);
        public static AsyncInstantiateOperation<T> InstantiateAsync<T>(T original, Transform parent, Vector3 position, Quaternion rotation) where T : Object
        {
            var op = new AsyncInstantiateOperation<T>();
            Engine.Post(() =>
            {
                op.Result = new[] { Instantiate(original, position, rotation, parent) };
                op.isDone = true;
            });
            return op;
        }
        public static Object Instantiate(Object original) => Engine.Clone(original, null, false, default, default);

        public static T FindFirstObjectByType<T>() where T : Object => FindObjectsByType<T>(FindObjectsInactive.Exclude, FindObjectsSortMode.None).FirstOrDefault();
        public static T FindFirstObjectByType<T>(FindObjectsInactive inactive) where T : Object => FindObjectsByType<T>(inactive, FindObjectsSortMode.None).FirstOrDefault();
        public static T FindObjectOfType<T>() where T : Object => FindFirstObjectByType<T>();
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => FindFirstObjectByType<T>(includeInactive ? FindObjectsInactive.Include : FindObjectsInactive.Exclude);
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsByType<T>(FindObjectsInactive.Exclude, FindObjectsSortMode.None);
        public static T[] FindObjectsByType<T>(FindObjectsSortMode sort) where T : Object => FindObjectsByType<T>(FindObjectsInactive.Exclude, sort);
        /// <summary>
        /// The sort argument is ignored here: results always come in scene order and then assets,
        /// even for InstanceID, which in Unity orders them by instance ID.
        /// </summary>
        public static T[] FindObjectsByType<T>(FindObjectsInactive inactive, FindObjectsSortMode sort) where T : Object
        {
            var found = new List<T>();
            foreach (var go in Engine.SceneObjects())
            {
                if (inactive == FindObjectsInactive.Exclude && !go.activeInHierarchy) continue;
                if (go is T g) found.Add(g);
                foreach (var c in go.components) if (c is T t && !c.destroyed) found.Add(t);
            }
            foreach (var so in Engine.assets) if (so is T t && !so.destroyed) found.Add(t);
            return found.ToArray();
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    public class AsyncInstantiateOperation<T> : AsyncOperation
    {
        public T[] Result { get; internal set; }
    }
}
