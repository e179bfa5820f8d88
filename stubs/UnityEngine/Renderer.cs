// Stands in for the Unity engine's renderers, materials, sprites and TextMesh: they keep the values
// set on them and draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A material: named colour, float and texture properties of a shader.</summary>
    public class Material : Object
    {
        readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

        /// <summary>The "_Color" property (white until set).</summary>
        public Color color
        {
            get { Color c; return m_Colors.TryGetValue("_Color", out c) ? c : Color.white; }
            set { SetColor("_Color", value); }
        }

        /// <summary>The "_MainTex" property.</summary>
        public Texture mainTexture
        {
            get { Texture t; return m_Textures.TryGetValue("_MainTex", out t) ? t : null; }
            set { m_Textures["_MainTex"] = value; }
        }

        public void SetColor(string name, Color value) => m_Colors[name] = value;

        public void SetFloat(string name, float value) => m_Floats[name] = value;
    }

    /// <summary>Draws an object with materials; here it only keeps them and its enabled flag.</summary>
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        /// <summary>The first material; a renderer without one gets a new default material on first use.</summary>
        public Material material
        {
            get
            {
                if (m_Materials == null || m_Materials.Length == 0 || m_Materials[0] == null)
                {
                    if (m_Materials == null || m_Materials.Length == 0) m_Materials = new Material[1];
                    m_Materials[0] = new Material { name = "Default-Material" };
                }
                return m_Materials[0];
            }
            set
            {
                if (m_Materials == null || m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }

        /// <summary>A copy of the list of materials.</summary>
        public Material[] materials
        {
            get { return m_Materials == null ? new Material[0] : (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    /// <summary>Draws a sprite tinted by color.</summary>
    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
    }

    /// <summary>A 2D image asset; only its name matters here.</summary>
    public sealed class Sprite : Object
    {
    }

    /// <summary>Text drawn in the 3D world.</summary>
    public sealed class TextMesh : Component
    {
        [SerializeField] string m_Text = "";
        [SerializeField] Color m_Color = Color.white;

        public string text { get { return m_Text; } set { m_Text = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
    }
}
