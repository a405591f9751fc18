// Stand-in for the Unity engine (UnityEngine.Mesh, UnityEngine.MeshFilter): UVs kept, no geometry.
namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        // A quad's four UVs, as Unity's built-in Quad.
        [SerializeField] private Vector2[] m_UV =
        {
            new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f),
        };

        public Mesh() { }

        // Get and set copy the array, as Unity.
        public Vector2[] uv
        {
            get { return m_UV == null ? new Vector2[0] : (Vector2[])m_UV.Clone(); }
            set { m_UV = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        }
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField] private Mesh m_Mesh;
        private bool m_Instanced;

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; m_Instanced = false; } }

        // A per-filter copy made on first access, as Unity.
        public Mesh mesh
        {
            get
            {
                if (m_Mesh != null && !m_Instanced)
                {
                    Mesh copy = new Mesh();
                    copy.name = m_Mesh.name + " Instance";
                    copy.uv = m_Mesh.uv;
                    m_Mesh = copy;
                    m_Instanced = true;
                }
                return m_Mesh;
            }
            set { m_Mesh = value; m_Instanced = true; }
        }
    }
}
