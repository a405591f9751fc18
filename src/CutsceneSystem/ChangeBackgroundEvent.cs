/*
 * Loads the data's texture as a Sprite and sets it as the view's background when the event starts,
 * then ends on its first OnExecute.
 */
using UnityEngine;

namespace CutsceneSystem
{
    public class ChangeBackgroundEvent : CutsceneEvent
    {
        private ChangeBackgroundEventData m_Data;

        public ChangeBackgroundEvent(Cutscene i_Cutscene, ChangeBackgroundEventData i_Data) : base(i_Cutscene)
        {
            m_Data = i_Data;
        }

        public override void OnStart()
        {
            base.OnStart();

            m_Cutscene.View.SetBackground(m_Data.Texture.Load<Sprite>());
        }

        public override void OnExecute()
        {
            base.OnExecute();

            OnEnd();
        }
    }
}
