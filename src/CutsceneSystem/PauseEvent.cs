/*
 * Pauses the cutscene and ends when the cutscene raises OnResume.
 */
namespace CutsceneSystem
{
    public class PauseEvent : CutsceneEvent
    {
        public PauseEvent(Cutscene i_Cutscene, PauseEventData i_Data) : base(i_Cutscene)
        {

        }

        public override void OnStart()
        {
            base.OnStart();

            // Subscribed before Pause and removed in OnEnd, so only the next resume ends this
            // event.
            m_Cutscene.OnResume += OnEnd;
            m_Cutscene.Pause();
        }

        public override void OnEnd()
        {
            m_Cutscene.OnResume -= OnEnd;
            base.OnEnd();
        }
    }
}
