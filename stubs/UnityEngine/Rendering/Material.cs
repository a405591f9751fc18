// Stand-in for the Unity engine (UnityEngine.Material, UnityEngine.Shader): named property values, no GPU.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// Unity has no public Shader constructor, since shaders come from Shader.Find or assets,
        /// but here any code can make one.
        /// </summary>
        public Shader() { }
    }

    public class Material : Object
    {
        [SerializeField] private Shader m_Shader;
        [SerializeField] private Texture m_MainTex;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private int m_RenderQueue = -1;

        private Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        private Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        private Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

        /// <summary>
        /// Unity has no parameterless Material constructor, and this one leaves the shader null.
        /// </summary>
        public Material() { }

        public Material(Shader shader)
        {
            m_Shader = shader;
            name = "";
        }

        public Material(Material source)
        {
            name = source.name;
            m_Shader = source.m_Shader;
            m_MainTex = source.m_MainTex;
            m_Color = source.m_Color;
            m_RenderQueue = source.m_RenderQueue;
            m_Floats = new Dictionary<string, float>(source.m_Floats);
            m_Colors = new Dictionary<string, Color>(source.m_Colors);
            m_Textures = new Dictionary<string, Texture>(source.m_Textures);
        }

        public Shader shader { get { return m_Shader; } set { m_Shader = value; } }
        public Texture mainTexture { get { return m_MainTex; } set { m_MainTex = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
        public int renderQueue { get { return m_RenderQueue; } set { m_RenderQueue = value; } }

        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        public float GetFloat(string name) { float v; return m_Floats.TryGetValue(name, out v) ? v : 0f; }

        public void SetColor(string name, Color value)
        {
            if (name == "_Color") m_Color = value;
            else m_Colors[name] = value;
        }

        public Color GetColor(string name)
        {
            if (name == "_Color") return m_Color;
            Color c;
            return m_Colors.TryGetValue(name, out c) ? c : Color.clear;
        }

        public void SetTexture(string name, Texture value)
        {
            if (name == "_MainTex") m_MainTex = value;
            else m_Textures[name] = value;
        }

        public Texture GetTexture(string name)
        {
            if (name == "_MainTex") return m_MainTex;
            Texture t;
            return m_Textures.TryGetValue(name, out t) ? t : null;
        }
    }
}
