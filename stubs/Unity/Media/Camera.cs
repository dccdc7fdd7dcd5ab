// Stand-in for the Unity engine's Camera, Plane and GeometryUtility: projection and frustum maths computed from the
// camera's transform, field of view and aspect; the renderer is not rebuilt, so a render fills the target with the clear colour.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        static readonly Color32 clearColour = new Color32(49, 77, 121, 255);
        [field: SerializeField] public float fieldOfView { get; set; } = 60f;
        [field: SerializeField] public float nearClipPlane { get; set; } = 0.3f;
        [field: SerializeField] public float farClipPlane { get; set; } = 1000f;
        [field: SerializeField] public RenderTexture targetTexture { get; set; }
        /// <summary>
        /// With no target texture the aspect is fixed at 16:9 and has no setter, whereas Unity
        /// takes it from the screen and lets it be assigned.
        /// </summary>
        public float aspect => targetTexture != null ? (float)targetTexture.width / targetTexture.height : 16f / 9f;

        public static Camera main
        {
            get
            {
                foreach (var c in FindObjectsByType<Camera>(FindObjectsSortMode.None))
                    if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        public void Render()
        {
            // Only clears the target texture to a fixed colour and draws nothing of the scene,
            // unlike Unity, which renders the camera's view into it.
            if (targetTexture != null) targetTexture.Fill(clearColour);
        }

        // An enabled camera renders once a frame, as the engine's pipeline does.
        void LateUpdate() => Render();

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float tanV = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector3(0.5f + 0.5f * p.x / (p.z * tanV * aspect), 0.5f + 0.5f * p.y / (p.z * tanV), p.z);
        }
    }

    public struct Plane
    {
        public Vector3 normal;
        public float distance;
        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            normal = inNormal.normalized;
            distance = -Vector3.Dot(normal, inPoint);
        }
        public float GetDistanceToPoint(Vector3 point) => Vector3.Dot(normal, point) + distance;
    }

    public static class GeometryUtility
    {
        // Left, right, bottom, top, near, far; the normals point into the frustum.
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            Transform t = camera.transform;
            Quaternion r = t.rotation;
            Vector3 pos = t.position, fwd = r * Vector3.forward;
            float tanV = Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad), tanH = tanV * camera.aspect;
            return new[]
            {
                new Plane(r * new Vector3(1f, 0f, tanH), pos),
                new Plane(r * new Vector3(-1f, 0f, tanH), pos),
                new Plane(r * new Vector3(0f, 1f, tanV), pos),
                new Plane(r * new Vector3(0f, -1f, tanV), pos),
                new Plane(fwd, pos + fwd * camera.nearClipPlane),
                new Plane(-fwd, pos + fwd * camera.farClipPlane),
            };
        }

        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            foreach (var p in planes)
            {
                Vector3 n = p.normal, e = bounds.extents;
                float reach = e.x * Mathf.Abs(n.x) + e.y * Mathf.Abs(n.y) + e.z * Mathf.Abs(n.z);
                if (p.GetDistanceToPoint(bounds.center) + reach < 0f) return false;
            }
            return true;
        }
    }
}
