/*
 * Swaps the named character's materials and finishes inside OnStart, so OnExecute has nothing to
 * do.
 */
using UnityEngine;

namespace CutsceneSystem
{
    public class SwapMaterialsEvent : CutsceneEvent
    {
        SwapMaterialsEventData m_Data;
        CutsceneCharacter m_Character;

        public SwapMaterialsEvent(Cutscene i_Cutscene, SwapMaterialsEventData i_Data) : base(i_Cutscene)
        {
            m_Data = i_Data;
        }

        public override void OnStart()
        {
            base.OnStart();

            m_Character = m_Cutscene.GetCharacter(m_Data.Name);

            // A name with no character in the cutscene skips the swap, and the event still ends.
            if (m_Character != null)
            {
                m_Character.SwapMaterials();
            }

            OnEnd();
        }

        public override void OnExecute()
        {
            base.OnExecute();            
        }

        public override void OnEnd()
        {
            base.OnEnd();
        }
    }
}
