// Stand-in for the Unity engine's materials, shaders, renderers, 3D text, gizmos and render-pipeline settings:
// materials keep the property values set on them; nothing is drawn (the renderer is not rebuilt).
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        internal int colorId, textureId;

        public static int PropertyToID(string name)
        {
            lock (ids)
            {
                if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
                return id;
            }
        }

        // A "Universal Render Pipeline/..." shader declares _BaseColor and _BaseMap, any other _Color and _MainTex.
        public static Shader Find(string name)
        {
            // Every name gives a shader here, made on its first request and cached, whereas Unity
            // returns null for a shader it cannot find.
            if (shaders.TryGetValue(name, out var s)) return s;
            bool urp = name.StartsWith("Universal Render Pipeline/");
            s = new Shader { name = name, colorId = PropertyToID(urp ? "_BaseColor" : "_Color"), textureId = PropertyToID(urp ? "_BaseMap" : "_MainTex") };
            return shaders[name] = s;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<int, object> values;
        public Shader shader { get; set; }

        public Material(Shader shader)
        {
            this.shader = shader;
            values = new Dictionary<int, object>();
        }
        public Material(Material source)
        {
            shader = source.shader;
            values = new Dictionary<int, object>(source.values);
            name = source.name;
        }

        public Color color { get => GetColor(shader.colorId); set => SetColor(shader.colorId, value); }
        /// <summary>
        /// Only the colour and texture IDs count as properties here, while Unity answers for every
        /// property the shader declares.
        /// </summary>
        public bool HasProperty(int nameID) => shader != null && (nameID == shader.colorId || nameID == shader.textureId);
        public void SetColor(int nameID, Color value) => values[nameID] = value;
        // An unset colour reads as the shader's default, white.
        public Color GetColor(int nameID) => values.TryGetValue(nameID, out var v) && v is Color c ? c : Color.white;
        public void SetTexture(int nameID, Texture value) => values[nameID] = value;
        public Texture GetTexture(int nameID) => values.TryGetValue(nameID, out var v) ? v as Texture : null;
    }

    public class Renderer : Component
    {
        [SerializeField] Material shared;
        bool instanced;
        [field: SerializeField] public int sortingOrder { get; set; }

        public Material sharedMaterial
        {
            get => shared;
            set
            {
                shared = value;
                instanced = false;
            }
        }

        // The first read gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (!instanced && shared != null)
                {
                    // The copy keeps the shared material's name unchanged, whereas Unity appends "
                    // (Instance)" to the name of the per-renderer copy.
                    shared = new Material(shared);
                    instanced = true;
                }
                return shared;
            }
            set => sharedMaterial = value;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        [field: SerializeField] public Sprite sprite { get; set; }
    }

    public enum TextAnchor { UpperCenter }
    public enum TextAlignment { Center }

    public class TextMesh : Component
    {
        [field: SerializeField] public string text { get; set; } = "";
        [field: SerializeField] public int fontSize { get; set; }
        [field: SerializeField] public float characterSize { get; set; } = 1f;
        [field: SerializeField] public TextAnchor anchor { get; set; }
        [field: SerializeField] public TextAlignment alignment { get; set; }
    }

    // Gizmos are drawn only in the editor's scene view, which does not exist here.
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public static class QualitySettings
    {
        public static RenderPipelineAsset renderPipeline { get; set; }
    }
}

namespace UnityEngine.Rendering
{
    public abstract class RenderPipelineAsset : ScriptableObject { }

    public static class GraphicsSettings
    {
        public static RenderPipelineAsset defaultRenderPipeline { get; set; }
        public static RenderPipelineAsset currentRenderPipeline => QualitySettings.renderPipeline != null ? QualitySettings.renderPipeline : defaultRenderPipeline;
    }

    // Five DB_*.cs files import this type with `using static`; it has no members.
    public class DebugUI
    {
        public class Table { }
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class UniversalRenderPipelineAsset : RenderPipelineAsset { }
}
