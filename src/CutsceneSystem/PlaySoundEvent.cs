/*
 * Plays a global sound named in the data and ends on its first OnExecute, without waiting for the
 * sound to finish.
 */
using DRAVATRO;
using RenneVan;
using System;

namespace CutsceneSystem
{
    public class PlaySoundEvent : CutsceneEvent
    {
        private PlaySoundEventData m_Data;

        public PlaySoundEvent(Cutscene i_Cutscene, PlaySoundEventData i_Data) : base(i_Cutscene)
        {
            m_Data = i_Data;
        }

        public override void OnStart()
        {
            base.OnStart();

            // Enum.Parse is case-sensitive and throws an ArgumentException for a name that matches
            // no AudioID_Global member.
            AudioID_Global audio = (AudioID_Global)Enum.Parse(typeof(AudioID_Global), m_Data.Sound);
            Singleton<DRAVATRO.Audio.AudioManager>.Instance.Play(audio);
        }

        public override void OnExecute()
        {
            base.OnExecute();

            OnEnd();
        }
    }
}
