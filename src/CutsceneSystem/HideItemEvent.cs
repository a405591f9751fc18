/*
 * Removes a named item from the cutscene and destroys its game object, all inside OnEnd, which its
 * first OnExecute calls.
 */
using UnityEngine;

namespace CutsceneSystem
{
    public class HideItemEvent : CutsceneEvent
    {
        private HideItemEventData m_Data;

        public HideItemEvent(Cutscene i_Cutscene, HideItemEventData i_Data) : base(i_Cutscene)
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
            // The item is fetched before RemoveItem so its reference is still held for the Destroy
            // call afterwards.
            CutsceneItem item = m_Cutscene.GetItem(m_Data.Name);
            m_Cutscene.RemoveItem(m_Data.Name);
            if (item != null)
                Object.Destroy(item.gameObject);
            base.OnEnd();
        }
    }
}
