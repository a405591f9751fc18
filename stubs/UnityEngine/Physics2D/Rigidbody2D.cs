// Stand-in for the Unity engine (UnityEngine.Rigidbody2D, RigidbodyType2D, ForceMode2D, Physics2D, PhysicsMaterial2D, Collision2D):
// plain 2D physics. Each fixed step a dynamic body falls under gravity and moves by its velocity (a
// kinematic or static one does not fall); two solid colliders, one of them on a body, whose boxes start
// to touch raise OnCollisionEnter2D on both sides. Contacts are not resolved: the game's code decides.
using System.Collections.Generic;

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

        private static readonly HashSet<long> s_Touching = new HashSet<long>();

        internal static void Reset() { s_Touching.Clear(); s_Gravity = new Vector2(0f, -9.81f); }

        // One fixed step over the active objects of the world.
        internal static void Step(float dt)
        {
            List<Rigidbody2D> bodies = new List<Rigidbody2D>();
            List<Collider2D> colliders = new List<Collider2D>();
            foreach (GameObject root in World.s_Roots.ToArray())
            {
                if (root == null || !root.activeInHierarchy) continue;
                bodies.AddRange(root.GetComponentsInChildren<Rigidbody2D>());
                // Trigger colliders are left out entirely, so no OnTriggerEnter2D is ever sent,
                // unlike Unity.
                foreach (Collider2D c in root.GetComponentsInChildren<Collider2D>())
                    if (c.enabled && !c.isTrigger) colliders.Add(c);
            }
            foreach (Rigidbody2D body in bodies)
            {
                if (body.bodyType == RigidbodyType2D.Dynamic)
                    body.velocity += s_Gravity * body.gravityScale * dt;
                // Only the position moves: angularVelocity never turns the transform, unlike
                // Unity.
                if (body.bodyType != RigidbodyType2D.Static)
                    body.transform.position += (Vector3)(body.velocity * dt);
            }
            HashSet<long> touching = new HashSet<long>();
            for (int i = 0; i < colliders.Count; ++i)
                for (int j = i + 1; j < colliders.Count; ++j)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    if (a.GetComponentInParent<Rigidbody2D>() == null && b.GetComponentInParent<Rigidbody2D>() == null) continue;
                    Bounds ba = a.bounds, bb = b.bounds;
                    if (ba.min.x > bb.max.x || bb.min.x > ba.max.x || ba.min.y > bb.max.y || bb.min.y > ba.max.y) continue;
                    long key = ((long)a.GetInstanceID() << 32) ^ (uint)b.GetInstanceID();
                    touching.Add(key);
                    if (s_Touching.Contains(key)) continue;
                    Enter(a, b);
                    Enter(b, a);
                }
            // A pair that stops touching is just dropped from the set, with no OnCollisionStay2D
            // or OnCollisionExit2D as Unity sends.
            s_Touching.Clear();
            s_Touching.UnionWith(touching);
        }

        private static void Enter(Collider2D self, Collider2D other)
        {
            if (self == null || other == null) return;
            Collision2D collision = new Collision2D(other);
            foreach (MonoBehaviour b in self.gameObject.GetComponents<MonoBehaviour>())
                if (b != null && b.enabled) Messages.Call(b, "OnCollisionEnter2D", collision);
        }
    }

    public sealed class PhysicsMaterial2D : Object
    {
        [SerializeField] private float m_Friction = 0.4f;
        [SerializeField] private float m_Bounciness;

        public PhysicsMaterial2D() { }

        /// <summary>
        /// Friction and bounciness are only stored and no contact uses them, while Unity applies
        /// them to contacts.
        /// </summary>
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
            // The position is ignored, so no torque reaches angularVelocity, while Unity spins the
            // body when the point is off its centre of mass.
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
