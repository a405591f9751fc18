// Stand-in for the Unity engine (UnityEngine.Rigidbody2D, RigidbodyType2D, ForceMode2D, Physics2D, PhysicsMaterial2D, Collision2D): body state kept, no simulation.
namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1,
        Static = 2,
    }

    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1,
    }

    public class Physics2D
    {
        private static Vector2 s_Gravity = new Vector2(0f, -9.81f);

        public static Vector2 gravity { get { return s_Gravity; } set { s_Gravity = value; } }
    }

    public sealed class PhysicsMaterial2D : Object
    {
        [SerializeField] private float m_Friction = 0.4f;
        [SerializeField] private float m_Bounciness;

        public PhysicsMaterial2D() { }

        public float friction { get { return m_Friction; } set { m_Friction = value; } }
        public float bounciness { get { return m_Bounciness; } set { m_Bounciness = value; } }
    }

    public sealed class Rigidbody2D : Component
    {
        [SerializeField] private RigidbodyType2D m_BodyType = RigidbodyType2D.Dynamic;
        [SerializeField] private float m_Mass = 1f;
        [SerializeField] private float m_GravityScale = 1f;

        private Vector2 m_Velocity;
        private float m_AngularVelocity;

        public RigidbodyType2D bodyType { get { return m_BodyType; } set { m_BodyType = value; } }
        public float mass { get { return m_Mass; } set { m_Mass = value; } }
        public float gravityScale { get { return m_GravityScale; } set { m_GravityScale = value; } }
        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        public float angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; } }

        // Impulse changes the velocity at once; a force would act over a physics step (none run here).
        public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode)
        {
            if (m_BodyType != RigidbodyType2D.Dynamic || m_Mass <= 0f) return;
            if (mode == ForceMode2D.Impulse) m_Velocity += force / m_Mass;
            else m_Velocity += force / m_Mass * Time.fixedDeltaTime;
        }
    }

    public class Collision2D
    {
        private readonly Collider2D m_Collider;

        public Collision2D(Collider2D collider) { m_Collider = collider; }

        public Collider2D collider { get { return m_Collider; } }
        public GameObject gameObject { get { return m_Collider != null ? m_Collider.gameObject : null; } }
    }
}
