/*
 * Hides the phone conversation view and ends once the view reports it hidden, unsubscribing before
 * ending.
 */
using UnityEngine;

namespace CutsceneSystem
{
    public class StopSMSConversationEvent : CutsceneEvent
    {      
        public StopSMSConversationEvent(Cutscene i_Cutscene, StopSMSConversationEventData i_Data) : base(i_Cutscene)
        {
        }

        public override void OnStart()
        {
            base.OnStart();

            m_Cutscene.View.OnSMSConversationHidden += OnConversationHidden;
            m_Cutscene.View.HideSMSCellphone();
        }

        private void OnConversationHidden()
        {
            m_Cutscene.View.OnSMSConversationHidden -= OnConversationHidden;
            OnEnd();
        }
    }
}
