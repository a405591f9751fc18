/*
 * Sets an animation trigger on a named character and ends on the first OnExecute after the
 * character reports that the animation has finished.
 */
using DRAVATRO;

namespace CutsceneSystem
{
    public class PlayAnimationEvent : CutsceneEvent
    {
        private PlayAnimationEventData m_Data;

        private bool m_Finished;

        public PlayAnimationEvent(Cutscene i_Cutscene, PlayAnimationEventData i_Data) : base(i_Cutscene)
        {
            m_Data = i_Data;
        }

        public override void OnStart()
        {
            base.OnStart();

            m_Finished = false;

            CutsceneCharacter character = m_Cutscene.GetCharacter(m_Data.Name);

            // With no character found, m_Finished stays false, and this OnExecute override never
            // calls OnEnd.
            if (character != null)
            {
                character.SetTrigger(m_Data.Animation, OnAnimationEnded);
            }
        }

        public override void OnExecute()
        {
            base.OnExecute();

            if (m_Finished)
                OnEnd();
        }

        /// <summary>
        /// The callback only sets a flag; OnEnd runs from OnExecute on the next tick.
        /// </summary>
        private void OnAnimationEnded()
        {
            m_Finished = true;
        }
    }
}
