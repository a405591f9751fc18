/*
 * Plays a single child event after a random delay, and with m_Loop set waits another random delay
 * after each time the child ends and plays it again. Update is the countdown: it runs only while
 * enabled, and the component disables itself while the child plays and while paused or stopped.
 */
using UnityEngine;

namespace DRAVATRO.Audio
{
    [RequireComponent(typeof(AudioController))]
    public class AudioRandomStart : AudioEventBase
    {
        public bool m_Loop; 
        public AudioEventBase m_AudioEvent;
        public float m_StartTime;
        public float m_SliderWeightMaxTime = 5;
        public float m_RandomPart = 5;

        /// <summary>
        /// Where the child plays: the caller's transform, or this object's when none is given.
        /// </summary>
        private Transform m_PlayPosition;
        private float m_TimeToStart;
        /// <summary>
        /// Set by Stop so a later end callback does not restart the loop; cleared by Play.
        /// </summary>
        private bool m_SoundStopped;

        protected override void Awake()
        {
            base.Awake();
            enabled = false;
            m_SoundStopped = false;
        }
        protected void Update()
        {
            float fTime = Time.deltaTime;
            m_TimeToStart -= fTime;

            if (m_TimeToStart <= 0)
            {
                // The next delay is drawn here, since the end callback only re-enables the
                // countdown. The delay is m_StartTime plus a value from 0 to m_RandomPart: with 2
                // and 5 it falls between 2 and 7 seconds.
                m_TimeToStart = m_StartTime + UnityEngine.Random.Range(0, m_RandomPart);
                m_AudioEvent.Play(m_PlayPosition);
                m_AudioEvent.m_AudioEnded += CallbackAudioEnded;
                // Stays disabled until the child's end callback re-enables it, so the child is not
                // started again while it plays.
                enabled = false;
            }
        }
        public override void Play(Transform i_Transform = null)
        {
            // Resuming continues a paused child, or else the countdown with its remaining time.
            if (Paused)
            {
                Paused = false;
                if (m_AudioEvent != null && m_AudioEvent.IsPlaying())
                {
                    m_AudioEvent.Play();
                }
                else
                    enabled = true;
                return;
            }
            
            base.Play();

            if (i_Transform == null)
                m_PlayPosition = transform;
            else
                m_PlayPosition = i_Transform;

            m_TimeToStart = m_StartTime + UnityEngine.Random.Range(0, m_RandomPart);
            enabled = true;
            m_SoundStopped = false;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
             
        }

        public override void Stop()
        {
            Paused = false;
            base.Stop();
            
            if (m_AudioEvent != null)
            {
                // enabled and m_SoundStopped change after the child's Stop, so if the child
                // reports its end during that call and the looping callback re-enables the
                // countdown, it still ends disabled.
                if (m_AudioEvent.IsPlaying() || enabled)
                {
                    m_AudioEvent.Stop();
                    enabled = false;
                    m_SoundStopped = true;
                }
            }
        }
        public override bool IsPlaying()
        {
            // A pending countdown and a pause both count as playing.
            return enabled || m_AudioEvent.IsPlaying() || Paused;
        }
        public override void Pause()
        {
            base.Pause();
            if (m_AudioEvent != null)
            {
                if (m_AudioEvent.IsPlaying())
                    m_AudioEvent.Pause();
            }
            Paused = true;
            enabled = false;
        }
        public override void Mute(bool i_Enable)
        {
            base.Mute(i_Enable);

            if(m_AudioEvent != null)
            {
                if(m_AudioEvent.IsPlaying())
                    m_AudioEvent.Mute(i_Enable);
            }
        }
        public override void SetVolume(float i_Volume)
        {
            base.SetVolume(i_Volume);

            if (m_AudioEvent != null)
            {
                if (m_AudioEvent.IsPlaying())
                    m_AudioEvent.SetVolume(i_Volume);
            }
        }

        private void CallbackAudioEnded(AudioEventBase i_Event)
        {
            i_Event.m_AudioEnded -= CallbackAudioEnded;

            if (m_Loop && !m_SoundStopped)
                enabled = true;
        }
    }
}
