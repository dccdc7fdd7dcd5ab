// Stand-in for the Unity engine's GameObject: components, activation, hierarchy search.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool dontDestroyOnLoad;
        internal bool isAsset;
        Transform tr;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            tr = new Transform();
            Attach(tr);
            Engine.Register(this);
            foreach (var t in components) AddComponent(t);
        }

        public Transform transform => tr;
        public GameObject gameObject => this;
        /// <summary>
        /// The setter accepts any string here. Unity throws a UnityException when the tag set is
        /// not defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool CompareTag(string t) => tag == t;
        /// <summary>
        /// This always reports the active scene, whatever scene the object was made in. Unity
        /// returns the scene the object itself belongs to.
        /// </summary>
        public Scene scene => SceneManager.GetActiveScene();
        public bool activeSelf => active;
        public bool activeInHierarchy => !destroyed && active && !IsAssetRoot() && (tr.parent == null || tr.parent.gameObject.activeInHierarchy);
        bool IsAssetRoot() => tr.root.gameObject.isAsset;

        void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool before = activeInHierarchy;
            active = value;
            Engine.ActivationChanged(this, before);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) || type.IsSubclassOf(typeof(Transform)))
            {
                if (tr is RectTransform) return tr;
                var rt = (Transform)Activator.CreateInstance(type, true);
                rt.CopyFrom(tr);
                components[components.IndexOf(tr)] = rt;
                rt.go = this;
                tr.destroyed = true;
                tr = rt;
                return rt;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Engine.InitSerializedFields(c);
            Attach(c);
            Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t && !c.destroyed) return t;
            return default;
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public bool TryGetComponent(Type type, out Component component) { component = GetComponent(type); return component != null; }
        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in components) if (c is T t && !c.destroyed) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (var c in go.components) if (c is T t && !c.destroyed) list.Add(t);
            foreach (var child in go.tr.children.ToArray()) Collect(child.gameObject, includeInactive, list);
        }
        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (var t = tr; t != null; t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        public static GameObject Find(string name)
        {
            foreach (var go in Engine.SceneObjects())
            {
                // A name with a slash matches as a plain string suffix of the full path, so "b/c"
                // also finds an object whose path is "/ab/c". Unity walks the hierarchy one
                // segment at a time and matches whole names only.
                if (go.activeInHierarchy && (go.name == name || (name.Contains("/") && Path(go).EndsWith(name)))) return go;
            }
            return null;
        }
        static string Path(GameObject go) => go.tr.parent == null ? "/" + go.name : Path(go.tr.parent.gameObject) + "/" + go.name;

        /// <summary>
        /// The primitive gets only a MeshRenderer. Unity's CreatePrimitive also adds a MeshFilter
        /// holding the shape's mesh and a matching collider.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type) => new GameObject(type.ToString(), typeof(MeshRenderer));
    }

    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
}
