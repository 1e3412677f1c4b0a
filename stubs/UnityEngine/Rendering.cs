// Stand-in for Unity's renderers, Material, Shader, textures, Sprite, Mesh, Light and TextMesh (Unity is not available
// here): keeps what is set on them; renderer.material hands out a per-renderer copy named "<name> (Instance)" as Unity does.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] m_materials = new Material[0];
        bool m_enabled = true;
        int m_lightmapIndex = -1;
        Vector4 m_lightmapScaleOffset = new Vector4(1f, 1f, 0f, 0f);

        public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
        public int lightmapIndex { get { return m_lightmapIndex; } set { m_lightmapIndex = value; } }
        public Vector4 lightmapScaleOffset { get { return m_lightmapScaleOffset; } set { m_lightmapScaleOffset = value; } }

        public Material sharedMaterial
        {
            get { return m_materials.Length > 0 ? m_materials[0] : null; }
            set
            {
                if (m_materials.Length == 0) m_materials = new Material[1];
                m_materials[0] = value;
            }
        }

        // the first get gives this renderer its own copy of the shared material; later gets return that copy
        public Material material
        {
            get { return InstanceAt(0); }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                Material[] result = new Material[m_materials.Length];
                for (int i = 0; i < result.Length; i++) result[i] = InstanceAt(i);
                return result;
            }
            set { m_materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        Material InstanceAt(int index)
        {
            if (index >= m_materials.Length || m_materials[index] == null) return null;
            Material m = m_materials[index];
            if (!ReferenceEquals(m.m_instanceOwner, this))
            {
                m = new Material(m);
                m.name = m_materials[index].name + " (Instance)";
                m.m_instanceOwner = this;
                m_materials[index] = m;
            }
            return m;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        Color m_color = Color.white;

        public Color color { get { return m_color; } set { m_color = value; } }
    }

    public class LineRenderer : Renderer
    {
        Color m_startColor = Color.white;
        Color m_endColor = Color.white;

        public Color startColor { get { return m_startColor; } set { m_startColor = value; } }
        public Color endColor { get { return m_endColor; } set { m_endColor = value; } }

        public void SetColors(Color start, Color end)
        {
            m_startColor = start;
            m_endColor = end;
        }
    }

    public class Material : Object
    {
        // one entry per property name; colours and vectors share the vector slot, as in Unity
        [Serializable]
        class Property
        {
            public string name;
            public float floatValue;
            public Vector4 vectorValue;
            public Texture texture;
            public Vector2 textureOffset;
        }

        Shader m_shader;
        List<Property> m_properties = new List<Property>();
        internal Renderer m_instanceOwner;

        Material() { name = ""; }
        public Material(Shader shader)
        {
            m_shader = shader;
            name = "";
        }
        public Material(Material source)
        {
            m_shader = source.m_shader;
            name = source.name;
            foreach (Property p in source.m_properties)
                m_properties.Add(new Property { name = p.name, floatValue = p.floatValue, vectorValue = p.vectorValue, texture = p.texture, textureOffset = p.textureOffset });
        }

        public Shader shader { get { return m_shader; } set { m_shader = value; } }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        Property Find(string propertyName, bool create)
        {
            foreach (Property p in m_properties)
                if (p.name == propertyName) return p;
            if (!create) return null;
            Property added = new Property { name = propertyName };
            m_properties.Add(added);
            return added;
        }

        public void SetFloat(string propertyName, float value) { Find(propertyName, true).floatValue = value; }
        public float GetFloat(string propertyName) { Property p = Find(propertyName, false); return p == null ? 0f : p.floatValue; }

        public void SetColor(string propertyName, Color value) { Find(propertyName, true).vectorValue = value; }
        public Color GetColor(string propertyName) { Property p = Find(propertyName, false); return p == null ? new Color(0f, 0f, 0f, 0f) : (Color)p.vectorValue; }

        public void SetVector(string propertyName, Vector4 value) { Find(propertyName, true).vectorValue = value; }
        public Vector4 GetVector(string propertyName) { Property p = Find(propertyName, false); return p == null ? new Vector4(0f, 0f, 0f, 0f) : p.vectorValue; }

        public void SetTexture(string propertyName, Texture value) { Find(propertyName, true).texture = value; }
        public Texture GetTexture(string propertyName) { Property p = Find(propertyName, false); return p == null ? null : p.texture; }

        public void SetTextureOffset(string propertyName, Vector2 offset) { Find(propertyName, true).textureOffset = offset; }
        public Vector2 GetTextureOffset(string propertyName) { Property p = Find(propertyName, false); return p == null ? new Vector2(0f, 0f) : p.textureOffset; }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, Vector4> s_globalVectors = new Dictionary<string, Vector4>();
        static readonly HashSet<string> s_keywords = new HashSet<string>();

        // there are no shader assets here, so every name finds a shader; the same name gives the same shader
        public static Shader Find(string name)
        {
            // Unity returns null for a name with no shader; this stub never does.
            if (!s_shaders.TryGetValue(name, out Shader shader))
            {
                shader = new Shader { name = name };
                s_shaders[name] = shader;
            }
            return shader;
        }

        public static void SetGlobalVector(string propertyName, Vector4 vec) { s_globalVectors[propertyName] = vec; }
        public static Vector4 GetGlobalVector(string propertyName)
        {
            return s_globalVectors.TryGetValue(propertyName, out Vector4 v) ? v : new Vector4(0f, 0f, 0f, 0f);
        }
        public static void SetGlobalColor(string propertyName, Color color) { s_globalVectors[propertyName] = color; }
        public static Color GetGlobalColor(string propertyName) { return GetGlobalVector(propertyName); }

        public static void EnableKeyword(string keyword) { s_keywords.Add(keyword); }
        public static void DisableKeyword(string keyword) { s_keywords.Remove(keyword); }
        public static bool IsKeywordEnabled(string keyword) { return s_keywords.Contains(keyword); }
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        int m_width, m_height;
        Color[] m_pixels = new Color[0];

        Texture2D() { }
        public Texture2D(int width, int height)
        {
            m_width = width;
            m_height = height;
            m_pixels = new Color[width * height];
            name = "";
        }

        // coordinates outside the texture repeat, as with Unity's default wrap mode
        int Index(int x, int y)
        {
            int px = ((x % m_width) + m_width) % m_width;
            int py = ((y % m_height) + m_height) % m_height;
            return py * m_width + px;
        }

        public void SetPixel(int x, int y, Color color) { m_pixels[Index(x, y)] = color; }
        public Color GetPixel(int x, int y) { return m_pixels[Index(x, y)]; }

        // uploads to the graphics card in Unity; there is none here, the pixels already hold the data
        public void Apply() { }
    }

    public class Sprite : Object
    {
    }

    public class Mesh : Object
    {
        Vector3[] m_vertices = new Vector3[0];
        Vector3[] m_normals = new Vector3[0];

        public Mesh() { name = ""; }

        // like Unity, reads and writes copy the arrays
        public Vector3[] vertices { get { return (Vector3[])m_vertices.Clone(); } set { m_vertices = (Vector3[])value.Clone(); } }
        public Vector3[] normals { get { return (Vector3[])m_normals.Clone(); } set { m_normals = (Vector3[])value.Clone(); } }
    }

    public class Light : Behaviour
    {
        Color m_color = Color.white;

        public Color color { get { return m_color; } set { m_color = value; } }
    }

    public class TextMesh : Component
    {
        string m_text = "";
        float m_offsetZ;

        public string text { get { return m_text; } set { m_text = value; } }
        public float offsetZ { get { return m_offsetZ; } set { m_offsetZ = value; } }
    }
}
