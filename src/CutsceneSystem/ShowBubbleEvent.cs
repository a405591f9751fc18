/*
 * Adds a speech bubble for a named character, using the offset, emojis and inverted flag from the
 * data. The event ends on the first OnExecute after the bubble's fade-in finishes.
 */
using UnityEngine;

namespace CutsceneSystem
{
    public class ShowBubbleEvent : CutsceneEvent
    {
        private ShowBubbleEventData m_Data;
        private bool m_Ending;

        public ShowBubbleEvent(Cutscene i_Cutscene, ShowBubbleEventData i_Data) : base(i_Cutscene)
        {
            m_Data = i_Data;
        }

        public override void OnStart()
        {
            base.OnStart();

            m_Ending = false;

            CutsceneCharacter character = m_Cutscene.GetCharacter(m_Data.Name);
            // With no character found, m_Ending stays false, and this OnExecute override never
            // calls OnEnd.
            if (character != null)
            {
                CutsceneBubble bubble = m_Cutscene.AddBubble(character, new Vector2(m_Data.OffsetX, m_Data.OffsetY),
                                                             m_Data.Emojis, m_Data.Inverted);
                bubble.OnFadeInEnd += OnFadeInComplete;
            }
        }

        public override void OnExecute()
        {
            base.OnExecute();

            if (m_Ending)
                OnEnd();
        }

        /// <summary>
        /// Public handler subscribed to the bubble's OnFadeInEnd; it only sets the flag.
        /// </summary>
        public void OnFadeInComplete()
        {
            m_Ending = true;
        }
    }
}
