// Stand-in for the Unity engine's physics: colliders as world-space boxes, ray and overlap queries against them,
// trigger messages, rigidbody velocity and the character controller. No collision response is simulated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
        static readonly Dictionary<int, string> custom = new Dictionary<int, string>();
        public int value { get; set; }
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        // Host-facing: names a layer, as the project's layer settings do ("HideFromPhotos").
        public static void SetLayerName(int layer, string name) => custom[layer] = name;

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames)
            {
                for (int i = 0; i < 32; i++)
                {
                    string name = custom.TryGetValue(i, out var c) ? c : i < names.Length ? names[i] : null;
                    if (name == n) mask |= 1 << i;
                }
            }
            return mask;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public abstract class Collider : Component
    {
        bool isEnabled = true;
        public bool enabled { get => isEnabled; set { isEnabled = value; if (value) PhysicsWorld.Ensure(); } }
        public bool isTrigger { get; set; }
        internal override bool IsEnabled => isEnabled;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        // The collider's box in world space.
        public abstract Bounds bounds { get; }

        void Awake() => PhysicsWorld.Ensure();

        internal static Bounds WorldBox(Transform t, Vector3 center, Vector3 size)
        {
            var b = new Bounds(t.TransformPoint(center), Vector3.zero);
            for (int i = 0; i < 8; i++)
            {
                var corner = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
                b.Encapsulate(t.TransformPoint(center + Vector3.Scale(corner, size)));
            }
            return b;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds => WorldBox(transform, center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        /// <summary>
        /// Every query and trigger test uses this axis-aligned world box, so a ray or overlap can
        /// touch its corners where Unity, testing the real sphere, would find nothing.
        /// </summary>
        public override Bounds bounds => WorldBox(transform, center, Vector3.one * (radius * 2f));
    }

    public class CharacterController : Collider
    {
        public Vector3 center { get; set; }
        public float height { get; set; } = 2f;
        public float radius { get; set; } = 0.5f;
        public bool isGrounded { get; private set; }
        /// <summary>
        /// The capsule is likewise treated as its box, with its height kept at least one diameter.
        /// </summary>
        public override Bounds bounds => WorldBox(transform, center, new Vector3(radius * 2f, Mathf.Max(height, radius * 2f), radius * 2f));

        // Moves by the offset; a downward move stops on top of a solid collider it was above, and then counts as grounded.
        public void Move(Vector3 motion)
        {
            float bottomBefore = bounds.min.y;
            transform.position += motion;
            isGrounded = false;
            // No side or upward collision is resolved, whereas Unity's Move stops and slides along
            // colliders. Only boxes whose top was at most 0.01 above the controller's bottom
            // before the move can lift it, by the gap between that top and its new bottom.
            if (motion.y > 0f) return;
            foreach (var c in Physics.Enabled())
            {
                if (c == this || c.isTrigger || c.gameObject == gameObject) continue;
                Bounds me = bounds, other = c.bounds;
                if (!me.Intersects(other) || other.max.y > bottomBefore + 0.01f) continue;
                transform.position += Vector3.up * (other.max.y - me.min.y);
                isGrounded = true;
            }
        }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public Vector3 linearVelocity { get; set; }
        // In radians per second.
        public Vector3 angularVelocity { get; set; }

        void Awake() => PhysicsWorld.Ensure();

        internal void Step(float dt)
        {
            // Velocity is the only motion: there is no gravity, drag or collision, whereas Unity
            // pulls a non-kinematic body down by gravity unless useGravity is off.
            if (isKinematic) return;
            transform.position += linearVelocity * dt;
            if (angularVelocity != Vector3.zero)
            {
                transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * dt * Mathf.Rad2Deg, angularVelocity.normalized) * transform.rotation;
            }
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        internal static List<Collider> Enabled()
        {
            var list = new List<Collider>();
            foreach (var c in Object.FindObjectsByType<Collider>(FindObjectsSortMode.None)) if (c.enabled) list.Add(c);
            return list;
        }

        static bool InMask(Collider c, int layerMask) => (layerMask & (1 << c.gameObject.layer)) != 0;

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) =>
            Raycast(origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers);

        // The nearest collider box the ray enters within maxDistance; a box the ray starts inside is not hit.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            Vector3 dir = direction.normalized;
            float best = float.PositiveInfinity;
            foreach (var c in Enabled())
            {
                if (!InMask(c, layerMask)) continue;
                Bounds b = c.bounds;
                float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
                bool miss = false;
                for (int axis = 0; axis < 3 && !miss; axis++)
                {
                    float o = origin[axis], d = dir[axis], lo = b.min[axis], hi = b.max[axis];
                    if (Mathf.Abs(d) < 1e-8f)
                    {
                        miss = o < lo || o > hi;
                        continue;
                    }
                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    tMin = Mathf.Max(tMin, Mathf.Min(t1, t2));
                    tMax = Mathf.Min(tMax, Mathf.Max(t1, t2));
                    miss = tMin > tMax;
                }
                if (miss || tMin < 0f || tMin > maxDistance || tMin >= best) continue;
                best = tMin;
                hitInfo = new RaycastHit { point = origin + dir * tMin, distance = tMin, collider = c };
            }
            return hitInfo.collider != null;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            var found = new List<Collider>();
            foreach (var c in Enabled())
            {
                // Tests the sphere against the collider's box, not its real shape.
                if (InMask(c, layerMask) && (c.bounds.ClosestPoint(position) - position).sqrMagnitude <= radius * radius) found.Add(c);
            }
            return found.ToArray();
        }

        // Queries read the transforms directly, so there is nothing to flush.
        public static void SyncTransforms() { }
    }

    // Runs each fixed step from a hidden object: moves non-kinematic rigidbodies by their velocity, then sends
    // OnTriggerEnter/OnTriggerExit(Collider). A pair counts while both colliders are enabled on active objects, at least one
    // is a trigger and their boxes overlap (unlike the engine, no Rigidbody is required). The message goes to every
    // component on the collider's object and on its Rigidbody's object. A pair that ends because a collider was disabled,
    // deactivated or destroyed also gets OnTriggerExit, on the side still active.
    internal class PhysicsWorld : MonoBehaviour
    {
        static PhysicsWorld instance;
        readonly Dictionary<(int, int), (Collider a, Collider b)> touching = new Dictionary<(int, int), (Collider, Collider)>();

        internal static void Ensure()
        {
            if (instance != null) return;
            var go = new GameObject("[Physics]") { hideFlags = HideFlags.HideAndDontSave };
            DontDestroyOnLoad(go);
            instance = go.AddComponent<PhysicsWorld>();
        }

        void FixedUpdate()
        {
            foreach (var rb in FindObjectsByType<Rigidbody>(FindObjectsSortMode.None)) rb.Step(Time.fixedDeltaTime);
            var cols = Physics.Enabled();
            var boxes = cols.ConvertAll(c => c.bounds);
            var now = new Dictionary<(int, int), (Collider, Collider)>();
            for (int i = 0; i < cols.Count; i++)
            {
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider a = cols[i], b = cols[j];
                    if (!(a.isTrigger || b.isTrigger) || a.gameObject == b.gameObject || !boxes[i].Intersects(boxes[j])) continue;
                    Rigidbody ra = a.attachedRigidbody;
                    if (ra != null && ra == b.attachedRigidbody) continue;
                    var key = a.GetInstanceID() < b.GetInstanceID() ? (a.GetInstanceID(), b.GetInstanceID()) : (b.GetInstanceID(), a.GetInstanceID());
                    now[key] = (a, b);
                }
            }
            // Only Enter and Exit are sent, whereas Unity also sends OnTriggerStay each fixed step
            // while a pair keeps touching.
            foreach (var pair in now)
            {
                if (!touching.ContainsKey(pair.Key)) Notify(pair.Value.Item1, pair.Value.Item2, "OnTriggerEnter");
            }
            foreach (var pair in touching)
            {
                if (!now.ContainsKey(pair.Key)) Notify(pair.Value.a, pair.Value.b, "OnTriggerExit");
            }
            touching.Clear();
            foreach (var pair in now) touching[pair.Key] = pair.Value;
        }

        static void Notify(Collider a, Collider b, string message)
        {
            Deliver(a, b, message);
            Deliver(b, a, message);
        }

        static void Deliver(Collider self, Collider other, string message)
        {
            if (self == null) return;
            var targets = new List<GameObject> { self.gameObject };
            var rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject) targets.Add(rb.gameObject);
            foreach (var go in targets)
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.GetComponents<Component>()) if (c != null) Engine.Send(c, message, other);
            }
        }
    }
}
