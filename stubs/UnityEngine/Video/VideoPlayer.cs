// Stand-in for the Unity engine (UnityEngine.Video): a video player's state and events over stepped time, no picture or sound.
using System.Collections.Generic;

namespace UnityEngine.Video
{
    public enum VideoSource
    {
        VideoClip = 0,
        Url = 1,
    }

    public enum VideoAudioOutputMode
    {
        None = 0,
        AudioSource = 1,
        Direct = 2,
        APIOnly = 3,
    }

    public class VideoClip : Object
    {
        [SerializeField] private double m_Length = VideoPlayer.DefaultLength;

        public VideoClip() { }

        public double length { get { return m_Length; } }
    }

    public sealed class VideoPlayer : Behaviour
    {
        // How long a video without a clip (a URL) "plays", in stepped seconds.
        internal const double DefaultLength = 1.0;

        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        public event EventHandler prepareCompleted;
        public event EventHandler loopPointReached;
        public event ErrorEventHandler errorReceived;

        [SerializeField] private VideoSource m_DataSource = VideoSource.VideoClip;
        [SerializeField] private VideoClip m_VideoClip;
        [SerializeField] private string m_Url = "";
        [SerializeField] private Renderer m_TargetMaterialRenderer;
        [SerializeField] private VideoAudioOutputMode m_AudioOutputMode = VideoAudioOutputMode.Direct;
        [SerializeField] private ushort m_ControlledAudioTrackCount;
        [SerializeField] private bool m_Looping;

        private readonly Dictionary<ushort, bool> m_EnabledTracks = new Dictionary<ushort, bool>();
        private readonly Dictionary<ushort, AudioSource> m_TargetAudioSources = new Dictionary<ushort, AudioSource>();

        private bool m_Preparing;
        private bool m_Prepared;
        private bool m_Playing;
        private double m_Time;

        public VideoSource source { get { return m_DataSource; } set { m_DataSource = value; } }
        public VideoClip clip { get { return m_VideoClip; } set { m_VideoClip = value; m_Prepared = false; } }
        public string url { get { return m_Url; } set { m_Url = value ?? ""; m_Prepared = false; } }
        public Renderer targetMaterialRenderer { get { return m_TargetMaterialRenderer; } set { m_TargetMaterialRenderer = value; } }
        public VideoAudioOutputMode audioOutputMode { get { return m_AudioOutputMode; } set { m_AudioOutputMode = value; } }
        public ushort controlledAudioTrackCount { get { return m_ControlledAudioTrackCount; } set { m_ControlledAudioTrackCount = value; } }
        public bool isLooping { get { return m_Looping; } set { m_Looping = value; } }

        public bool isPrepared { get { return m_Prepared; } }
        public bool isPlaying { get { return m_Playing; } }
        /// <summary>
        /// Setting time here moves the stub's clock at once; in Unity it starts a seek, and the new
        /// time is reached later, announced by seekCompleted.
        /// </summary>
        public double time { get { return m_Time; } set { m_Time = value; } }

        public double length
        {
            get { return m_DataSource == VideoSource.VideoClip && m_VideoClip != null ? m_VideoClip.length : DefaultLength; }
        }

        public void EnableAudioTrack(ushort trackIndex, bool enabled) { m_EnabledTracks[trackIndex] = enabled; }
        public void SetTargetAudioSource(ushort trackIndex, AudioSource source) { m_TargetAudioSources[trackIndex] = source; }
        public AudioSource GetTargetAudioSource(ushort trackIndex)
        {
            AudioSource s;
            return m_TargetAudioSources.TryGetValue(trackIndex, out s) ? s : null;
        }

        // Ready on a later frame (prepareCompleted), or errorReceived when there is nothing to play.
        public void Prepare()
        {
            if (m_Prepared || m_Preparing) return;
            m_Preparing = true;
        }

        public void Play()
        {
            if (!m_Prepared) Prepare();
            m_Playing = true;
        }

        public void Pause() { m_Playing = false; }

        public void Stop()
        {
            m_Playing = false;
            m_Prepared = false;
            m_Preparing = false;
            m_Time = 0;
        }

        // A clip, or a URL that answers (an http(s) URL through the host map, or a file).
        private bool HasContent()
        {
            if (m_DataSource == VideoSource.VideoClip && m_VideoClip != null) return true;
            if (string.IsNullOrEmpty(m_Url)) return false;
            if (m_Url.IndexOf("://", System.StringComparison.Ordinal) < 0) return System.IO.File.Exists(m_Url);
            return Networking.WebTransport.Send("HEAD", m_Url, null, null).m_Error == null;
        }

        // The engine's video step (a message of the frame loop, like a script's Update).
        private void Update()
        {
            Tick(Time.deltaTime);
        }

        private void Tick(float dt)
        {
            if (m_Preparing)
            {
                m_Preparing = false;
                // Unity prepares in the background; here preparation ends on the first step after
                // Prepare, with one synchronous check (clip, file or HEAD request) choosing
                // between prepareCompleted and errorReceived.
                if (!HasContent())
                {
                    m_Playing = false;
                    if (errorReceived != null) errorReceived(this, "VideoPlayer cannot play url: \"" + m_Url + "\"");
                    return;
                }
                m_Prepared = true;
                if (prepareCompleted != null) prepareCompleted(this);
                return;
            }
            if (!m_Playing || !m_Prepared) return;
            m_Time += dt;
            if (m_Time >= length)
            {
                m_Time = m_Looping ? 0 : length;
                if (!m_Looping) m_Playing = false;
                if (loopPointReached != null) loopPointReached(this);
            }
        }
    }
}
