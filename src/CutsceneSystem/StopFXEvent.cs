/*
 * Removes the named effect from the cutscene, ending on the first execution.
 */
using UnityEngine;

namespace CutsceneSystem
{
    public class StopFXEvent : CutsceneEvent
    {
        StopFXEventData m_Data;

        public StopFXEvent(Cutscene i_Cutscene, StopFXEventData i_Data) : base(i_Cutscene)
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

        public override void OnEnd()
        {
            base.OnEnd();
            // Runs after base.OnEnd, with the FX name taken from the data.
            m_Cutscene.RemoveFX(m_Data.FX);
        }
    }
}
