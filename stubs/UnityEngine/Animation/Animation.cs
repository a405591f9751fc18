// Stand-in for the Unity engine (UnityEngine.Animation, AnimationState, AnimationClip): legacy clip playback state, no sampling.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        [SerializeField] private float m_Length = 1f;

        public AnimationClip() { }

        public float length { get { return m_Length; } }
    }

    public sealed class AnimationState
    {
        public float speed = 1f;
        public float time;
        public string name;
    }

    public sealed class Animation : Behaviour
    {
        [SerializeField] private AnimationClip m_Animation;

        private readonly Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();
        private string m_Playing;

        public AnimationClip clip { get { return m_Animation; } set { m_Animation = value; } }

        public AnimationState this[string name]
        {
            get
            {
                AnimationState s;
                if (!m_States.TryGetValue(name, out s))
                {
                    s = new AnimationState();
                    s.name = name;
                    m_States[name] = s;
                }
                return s;
            }
        }

        public bool isPlaying { get { return m_Playing != null; } }

        /// <summary>
        /// Returns true even for an unknown name, while Unity returns false when it cannot play.
        /// </summary>
        public bool Play(string animation)
        {
            m_Playing = animation;
            this[animation].time = 0f;
            return true;
        }

        public AnimationState PlayQueued(string animation)
        {
            if (m_Playing == null) m_Playing = animation;
            return this[animation];
        }

        public void CrossFade(string animation, float fadeLength)
        {
            Play(animation);
        }
    }
}
