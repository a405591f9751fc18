/*
 * Sets an animation trigger on a named cutscene item and ends on the first OnExecute after the
 * item reports that the animation has finished.
 */
namespace CutsceneSystem
{
    public class PlayItemAnimationEvent : CutsceneEvent
    {
        private PlayItemAnimationEventData m_Data;

        private bool m_Finished;

        public PlayItemAnimationEvent(Cutscene i_Cutscene, PlayItemAnimationEventData i_Data) : base(i_Cutscene)
        {
            m_Data = i_Data;
        }

        public override void OnStart()
        {
            base.OnStart();

            m_Finished = false;

            CutsceneItem item = m_Cutscene.GetItem(m_Data.Name);

            // With no item found, m_Finished stays false, and this OnExecute override never calls
            // OnEnd.
            if (item != null)
            {
                item.SetTrigger(m_Data.Animation, OnAnimationEnded);
            }
        }

        public override void OnExecute()
        {
            base.OnExecute();

            if (m_Finished)
                OnEnd();
        }

        /// <summary>
        /// Only sets the flag; OnExecute calls OnEnd on its next tick.
        /// </summary>
        private void OnAnimationEnded()
        {
            m_Finished = true;
        }
    }
}
