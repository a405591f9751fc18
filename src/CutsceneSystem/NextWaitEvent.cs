/*
 * Shows the resume button, optionally hiding the text, and waits until the view raises OnResume;
 * it then clears all bubbles and ends.
 */
namespace CutsceneSystem
{
    public class NextWaitEvent : CutsceneEvent
    {
        private NextWaitEventData m_Data;

        public NextWaitEvent(Cutscene i_Cutscene, NextWaitEventData i_Data) : base(i_Cutscene)
        {
            m_Data = i_Data;
        }

        public override void OnStart()
        {
            base.OnStart();

            CutsceneWindow window = m_Cutscene.View;

            window.ShowResumeButton(true, m_Data.HideText);
            window.OnResume += OnEnd;
        }

        public override void OnEnd()
        {
            // Unsubscribing first stops a later resume from ending this event again.
            m_Cutscene.View.OnResume -= OnEnd;
            m_Cutscene.RemoveBubbles();

            base.OnEnd();
        }
    }
}
