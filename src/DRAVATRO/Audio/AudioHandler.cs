using System;
using UnityEngine;
using RenneVan;

namespace DRAVATRO.Audio
{
    /// <summary>
    /// One sound bank: registers its controller's events with AudioManager under the controller's
    /// m_BankName (an AudioBankID name) and plays them by id or by name.
    /// </summary>
    public class AudioHandler : MonoBehaviour
    {
        public AudioController m_controller;

        #region Unity methods
        /// <summary>
        /// Start runs after every Awake, so the controller's event table is built by then.
        /// </summary>
        private void Start()
        {
            Singleton<AudioManager>.Instance.Register(m_controller.m_BankName, this);
        }

        private void OnDestroy()
        {
            if (Singleton<AudioManager>.Exists())
                Singleton<AudioManager>.Instance.Unregister(m_controller.m_BankName);
        }
        #endregion

        #region Public methods
        public void Play(AudioID_Global i_SoundEvent, Transform i_Transform = null)
        {
            m_controller.Play(i_SoundEvent, i_Transform);
        }
        public void Play(string i_SoundEvent, Transform i_Transform = null)
        {
            m_controller.Play(GetSoundID(i_SoundEvent), i_Transform);
        }

        public void PlayAtTime(AudioID_Global i_SoundEvent, Transform i_Transform = null, float i_StartTime = 0.0f)
        {
            m_controller.PlayAtTime(i_SoundEvent, i_Transform, i_StartTime);
        }
        public void PlayAtTime(string i_SoundEvent, Transform i_Transform = null, float i_StartTime = 0.0f)
        {
            m_controller.PlayAtTime(GetSoundID(i_SoundEvent), i_Transform, i_StartTime);
        }

        public void Stop(AudioID_Global i_SoundEvent)
        {
            m_controller.Stop(i_SoundEvent);
        }
        public void Stop(string i_SoundEvent)
        {
            m_controller.Stop(GetSoundID(i_SoundEvent));
        }

        public void Pause(AudioID_Global i_SoundEvent)
        {
            m_controller.Pause(i_SoundEvent);
        }
        public void Pause(string i_SoundEvent)
        {
            m_controller.Pause(GetSoundID(i_SoundEvent));
        }

        public bool IsPlaying(AudioID_Global i_SoundEvent)
        {
            return m_controller.IsPlaying(i_SoundEvent);
        }
        public bool IsPlaying(string i_SoundEvent)
        {
            return m_controller.IsPlaying(GetSoundID(i_SoundEvent));
        }

        public bool IsLooping(AudioID_Global i_SoundEvent)
        {
            return m_controller.IsLooping(i_SoundEvent);
        }
        public bool IsLooping(string i_SoundEvent)
        {
            return m_controller.IsLooping(GetSoundID(i_SoundEvent));
        }
        #endregion

        /// <summary>
        /// Same reading as AudioManager: "a/b" is the id a_b; an unknown name is NONE, which no
        /// event answers to.
        /// </summary>
        private AudioID_Global GetSoundID(string i_ID)
        {
            AudioID_Global l_ID;
            if (!String.IsNullOrEmpty(i_ID) && Enum.TryParse(i_ID.Replace("/", "_"), out l_ID))
                return l_ID;
            return AudioID_Global.NONE;
        }
    }
}
