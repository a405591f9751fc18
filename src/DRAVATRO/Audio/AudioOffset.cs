/*
 * Plays a list of child audio events on a timeline, starting each one once the elapsed time
 * reaches its offset, then ends or restarts the sequence. Update runs only between Play and Stop
 * or Pause, since the component disables itself in Awake and when a non-looping pass ends.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DRAVATRO.Audio
{
    [RequireComponent(typeof(AudioController))]
    public class AudioOffset : AudioEventBase
    {
        [System.Serializable]
        public class AudioEventCollection
        {
            public AudioEventBase m_AudioEvent;
            public float m_TimeOffset = 0;
        }

        public List<AudioEventCollection> m_AudioEventList = new List<AudioEventCollection>();
        /// <summary>
        /// Minimum length of a pass in seconds; a pass ends only when this much time has passed and
        /// every entry has been triggered.
        /// </summary>
        public float m_TimeMax = 10;
        public bool m_Looping;
        
        /// <summary>
        /// Index of the next entry to trigger; entries before it have fired in this pass.
        /// </summary>
        private int m_CurrentIndex;
        private float m_Timer;
        public float Timer { get { return m_Timer; } }
        
        protected override void Awake()
        {
            base.Awake();
            m_CurrentIndex = 0;
            enabled = false;
        }

        private void Update()
        {
            float fTime = Time.deltaTime;
            m_Timer += fTime;

            // Entries must be sorted by offset, because the loop stops at the first entry not yet
            // due, so an earlier offset placed after a later one waits for it. Several entries can
            // fire in one frame: offsets 0, 1 and 3 with the timer jumping to 1.2 fire the first
            // two and stop at 3.
            while (m_CurrentIndex < m_AudioEventList.Count)
            {
                var oPair = m_AudioEventList[m_CurrentIndex];

                if (oPair.m_TimeOffset <= m_Timer)
                {
                    // An entry still playing from before is not restarted, but it still counts as
                    // triggered.
                    if (oPair.m_AudioEvent != null && !oPair.m_AudioEvent.IsPlaying())
                        oPair.m_AudioEvent.Play();
                }
                else break;

                m_CurrentIndex++;
            }

            if (m_CurrentIndex >= m_AudioEventList.Count && m_TimeMax <= m_Timer)            
            {
                if (m_Looping)
                {
                    m_Timer = 0;
                    m_CurrentIndex = 0;
                }
                else
                {
                    Stop();
                    enabled = false;
                }
            }
        }

        public override void Play(Transform i_Transform = null)
        {
            base.Play();

            // Resuming keeps the timer and index, so the sequence continues where Pause left it;
            // children that report playing are told to Play again.
            if (Paused)
            {
                for (int i = 0; i < m_AudioEventList.Count; ++i)
                {
                    if (m_AudioEventList[i].m_AudioEvent.IsPlaying())
                        m_AudioEventList[i].m_AudioEvent.Play();
                }
                enabled = true;
                return;
            }

            m_Timer = 0;
            m_CurrentIndex = 0;
            enabled = true;
        }
        public override void Stop()
        {
            base.Stop();
            for (int i = 0; i < m_AudioEventList.Count; ++i)
            {
                if (m_AudioEventList[i].m_AudioEvent != null && m_AudioEventList[i].m_AudioEvent.IsPlaying())
                    m_AudioEventList[i].m_AudioEvent.Stop();
            }
            Paused = false;
            enabled = false;
            SendAudioEnded();
        }
        public override bool IsPlaying()
        {
            // A paused sequence counts as playing, so callers see it as still in progress.
            return enabled || Paused;
        }
        public override void Pause()
        {
            base.Pause();
            for(int i= 0; i < m_AudioEventList.Count; ++i)
            {
                if(m_AudioEventList[i].m_AudioEvent.IsPlaying())
                    m_AudioEventList[i].m_AudioEvent.Pause();
            }
            enabled = false;
        }

        /// <summary>
        /// Only children playing now get the new volume; entries triggered later keep their own.
        /// </summary>
        public override void SetVolume(float i_Volume)
        {
            for (int i = 0; i < m_AudioEventList.Count; ++i)
            {
                if (m_AudioEventList[i].m_AudioEvent.IsPlaying())
                    m_AudioEventList[i].m_AudioEvent.SetVolume(i_Volume);
            }
        }

        public override void Mute(bool i_Enable)
        {
            base.Mute(i_Enable);

            for (int i = 0; i < m_AudioEventList.Count; ++i)
                m_AudioEventList[i].m_AudioEvent.Mute(i_Enable);
        }
    }
}
