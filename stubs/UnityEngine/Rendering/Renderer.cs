// Stand-in for the Unity engine (UnityEngine.Renderer and its kinds): materials, bounds and state, no drawing.
namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material[] m_Materials = new Material[0];
        [SerializeField] private int m_SortingOrder;

        // Which slots hold this renderer's own copies (made by material/materials, as Unity).
        private Material[] m_Instances;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }

        internal virtual Material[] DefaultMaterials() { return new Material[0]; }

        private Material[] Slots
        {
            get
            {
                if (m_Materials == null || m_Materials.Length == 0) m_Materials = DefaultMaterials();
                return m_Materials;
            }
        }

        public Material sharedMaterial
        {
            get { Material[] s = Slots; return s.Length > 0 ? s[0] : null; }
            set
            {
                Material[] s = Slots;
                if (s.Length == 0) m_Materials = new Material[] { value };
                else s[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])Slots.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        public Material material
        {
            get
            {
                Material[] s = Slots;
                if (s.Length == 0) return null;
                InstanceSlot(0);
                return m_Materials[0];
            }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                Material[] s = Slots;
                for (int i = 0; i < s.Length; i++) InstanceSlot(i);
                return (Material[])m_Materials.Clone();
            }
            set { sharedMaterials = value; }
        }

        private void InstanceSlot(int i)
        {
            if (m_Instances == null || m_Instances.Length != m_Materials.Length)
            {
                Material[] old = m_Instances;
                m_Instances = new Material[m_Materials.Length];
                if (old != null)
                    for (int k = 0; k < old.Length && k < m_Instances.Length; k++) m_Instances[k] = old[k];
            }
            Material m = m_Materials[i];
            if (ReferenceEquals(m, null) || ReferenceEquals(m, m_Instances[i])) return;
            Material copy = new Material(m);
            copy.name = m.name + " (Instance)";
            m_Materials[i] = copy;
            m_Instances[i] = copy;
        }

        // Local bounds before the transform: a unit quad unless the kind says otherwise.
        internal virtual Bounds LocalBounds() { return new Bounds(Vector3.zero, new Vector3(1f, 1f, 0f)); }

        // World-space box of the local bounds through the transform (position, rotation, scale).
        public Bounds bounds
        {
            get { return TransformBounds(transform, LocalBounds()); }
        }

        internal static Bounds TransformBounds(Transform t, Bounds local)
        {
            Vector3 scale = Vector3.one;
            for (Transform p = t; p != null; p = p.parent) scale = Vector3.Scale(scale, p.localScale);
            Vector3 pos = t.position;
            Quaternion rot = t.rotation;
            Vector3 c = local.center, e = local.extents;
            Vector3 lo = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            Vector3 hi = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            for (int i = 0; i < 8; i++)
            {
                Vector3 q = new Vector3(c.x + ((i & 1) == 0 ? -e.x : e.x),
                                        c.y + ((i & 2) == 0 ? -e.y : e.y),
                                        c.z + ((i & 4) == 0 ? -e.z : e.z));
                Vector3 w = pos + rot * Vector3.Scale(scale, q);
                lo = new Vector3(System.Math.Min(lo.x, w.x), System.Math.Min(lo.y, w.y), System.Math.Min(lo.z, w.z));
                hi = new Vector3(System.Math.Max(hi.x, w.x), System.Math.Max(hi.y, w.y), System.Math.Max(hi.z, w.z));
            }
            return new Bounds((lo + hi) * 0.5f, hi - lo);
        }
    }

    public class SpriteRenderer : Renderer
    {
        private static Material s_SpritesDefault;

        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private Vector2 m_Size = new Vector2(1f, 1f);

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
        public Vector2 size { get { return m_Size; } set { m_Size = value; } }

        // A new SpriteRenderer gets Unity's default sprite material.
        internal override Material[] DefaultMaterials()
        {
            if (ReferenceEquals(s_SpritesDefault, null))
            {
                s_SpritesDefault = new Material();
                s_SpritesDefault.name = "Sprites-Default";
            }
            return new Material[] { s_SpritesDefault };
        }

        internal override Bounds LocalBounds()
        {
            return m_Sprite != null ? m_Sprite.bounds : new Bounds(Vector3.zero, Vector3.zero);
        }
    }

    /// <summary>
    /// Its bounds stay the base unit quad, while Unity's MeshRenderer takes them from the mesh in
    /// the object's MeshFilter.
    /// </summary>
    public class MeshRenderer : Renderer
    {
    }

    /// <summary>
    /// Its bounds stay the base unit quad, while Unity's SkinnedMeshRenderer takes them from its
    /// mesh and bones.
    /// </summary>
    public class SkinnedMeshRenderer : Renderer
    {
    }
}
