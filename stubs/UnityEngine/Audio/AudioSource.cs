// Stand-in for the Unity engine (UnityEngine.AudioSource, UnityEngine.AudioClip): playback state kept, no sound.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        [SerializeField] private float m_Length = 1f;

        public AudioClip() { }

        public float length { get { return m_Length; } }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_audioClip;
        [SerializeField] private Audio.AudioMixerGroup OutputAudioMixerGroup;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private bool m_Loop;
        [SerializeField] private bool m_Mute;

        private bool m_Playing;
        private bool m_Paused;
        private float m_Time;

        public AudioClip clip { get { return m_audioClip; } set { m_audioClip = value; } }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get { return OutputAudioMixerGroup; } set { OutputAudioMixerGroup = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public bool mute { get { return m_Mute; } set { m_Mute = value; } }
        public float time { get { return m_Time; } set { m_Time = value; } }

        // Playing from Play until Stop or Pause; no clock runs, so a clip never ends by itself.
        public bool isPlaying { get { return m_Playing && !m_Paused; } }

        public void Play() { m_Playing = true; m_Paused = false; m_Time = 0f; }
        public void Pause() { if (m_Playing) m_Paused = true; }
        public void UnPause() { m_Paused = false; }
        public void Stop() { m_Playing = false; m_Paused = false; m_Time = 0f; }
    }
}
