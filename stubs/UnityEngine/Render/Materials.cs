// Stand-in for the engine's renderers and materials (Renderer, MeshRenderer, LineRenderer, Material, Shader, Sprite, RenderSettings): they keep their state; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

        /// <summary>
        /// Every shader name exists; one Shader object per name.
        /// </summary>
        public static Shader Find(string name)
        {
            Shader shader;
            if (!s_shaders.TryGetValue(name, out shader))
            {
                shader = new Shader { name = name };
                s_shaders[name] = shader;
            }
            return shader;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>();

        public Shader shader { get; set; }

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public void SetColor(string name, Color value) { m_colors[name] = value; }

        /// <summary>
        /// A colour never set reads as black, as an unknown shader property does.
        /// </summary>
        public Color GetColor(string name)
        {
            Color c;
            return m_colors.TryGetValue(name, out c) ? c : new Color(0, 0, 0, 0);
        }

        public void SetTextureOffset(string name, Vector2 value) { m_offsets[name] = value; }

        public Vector2 GetTextureOffset(string name)
        {
            Vector2 v;
            return m_offsets.TryGetValue(name, out v) ? v : Vector2.zero;
        }
    }

    /// <summary>
    /// The renderer's materials. material/materials hand out the assigned materials themselves (no per-renderer copies).
    /// </summary>
    public class Renderer : Component
    {
        [SerializeField] Material[] m_materials = new Material[0];

        public Material material
        {
            get { return m_materials.Length > 0 ? m_materials[0] : null; }
            set
            {
                if (m_materials.Length == 0)
                {
                    m_materials = new Material[1];
                }
                m_materials[0] = value;
            }
        }

        /// <summary>
        /// A copy of the array, as the engine returns; set the array to change the slots.
        /// </summary>
        public Material[] materials
        {
            get { return (Material[])m_materials.Clone(); }
            set { m_materials = (Material[])value.Clone(); }
        }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        [SerializeField] Vector3[] m_positions = new Vector3[2];

        public float widthMultiplier { get; set; } = 1f;

        public void SetPosition(int index, Vector3 position) { m_positions[index] = position; }
    }

    /// <summary>
    /// An image asset known by its name (the host creates them by reflection and names them).
    /// </summary>
    public sealed class Sprite : Object { }

    public sealed class RenderSettings : Object
    {
        /// <summary>
        /// The engine's default ambient ground colour.
        /// </summary>
        public static Color ambientGroundColor { get; set; } = new Color(0.047f, 0.043f, 0.035f, 1f);
    }
}
