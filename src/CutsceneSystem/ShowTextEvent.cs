/*
 * Shows a localized line in the cutscene view. It uses the named character as speaker when the
 * cutscene has one and otherwise shows the line alone. The event ends on its first execution and
 * refuses fast-forward.
 */
using System;
using UnityEngine;

namespace CutsceneSystem
{
    public class ShowTextEvent : CutsceneEvent
    {
        ShowTextEventData m_Data;

        public ShowTextEvent(Cutscene i_Cutscene, ShowTextEventData i_Data) : base(i_Cutscene)
        {
            m_Data = i_Data;
        }

        public override void OnStart()
        {
            base.OnStart();
            // Throws if Text is not a LocID member name.
            LocID text = (LocID)Enum.Parse(typeof(LocID), m_Data.Text);

            CutsceneWindow view = m_Cutscene.View;
            CutsceneCharacter character = m_Cutscene.GetCharacter(m_Data.Name);

            if (character != null)
            {
                view.SetText(character, text);
            }
            else
            {
                view.SetText(text);
            }
        }

        public override void OnExecute()
        {
            base.OnExecute();
            OnEnd();
        }

        public override bool IsFastForwardable()
        {
            return false;
        }
    }
}
