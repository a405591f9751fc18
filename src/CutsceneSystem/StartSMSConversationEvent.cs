/*
 * Opens the phone conversation view and ends once the view reports it shown, unsubscribing first
 * so it ends only once.
 */
using UnityEngine;

namespace CutsceneSystem
{
    public class StartSMSConversationEvent : CutsceneEvent
    {
        StartSMSConversationEventData m_Data;
        
        public StartSMSConversationEvent(Cutscene i_Cutscene, StartSMSConversationEventData i_Data) : base(i_Cutscene)
        {
            m_Data = i_Data;
        }

        public override void OnStart()
        {
            base.OnStart();

            // Subscribing ahead of ShowSMSCellphone catches the notice even if it fires during
            // that call.
            m_Cutscene.View.OnSMSConversationShown += OnConversationShown;            
            m_Cutscene.View.ShowSMSCellphone(m_Cutscene, m_Data.Background.Load<Sprite>(), m_Data.Left, m_Data.Right);
        }

        private void OnConversationShown()
        {
            m_Cutscene.View.OnSMSConversationShown -= OnConversationShown;
            OnEnd();
        }
    }
}
