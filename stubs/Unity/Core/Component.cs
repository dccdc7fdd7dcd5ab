// Stand-in for the Unity engine's Component, Behaviour, MonoBehaviour (coroutines, Invoke) and ScriptableObject.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        internal bool awakened, enabledCalled, started;

        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public override string name { get => go != null ? go.name : base.name; set { if (go != null) go.name = value; } }
        public string tag { get => go.tag; set => go.tag = value; }
        public bool CompareTag(string t) => go.CompareTag(t);
        internal virtual bool IsEnabled => true;

        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => go.TryGetComponent(out component);
        public bool TryGetComponent(Type type, out Component component) => go.TryGetComponent(type, out component);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => go.GetComponentInParent<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        internal bool isEnabled = true;
        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                Engine.EnabledChanged(this);
            }
        }
        internal override bool IsEnabled => isEnabled;
        public bool isActiveAndEnabled => isEnabled && go != null && go.activeInHierarchy && !destroyed;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            if (go == null || !go.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            return Coroutine.Start(this, routine, null);
        }
        public Coroutine StartCoroutine(string methodName)
        {
            var m = FindMethod(GetType(), methodName);
            if (m == null) { Debug.LogError($"Coroutine '{methodName}' couldn't be started!"); return null; }
            // On an inactive object this overload goes through the null-routine check of the
            // IEnumerator overload, so it returns null without logging anything; Unity logs the
            // inactive-object error for both overloads.
            if (go == null || !go.activeInHierarchy) return StartCoroutine((IEnumerator)null);
            return Coroutine.Start(this, (IEnumerator)m.Invoke(this, null), methodName);
        }
        public void StopCoroutine(Coroutine routine) { routine?.Stop(); }
        public void StopCoroutine(IEnumerator routine) => Coroutine.StopWhere(c => c.owner == this && c.root == routine);
        public void StopCoroutine(string methodName) => Coroutine.StopWhere(c => c.owner == this && c.methodName == methodName);
        public void StopAllCoroutines() => Coroutine.StopWhere(c => c.owner == this);

        public void Invoke(string methodName, float time) => Engine.ScheduleInvoke(this, methodName, time, -1);
        public void CancelInvoke() => Engine.CancelInvoke(this, null);
        public void CancelInvoke(string methodName) => Engine.CancelInvoke(this, methodName);

        internal static MethodInfo FindMethod(Type type, string name)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null) return m;
            }
            return null;
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Engine.InitSerializedFields(so);
            Engine.AssetCreated(so);
            return so;
        }
    }
}
