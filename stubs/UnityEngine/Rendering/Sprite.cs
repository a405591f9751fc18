// Stand-in for the Unity engine (UnityEngine.Sprite): a texture region with a pivot, no GPU.
namespace UnityEngine
{
    public class Sprite : Object
    {
        [SerializeField] private Texture2D m_Texture;
        [SerializeField] private Rect m_Rect;
        [SerializeField] private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        [SerializeField] private float m_PixelsPerUnit = 100f;

        // A sprite the loader could not find (no texture given): it gets a blank texture of its
        // own name and covers all of it, as a sprite always has a texture in Unity.
        public Sprite() { }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            if (texture == null) throw new System.ArgumentNullException("texture");
            Sprite s = new Sprite();
            s.m_Texture = texture;
            s.m_Rect = rect;
            s.m_Pivot = pivot;
            return s;
        }

        public Texture2D texture { get { EnsureTexture(); return m_Texture; } }

        public Rect rect { get { EnsureTexture(); return m_Rect; } }

        private void EnsureTexture()
        {
            if (!ReferenceEquals(m_Texture, null)) return;
            m_Texture = new Texture2D();
            m_Texture.name = name;
            if (m_Rect.width == 0f && m_Rect.height == 0f)
                m_Rect = new Rect(0f, 0f, m_Texture.width, m_Texture.height);
        }
        public float pixelsPerUnit { get { return m_PixelsPerUnit; } }

        // Local-space bounds, in units (pixels / pixelsPerUnit), around the pivot.
        public Bounds bounds
        {
            get
            {
                Rect r = rect;
                Vector3 size = new Vector3(r.width / m_PixelsPerUnit, r.height / m_PixelsPerUnit, 0f);
                Vector3 center = new Vector3((0.5f - m_Pivot.x) * size.x, (0.5f - m_Pivot.y) * size.y, 0f);
                return new Bounds(center, size);
            }
        }
    }
}
