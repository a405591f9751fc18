/*
 * Collects the audio events under its GameObject into a map keyed by AudioID_Global, parsed from
 * each event's m_EventName, and forwards play, stop, pause and state queries by ID. IDs with no
 * entry are ignored, and queries on them return false. The map is built in Awake and rebuilt by
 * ValueChangeInInspector, and each forwarding method needs it to exist first.
 */
namespace DRAVATRO.Audio
{
    using System;
    using System.Collections.Generic;
    using RenneVan;
    using UnityEngine;

    public class AudioController : MonoBehaviour
    {
        public Dictionary<AudioID_Global, AudioEventBase> m_AudioEvents;
        public string m_BankName = string.Empty;

        private void Awake()
        {
            this.BuildEventsDic();
            // The forwarding methods are called directly, so disabling the component does not stop
            // them from working.
            base.enabled = false;
        }

        private void BuildEventsDic()
        {
            if (this.m_AudioEvents != null)
            {
                this.m_AudioEvents.Clear();
            }
            else
            {
                this.m_AudioEvents = new Dictionary<AudioID_Global, AudioEventBase>();
            }
            // GetComponentsInChildren includes this GameObject itself, and by default it skips
            // inactive children.
            foreach (AudioEventBase audioEvent in base.GetComponentsInChildren<AudioEventBase>())
            {
                // A name that is not an AudioID_Global member, or a null name, makes Enum.Parse
                // throw, and a second event with the same ID makes Add throw. Both cases are
                // swallowed, so such events are silently left out and the first event found for an
                // ID wins.
                try
                {
                    AudioID_Global key = (AudioID_Global)Enum.Parse(typeof(AudioID_Global), audioEvent.m_EventName);
                    this.m_AudioEvents.Add(key, audioEvent);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Throws if called before the map is built, since m_AudioEvents is still null until
        /// BuildEventsDic runs.
        /// </summary>
        public bool IsLooping(AudioID_Global i_ID)
        {
            AudioEventBase audioEvent;
            if (this.m_AudioEvents.TryGetValue(i_ID, out audioEvent))
            {
                return audioEvent.IsLooping();
            }
            return false;
        }

        public bool IsPlaying(AudioID_Global i_ID)
        {
            AudioEventBase audioEvent;
            if (this.m_AudioEvents.TryGetValue(i_ID, out audioEvent))
            {
                return audioEvent.IsPlaying();
            }
            return false;
        }

        public void Pause(AudioID_Global i_ID)
        {
            AudioEventBase audioEvent;
            if (this.m_AudioEvents.TryGetValue(i_ID, out audioEvent))
            {
                audioEvent.Pause();
            }
        }

        public void Play(AudioID_Global i_ID, Transform i_Transform = null)
        {
            AudioEventBase audioEvent;
            if (this.m_AudioEvents.TryGetValue(i_ID, out audioEvent))
            {
                audioEvent.Play(i_Transform);
            }
        }

        public void PlayAtTime(AudioID_Global i_ID, Transform i_Transform = null, float i_StartTime = 0f)
        {
            AudioEventBase audioEvent;
            if (this.m_AudioEvents.TryGetValue(i_ID, out audioEvent))
            {
                audioEvent.PlayAtTime(i_Transform, i_StartTime);
            }
        }

        public void Stop(AudioID_Global i_ID)
        {
            AudioEventBase audioEvent;
            if (this.m_AudioEvents.TryGetValue(i_ID, out audioEvent))
            {
                audioEvent.Stop();
            }
        }

        public void ValueChangeInInspector()
        {
            this.BuildEventsDic();
        }
    }
}
