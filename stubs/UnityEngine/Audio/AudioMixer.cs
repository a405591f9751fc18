// Stand-in for the Unity engine (UnityEngine.Audio.AudioMixer, AudioMixerGroup, AudioMixerSnapshot): exposed values and snapshots kept, no sound.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        // What the mixer asset declares: its exposed parameter names and its snapshot names.
        [SerializeField] private string[] m_ExposedParameters = new string[0];
        [SerializeField] private string[] m_Snapshots = new string[0];

        private readonly Dictionary<string, float> m_Values = new Dictionary<string, float>();
        private readonly Dictionary<string, AudioMixerSnapshot> m_SnapshotObjects = new Dictionary<string, AudioMixerSnapshot>();

        public AudioMixer() { }

        // The snapshot last transitioned to.
        public AudioMixerSnapshot currentSnapshot { get; internal set; }

        private bool IsExposed(string name)
        {
            return m_ExposedParameters != null && System.Array.IndexOf(m_ExposedParameters, name) >= 0;
        }

        // False (and nothing kept) for a name the mixer does not expose, as Unity.
        public bool SetFloat(string name, float value)
        {
            if (!IsExposed(name)) return false;
            m_Values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            value = 0f;
            if (!IsExposed(name)) return false;
            m_Values.TryGetValue(name, out value);
            return true;
        }

        // Null for a name the mixer does not have, as Unity.
        public AudioMixerSnapshot FindSnapshot(string name)
        {
            if (m_Snapshots == null || System.Array.IndexOf(m_Snapshots, name) < 0) return null;
            AudioMixerSnapshot s;
            if (!m_SnapshotObjects.TryGetValue(name, out s))
            {
                s = new AudioMixerSnapshot();
                s.name = name;
                s.m_AudioMixer = this;
                m_SnapshotObjects[name] = s;
            }
            return s;
        }
    }

    public class AudioMixerGroup : Object
    {
        [SerializeField] private AudioMixer m_AudioMixer;

        public AudioMixerGroup() { }

        public AudioMixer audioMixer { get { return m_AudioMixer; } }
    }

    public class AudioMixerSnapshot : Object
    {
        internal AudioMixer m_AudioMixer;

        public AudioMixerSnapshot() { }

        public AudioMixer audioMixer { get { return m_AudioMixer; } }

        public void TransitionTo(float timeToReach)
        {
            if (m_AudioMixer != null) m_AudioMixer.currentSnapshot = this;
        }
    }
}
