/*
 * Brings a character on screen and finishes once its entry animation reports back. OnStart takes a
 * pooled object, places and scales it through the view, fires the Anim trigger with OnEntered as
 * callback, and registers the character with the cutscene. OnExecute polls the flag that OnEntered
 * sets and ends the event on the first poll after it is set.
 */
using UnityEngine;

namespace CutsceneSystem
{
    public class ShowCharacterEvent : CutsceneEvent
    {
        ShowCharacterEventData m_Data = null;
        CutsceneCharacter m_Character;
        bool m_Finished = false;

        float m_GoalPosition = -1;

        public ShowCharacterEvent(Cutscene i_Cutscene, ShowCharacterEventData i_Data) : base(i_Cutscene)
        {
            m_Data = i_Data;
        }

        public override void OnStart()
        {
            base.OnStart();

            // Cleared on every start so a reused event waits for the new entry animation.
            m_Finished = false;

            CutsceneWindow view = m_Cutscene.View;
            m_Character = DRAVATRO.Singleton<PoolManager>.Instance.GetObjectForType(m_Data.Name, false).GetComponent<CutsceneCharacter>();
            // The position is overwritten below, so only the new parent matters here.
            m_Character.transform.SetParent(view.Elements, true);
            m_Character.CharacterName = m_Data.Name;
            m_Character.Side = m_Data.Side;
            m_GoalPosition = view.GetPosition(m_Data.Side, m_Data.X);
            float y = view.GetHeightPosition(m_Data.Y);
            m_Character.transform.localPosition = new Vector3(m_GoalPosition, y, m_Data.Z);
            m_Character.transform.rotation = Quaternion.identity;
            // Multiplies the current scale instead of replacing it, with x also multiplied by the
            // Side enum's integer value. For example, a scale of (1,1,1), a Scale of 1.2 and a
            // side value of -1 give (-1.2,1.2,1.2), mirroring the character.
            m_Character.transform.localScale = new Vector3(m_Character.transform.localScale.x * m_Data.Scale * (int)m_Data.Side, m_Character.transform.localScale.y * m_Data.Scale, m_Character.transform.localScale.z * m_Data.Scale);

            // OnEntered is the only thing that sets m_Finished, so the event ends only after this
            // callback runs.
            m_Character.SetTrigger(m_Data.Anim, OnEntered);
            m_Cutscene.AddCharacter(m_Character);
            m_Character.FadeToWhite(m_Data.FadeTime, null);

            DRAVATRO.Singleton<DRAVATRO.Audio.AudioManager>.Instance.Play(RenneVan.AudioID_Global.seq_dialog_character_in);
        }

        public override void OnExecute()
        {
            if (m_Finished)
            {
                OnEnd();
            }
        }

        void OnEntered()
        {
            m_Finished = true;
        }
    }
}
