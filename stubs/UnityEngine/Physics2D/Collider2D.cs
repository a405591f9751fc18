// Stand-in for the Unity engine (UnityEngine 2D and 3D colliders): shapes and their world bounds, no contacts.
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        [SerializeField] private Vector2 m_Offset;
        [SerializeField] private bool m_IsTrigger;
        [SerializeField] private PhysicsMaterial2D m_Material;

        public Vector2 offset { get { return m_Offset; } set { m_Offset = value; } }
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
        public PhysicsMaterial2D sharedMaterial { get { return m_Material; } set { m_Material = value; } }

        // The shape in local space, before the offset.
        internal virtual Bounds LocalShape() { return new Bounds(Vector3.zero, Vector3.zero); }

        // World-space box around the shape (offset, then the transform).
        public Bounds bounds
        {
            get
            {
                Bounds local = LocalShape();
                local.center = local.center + (Vector3)m_Offset;
                Bounds b = Renderer.TransformBounds(transform, local);
                b.center = new Vector3(b.center.x, b.center.y, transform.position.z);
                return b;
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] private Vector2 m_Size = new Vector2(1f, 1f);

        public Vector2 size { get { return m_Size; } set { m_Size = value; } }

        internal override Bounds LocalShape() { return new Bounds(Vector3.zero, new Vector3(m_Size.x, m_Size.y, 0f)); }
    }

    public class PolygonCollider2D : Collider2D
    {
        [SerializeField] private Vector2[] m_Points =
        {
            new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f),
        };

        // Get and set copy the array (the first path), as Unity.
        public Vector2[] points
        {
            get { return m_Points == null ? new Vector2[0] : (Vector2[])m_Points.Clone(); }
            set { m_Points = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        }

        // One path is kept: SetPath(0, ...) replaces the points.
        public void SetPath(int index, Vector2[] points)
        {
            // Any index other than 0 is silently ignored here, while Unity's PolygonCollider2D
            // keeps several paths, counted by pathCount.
            if (index == 0) this.points = points;
        }

        internal override Bounds LocalShape()
        {
            if (m_Points == null || m_Points.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
            Vector2 lo = m_Points[0], hi = m_Points[0];
            foreach (Vector2 p in m_Points)
            {
                lo = new Vector2(System.Math.Min(lo.x, p.x), System.Math.Min(lo.y, p.y));
                hi = new Vector2(System.Math.Max(hi.x, p.x), System.Math.Max(hi.y, p.y));
            }
            return new Bounds((Vector3)((lo + hi) * 0.5f), (Vector3)(hi - lo));
        }
    }

    public class Collider : Component
    {
        [SerializeField] private bool m_Enabled = true;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        internal virtual Bounds LocalShape() { return new Bounds(Vector3.zero, Vector3.one); }

        /// <summary>
        /// This box is computed even for a disabled collider or an inactive object, whereas Unity
        /// gives an empty box then.
        /// </summary>
        public Bounds bounds { get { return Renderer.TransformBounds(transform, LocalShape()); } }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] private Vector3 m_Center;
        [SerializeField] private Vector3 m_Size = Vector3.one;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        internal override Bounds LocalShape() { return new Bounds(m_Center, m_Size); }
    }

    // A mesh collider over the built-in quad.
    public class MeshCollider : Collider
    {
        /// <summary>
        /// The shape is a fixed 1 by 1 quad, while Unity's MeshCollider takes its shape from its
        /// sharedMesh.
        /// </summary>
        internal override Bounds LocalShape() { return new Bounds(Vector3.zero, new Vector3(1f, 1f, 0f)); }
    }
}
