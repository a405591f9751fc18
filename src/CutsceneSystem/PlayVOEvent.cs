/*
 * Plays a voice-over named in the data, interrupting any current one, and ends when VOManager
 * reports that a voice-over has ended.
 */
using DRAVATRO;
using DRAVATRO.Audio;
using RenneVan;
using System;

namespace CutsceneSystem
{
    public class PlayVOEvent : CutsceneEvent
    {
        private PlayVOEventData m_Data;

        public PlayVOEvent(Cutscene i_Cutscene, PlayVOEventData i_Data) : base(i_Cutscene)
        {
            m_Data = i_Data;
        }

        public override void OnStart()
        {
            base.OnStart();

            AudioID_Global audio = (AudioID_Global)Enum.Parse(typeof(AudioID_Global), m_Data.VO);
            // Subscribed before Play so that an end reported during Play is still caught.
            VOManager.Instance.OnVOEnded += OnVO_Ended;
            VOManager.Instance.Play(audio, VOManager.PlayMode.Interrupt);
        }

        /// <summary>
        /// The ended id is ignored, so any voice-over ending finishes this event.
        /// </summary>
        private void OnVO_Ended(AudioID_Global i_AudioID)
        {
            VOManager.Instance.OnVOEnded -= OnVO_Ended;
            OnEnd();
        }
    }
}
