// Stand-in for the Unity engine (UnityEngine.ParticleSystem): its main module's duration, no particles.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [SerializeField] private float m_Duration = 5f;

        public MainModule main { get { return new MainModule(this); } }

        public struct MainModule
        {
            private readonly ParticleSystem m_Owner;

            internal MainModule(ParticleSystem owner) { m_Owner = owner; }

            public float duration { get { return m_Owner.m_Duration; } set { m_Owner.m_Duration = value; } }
        }
    }
}
