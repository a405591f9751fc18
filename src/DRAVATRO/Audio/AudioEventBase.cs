using UnityEngine;

namespace DRAVATRO.Audio
{
    /// <summary>
    /// One playable sound event, found by AudioController and keyed by m_EventName. The base plays
    /// the AudioSource on its own object; containers (AudioRandom, AudioOffset ...) have none and
    /// override the calls to drive their child events.
    /// </summary>
    public class AudioEventBase : MonoBehaviour
    {
        public delegate void AudioEnded(AudioEventBase i_Event);

        /// <summary>
        /// The AudioID_Global member name this event answers to, e.g. "ui_button_press".
        /// </summary>
        public string m_EventName = string.Empty;
        /// <summary>
        /// Raised when the sound finishes by itself; Stop does not raise it.
        /// </summary>
        public AudioEnded m_AudioEnded;

        protected bool m_Mute;

        private AudioSource m_AudioSource;
        private bool m_Playing;

        public bool Paused { get; set; }

        #region Unity methods
        protected virtual void Awake()
        {
            m_AudioSource = GetComponent<AudioSource>();
        }

        protected virtual void OnDestroy()
        {
            m_AudioEnded = null;
        }

        /// <summary>
        /// Containers declare their own Update, which replaces this one.
        /// </summary>
        private void Update()
        {
            if (m_Playing && !Paused && m_AudioSource != null && !m_AudioSource.isPlaying)
            {
                m_Playing = false;
                SendAudioEnded();
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Plays from the start, or resumes when paused. With a transform, the sound is placed at
        /// its position. Paused is left to containers, which handle it in their overrides.
        /// </summary>
        public virtual void Play(Transform i_Transform = null)
        {
            if (m_AudioSource == null)
                return;

            if (i_Transform != null)
                transform.position = i_Transform.position;

            if (Paused)
            {
                Paused = false;
                m_AudioSource.UnPause();
            }
            else
            {
                m_AudioSource.Play();
            }
            m_Playing = true;
        }

        public void PlayAtTime(Transform i_Transform, float i_StartTime)
        {
            Play(i_Transform);
            if (m_AudioSource != null)
                m_AudioSource.time = i_StartTime;
        }

        public virtual void Stop()
        {
            m_Playing = false;
            Paused = false;
            if (m_AudioSource != null)
                m_AudioSource.Stop();
        }

        /// <summary>
        /// Only a playing event becomes paused, so a later Play of a stopped one starts it afresh.
        /// </summary>
        public virtual void Pause()
        {
            if (IsPlaying())
            {
                Paused = true;
                if (m_AudioSource != null)
                    m_AudioSource.Pause();
            }
        }

        /// <summary>
        /// A paused sound does not count as playing.
        /// </summary>
        public virtual bool IsPlaying()
        {
            return m_AudioSource != null && m_AudioSource.isPlaying;
        }

        public virtual bool IsLooping()
        {
            return m_AudioSource != null && m_AudioSource.loop;
        }

        public virtual void SetVolume(float i_Volume)
        {
            if (m_AudioSource != null)
                m_AudioSource.volume = i_Volume;
        }

        public virtual void Mute(bool i_Enable)
        {
            m_Mute = i_Enable;
            if (m_AudioSource != null)
                m_AudioSource.mute = i_Enable;
        }
        #endregion

        protected void SendAudioEnded()
        {
            if (m_AudioEnded != null)
                m_AudioEnded(this);
        }
    }
}
