/*
 * Removes a named character's speech bubble and ends on its first OnExecute.
 */
namespace CutsceneSystem
{
    public class HideBubbleEvent : CutsceneEvent
    {
        private HideBubbleEventData m_Data;

        public HideBubbleEvent(Cutscene i_Cutscene, HideBubbleEventData i_Data) : base(i_Cutscene)
        {
            m_Data = i_Data;
        }

        public override void OnStart()
        {
            base.OnStart();
        }

        public override void OnExecute()
        {
            base.OnExecute();

            OnEnd();
        }

        /// <summary>
        /// Removal runs in OnEnd before base.OnEnd, so it happens on any call to OnEnd; if the
        /// character is not found, the bubbles are left alone.
        /// </summary>
        public override void OnEnd()
        {
            CutsceneCharacter character = m_Cutscene.GetCharacter(m_Data.Name);
            if (character != null)
                m_Cutscene.RemoveBubble(character);

            base.OnEnd();
        }
    }
}
