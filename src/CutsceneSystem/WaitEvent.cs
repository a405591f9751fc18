/*
 * Ends after Time seconds have passed, adding each frame's deltaTime while the event executes.
 */
using UnityEngine;

namespace CutsceneSystem
{
    public class WaitEvent : CutsceneEvent
    {
        WaitEventData m_Data;
        float m_Timer;

        public WaitEvent(Cutscene i_Cutscene, WaitEventData i_Data) : base(i_Cutscene)
        {
            m_Data = i_Data;
        }

        public override void OnExecute()
        {
            base.OnExecute();
            // The timer starts at 0 and only accumulates while OnExecute is being called.
            m_Timer += Time.deltaTime;

            if (m_Timer >= m_Data.Time)
            {
                OnEnd();
            }
        }
    }
}
