/*
 * Plays a video through the view and ends when the view raises OnVideoHidden.
 */
using UnityEngine;

namespace CutsceneSystem
{
    public class ShowVideoEvent : CutsceneEvent
    {
        ShowVideoEventData m_Data = null;

        public ShowVideoEvent(Cutscene i_Cutscene, ShowVideoEventData i_Data) : base(i_Cutscene)
        {
            m_Data = i_Data;
        }

        public override void OnStart()
        {
            base.OnStart();

            CutsceneWindow view = m_Cutscene.View;
            // Subscribed before ShowVideo so a hide raised during that call is still caught. OnEnd
            // unsubscribes, so later hides do not end the event again.
            view.OnVideoHidden += OnEnd;
            view.ShowVideo(m_Data.Name, m_Data.ReplacementImageName);
        }

        public override void OnEnd()
        {
            m_Cutscene.View.OnVideoHidden -= OnEnd;
            base.OnEnd();
        }
    }
}
