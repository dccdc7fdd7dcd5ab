// Stand-in for the Unity engine's runtime: the player loop (messages, coroutines, Invoke, destruction), the main
// thread's SynchronizationContext, scene objects, assets, and the serializer's part in creating and cloning objects.
// The host (the console example or a test) builds a scene between BeginLoad and EndLoad and calls RunFrame.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<ScriptableObject> assets = new List<ScriptableObject>();
        static readonly List<Component> live = new List<Component>();
        static readonly List<Object> pendingAwake = new List<Object>();
        static readonly List<(Object obj, float time)> pendingDestroy = new List<(Object, float)>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly Dictionary<(Type, string), MethodInfo> messageCache = new Dictionary<(Type, string), MethodInfo>();
        static int loading;
        static MainThreadContext context;
        internal static Thread mainThread;

        public static bool QuitRequested { get; internal set; }
        public static event Action<string> SceneLoadRequested;

        class Invocation { public MonoBehaviour owner; public string method; public float time; public float repeat; }

        // Host-facing: makes the calling thread the main thread, resets the clock, installs the SynchronizationContext.
        public static void Init()
        {
            mainThread = Thread.CurrentThread;
            context = new MainThreadContext();
            SynchronizationContext.SetSynchronizationContext(context);
            Time.Reset();
            QuitRequested = false;
        }

        // Host-facing: while loading, Awake/OnEnable wait until EndLoad, as when the engine deserializes a scene.
        public static void BeginLoad() { loading++; }
        public static void EndLoad()
        {
            if (--loading > 0) return;
            var list = pendingAwake.ToArray();
            pendingAwake.Clear();
            foreach (var o in list)
            {
                if (o is Component c) { if (c.go.activeInHierarchy) Awaken(c); }
                else if (o is ScriptableObject so && !so.destroyed) { Send(so, "Awake"); Send(so, "OnEnable"); }
            }
        }

        // Host-facing: marks a GameObject as a prefab asset (never awakened, found or updated; only cloned).
        public static void MarkAsPrefab(GameObject go) { go.isAsset = true; }

        internal static void Register(GameObject go) { gameObjects.Add(go); }
        internal static IEnumerable<GameObject> SceneObjects() => gameObjects.Where(g => !g.destroyed && !g.transform.root.gameObject.isAsset).ToArray();

        internal static void AssetCreated(ScriptableObject so)
        {
            assets.Add(so);
            if (loading > 0) pendingAwake.Add(so);
            else { Send(so, "Awake"); Send(so, "OnEnable"); }
        }

        internal static void ComponentAdded(Component c)
        {
            live.Add(c);
            if (!c.go.activeInHierarchy) return;
            if (loading > 0) pendingAwake.Add(c);
            else Awaken(c);
        }

        static void Awaken(Component c)
        {
            if (c.destroyed) return;
            if (!c.awakened)
            {
                c.awakened = true;
                Send(c, "Awake");
            }
            if (!c.destroyed && c.IsEnabled && !c.enabledCalled && c.go.activeInHierarchy)
            {
                c.enabledCalled = true;
                Send(c, "OnEnable");
            }
        }

        static void Disable(Component c)
        {
            if (!c.enabledCalled) return;
            c.enabledCalled = false;
            Send(c, "OnDisable");
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.go == null || !b.go.activeInHierarchy) return;
            if (b.enabled)
            {
                if (loading > 0 && !b.awakened) pendingAwake.Add(b);
                else Awaken(b);
            }
            else Disable(b);
        }

        internal static void ActivationChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            var comps = new List<Component>();
            Gather(go, comps);
            foreach (var c in comps)
            {
                if (now)
                {
                    if (loading > 0) pendingAwake.Add(c);
                    else Awaken(c);
                }
                else
                {
                    Disable(c);
                    if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                }
            }
        }

        static void Gather(GameObject go, List<Component> list)
        {
            list.AddRange(go.components);
            foreach (var child in go.transform.children.ToArray())
            {
                if (child.gameObject.active) Gather(child.gameObject, list);
            }
        }

        // ---- messages ----
        internal static MethodInfo FindMessage(Type type, string name)
        {
            lock (messageCache)
            {
                if (messageCache.TryGetValue((type, name), out var m)) return m;
                for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && !x.IsGenericMethod && !x.IsAbstract);
                    if (m != null) break;
                }
                messageCache[(type, name)] = m;
                return m;
            }
        }

        public static bool Send(Object target, string message, params object[] args)
        {
            var m = FindMessage(target.GetType(), message);
            if (m == null) return false;
            if (m.GetParameters().Length != args.Length) return false;
            try
            {
                var r = m.Invoke(target, args.Length == 0 ? null : args);
                if (r is IEnumerator e && target is MonoBehaviour mb && mb.gameObject.activeInHierarchy) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        // ---- destruction ----
        internal static void ScheduleDestroy(Object obj, float t) { pendingDestroy.Add((obj, Time.time + t)); }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToArray())
                {
                    if (c is Transform) continue;
                    DestroyComponent(c);
                }
                go.destroyed = true;
                go.transform.destroyed = true;
                go.transform.parent?.children.Remove(go.transform);
                gameObjects.Remove(go);
            }
            else if (obj is Component c)
            {
                // Destroying a Transform here destroys its whole GameObject, unlike Unity, which
                // refuses to destroy a Transform component and logs an error telling the caller to
                // destroy the GameObject instead.
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                DestroyComponent(c);
                c.go.components.Remove(c);
            }
            else
            {
                if (obj is ScriptableObject so) { Send(so, "OnDisable"); Send(so, "OnDestroy"); assets.Remove(so); }
                obj.OnDestroyInternal();
                obj.destroyed = true;
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c.go.activeInHierarchy) Disable(c);
            if (c is MonoBehaviour mb) mb.StopAllCoroutines();
            CancelInvoke(c as MonoBehaviour, null);
            if (c.awakened) Send(c, "OnDestroy");
            c.OnDestroyInternal();
            c.destroyed = true;
            live.Remove(c);
        }

        // ---- Invoke ----
        internal static void ScheduleInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            invokes.Add(new Invocation { owner = owner, method = method, time = Time.time + time, repeat = repeat });
        }
        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            if (owner == null) return;
            invokes.RemoveAll(i => i.owner == owner && (method == null || i.method == method));
        }

        // ---- the player loop ----
        public static void RunFrame()
        {
            Time.BeginFrame();
            while (Time.NextFixedStep())
            {
                // FixedUpdate runs for every enabled, active component whether or not it has
                // started, so one added since the last frame gets FixedUpdate before its Start in
                // the loop below; Unity calls Start before a script's first FixedUpdate.
                foreach (var c in live.ToArray()) if (Runs(c)) Call(c, "FixedUpdate");
                Coroutine.Resume(Coroutine.Phase.FixedUpdate);
            }
            foreach (var c in live.ToArray())
            {
                if (!c.started && Runs(c) && c.awakened)
                {
                    c.started = true;
                    Call(c, "Start");
                }
            }
            foreach (var c in live.ToArray()) if (Runs(c) && c.started) Call(c, "Update");
            foreach (var inv in invokes.Where(i => i.time <= Time.time).ToArray())
            {
                if (inv.repeat >= 0) inv.time += Math.Max(inv.repeat, 0.0001f); else invokes.Remove(inv);
                if (inv.owner == null) { invokes.Remove(inv); continue; }
                var m = MonoBehaviour.FindMethod(inv.owner.GetType(), inv.method);
                // A name that matches no parameterless method is skipped silently, unlike Unity,
                // which logs an error that the invoked method couldn't be called.
                if (m == null) continue;
                try { m.Invoke(inv.owner, null); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
            Coroutine.Resume(Coroutine.Phase.Update);
            context.Pump();
            foreach (var c in live.ToArray()) if (Runs(c) && c.started) Call(c, "LateUpdate");
            Coroutine.Resume(Coroutine.Phase.EndOfFrame);
            foreach (var d in pendingDestroy.Where(d => d.time <= Time.time).ToArray())
            {
                pendingDestroy.Remove(d);
                DestroyNow(d.obj);
            }
            if (pendingScene != null)
            {
                string s = pendingScene;
                pendingScene = null;
                LoadSceneNow(s);
            }
        }

        static bool Runs(Component c) => !c.destroyed && c.IsEnabled && c.go.activeInHierarchy;
        static void Call(Component c, string message)
        {
            var m = FindMessage(c.GetType(), message);
            if (m == null || m.GetParameters().Length != 0) return;
            try
            {
                var r = m.Invoke(c, null);
                // Any parameterless message that returns an IEnumerator is started as a coroutine,
                // Update, LateUpdate and FixedUpdate included, so each call starts another one;
                // Unity runs Start and some other messages as coroutines but reports an error for
                // an Update written as one.
                if (r is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        // Host-facing: runs frames until the condition holds or the time (real seconds) runs out.
        public static bool RunUntil(Func<bool> condition, float seconds)
        {
            var sw = System.Diagnostics.Stopwatch.StartNew();
            while (!condition())
            {
                if (sw.Elapsed.TotalSeconds > seconds || QuitRequested) return condition();
                RunFrame();
                Thread.Sleep(5);
            }
            return true;
        }

        internal static void Quit()
        {
            // Only OnApplicationQuit is sent and QuitRequested set; when Unity quits, it goes on
            // to disable and destroy the loaded objects, calling OnDisable and OnDestroy, which
            // here happens only when the host calls Reset.
            foreach (var c in live.ToArray()) if (!c.destroyed) Send(c, "OnApplicationQuit");
            QuitRequested = true;
        }

        // ---- scenes ----
        static string pendingScene;
        internal static void RequestScene(string name) { pendingScene = name; }

        // Host-facing: destroys every scene object not kept by DontDestroyOnLoad, then asks the host to build the scene.
        public static void LoadSceneNow(string name)
        {
            foreach (var go in gameObjects.ToArray())
            {
                if (!go.destroyed && go.transform.parent == null && !go.dontDestroyOnLoad && !go.isAsset) DestroyNow(go);
            }
            pendingDestroy.Clear();
            SceneManagement.SceneManager.SetActive(name);
            SceneLoadRequested?.Invoke(name);
        }

        // Host-facing: destroys everything, for a fresh start in the same process (tests).
        public static void Reset()
        {
            foreach (var go in gameObjects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
            foreach (var so in assets.ToArray()) DestroyNow(so);
            gameObjects.Clear(); assets.Clear(); live.Clear(); pendingAwake.Clear(); pendingDestroy.Clear(); invokes.Clear();
            Coroutine.StopWhere(c => true);
            pendingScene = null;
            loading = 0;
            SceneLoadRequested = null;
        }

        // ---- serializer ----
        static bool IsStubType(Type t) => t.Assembly == typeof(Object).Assembly;

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
            {
                bool stub = IsStubType(t);
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (stub || (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField)) || f.IsDefined(typeof(SerializeReference)))))
                    {
                        yield return f;
                    }
                }
            }
        }

        static bool IsSerializableClass(Type t) =>
            t.IsClass && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && !t.IsAbstract &&
            (t.IsArray || typeof(Events.UnityEventBase).IsAssignableFrom(t) || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) || t.IsDefined(typeof(SerializableAttribute), false));

        internal static void InitSerializedFields(object obj, int depth = 0)
        {
            if (depth > 7) return;
            foreach (var f in SerializedFields(obj.GetType()))
            {
                // A [SerializeReference] field left null whose declared type is a concrete
                // serializable class, list or array gets a new instance here like a plain
                // serialized field; Unity leaves a [SerializeReference] field null until something
                // assigns it.
                if (f.GetValue(obj) != null || !IsSerializableClass(f.FieldType)) continue;
                if (IsStubType(obj.GetType()) && !(typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType))) continue;
                object v = f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : CreateInstance(f.FieldType);
                if (v == null) continue;
                f.SetValue(obj, v);
                if (!f.FieldType.IsArray && !f.FieldType.IsGenericType) InitSerializedFields(v, depth + 1);
            }
        }

        static object CreateInstance(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
        }

        internal static Object Clone(Object original, Transform parent, bool placed, Vector3 pos, Quaternion rot, bool worldPositionStays = false)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)CreateInstanceRaw(so.GetType());
                var m = new Dictionary<Object, Object>();
                CopyFields(so, copy, m, 0);
                copy.name = so.name + "(Clone)";
                AssetCreated(copy);
                return copy;
            }
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = (Object)CreateInstanceRaw(original.GetType());
                CopyFields(original, copy, new Dictionary<Object, Object>(), 0);
                copy.name = original.name;
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            BeginLoad();
            GameObject root = CloneHierarchy(srcGo, map);
            root.name = srcGo.name + "(Clone)";
            foreach (var pair in map.ToArray())
            {
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map, 0);
                if (pair.Key is Transform t)
                {
                    var ct = (Transform)pair.Value;
                    ct.localPosition = t.localPosition; ct.localRotation = t.localRotation; ct.localScale = t.localScale;
                    if (t is RectTransform rt && ct is RectTransform crt)
                    {
                        crt.sizeDelta = rt.sizeDelta; crt.anchorMin = rt.anchorMin; crt.anchorMax = rt.anchorMax; crt.pivot = rt.pivot;
                    }
                }
            }
            if (parent != null) root.transform.SetParent(parent, worldPositionStays);
            if (placed) root.transform.SetPositionAndRotation(pos, rot);
            foreach (var pair in map) if (pair.Value is Component c && !(c is Transform)) ComponentAdded(c);
            EndLoad();
            return original is GameObject ? root : map[original];
        }

        static object CreateInstanceRaw(Type t)
        {
            loading++;
            try { return CreateInstance(t); }
            finally { loading--; }
        }

        static GameObject CloneHierarchy(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            go.active = src.active;
            map[src] = go;
            if (src.transform is RectTransform) go.AddComponent<RectTransform>();
            map[src.transform] = go.transform;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)CreateInstance(c.GetType());
                copy.go = go;
                // A behaviour keeps its enabled state, as the engine serializes it.
                if (c is Behaviour b) ((Behaviour)copy).isEnabled = b.isEnabled;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in src.transform.children)
            {
                var cc = CloneHierarchy(child.gameObject, map);
                cc.transform.SetParent(go.transform, false);
            }
            return go;
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in SerializedFields(src.GetType()))
            {
                f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
            if (depth > 10) return null;
            if (v is Events.UnityEventBase ev) return ev.CloneWith(x => x != null && map.TryGetValue(x, out var y) ? y : x);
            if (v is Array a)
            {
                var copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (v is IDictionary d)
            {
                var copy = (IDictionary)CreateInstance(t);
                foreach (DictionaryEntry e in d) copy[CopyValue(e.Key, map, depth + 1)] = CopyValue(e.Value, map, depth + 1);
                return copy;
            }
            if (v is IList l && t.IsGenericType)
            {
                var copy = (IList)CreateInstance(t);
                foreach (var e in l) copy.Add(CopyValue(e, map, depth + 1));
                return copy;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && t.Namespace?.StartsWith("System") != true)
            {
                var copy = CreateInstance(t);
                CopyFields(v, copy, map, depth + 1);
                return copy;
            }
            // Any other class instance, such as one held in a public field whose type is not
            // serializable, ends up shared by the original and the clone; Unity's Instantiate
            // copies only serializable data, so on the clone such a field keeps whatever the
            // clone's own construction gave it.
            return v;
        }

        internal static void Post(Action a) => context.Post(_ => a(), null);

        // ---- main thread context ----
        class MainThreadContext : SynchronizationContext
        {
            readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));
            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread == mainThread) { d(state); return; }
                using (var done = new ManualResetEventSlim())
                {
                    queue.Enqueue((s => { try { d(s); } finally { done.Set(); } }, state));
                    done.Wait();
                }
            }
            public override SynchronizationContext CreateCopy() => this;
            public void Pump()
            {
                int n = queue.Count;
                while (n-- > 0 && queue.TryDequeue(out var item))
                {
                    try { item.Item1(item.Item2); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }
    }
}
