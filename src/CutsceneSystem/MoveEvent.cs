/*
 * Slides a named character horizontally to a target x over the data's time at constant speed,
 * keeping y and setting z to 0. A missing character ends the event on its first OnExecute.
 */
using UnityEngine;

namespace CutsceneSystem
{
    public class MoveEvent : CutsceneEvent
    {
        private MoveEventData m_Data;

        private CutsceneCharacter m_Character;
        private float m_Speed;
        private float m_Timer;

        public MoveEvent(Cutscene i_Cutscene, MoveEventData i_Data) : base(i_Cutscene)
        {
            m_Data = i_Data;
        }

        public override void OnStart()
        {
            base.OnStart();

            m_Timer = 0f;
            CutsceneWindow window = m_Cutscene.View;
            m_Character = m_Cutscene.GetCharacter(m_Data.Name);
            if (m_Character != null)
            {
                float goal_position = window.GetPosition(m_Character.Side, m_Data.X);
                // Speed is distance over duration: a goal of 3, a current x of 1 and a Time of 0.5
                // give 4 units per second; a negative speed moves left.
                m_Speed = (goal_position - m_Character.transform.localPosition.x) / m_Data.Time;
            }
        }

        public override void OnExecute()
        {
            if (m_Character != null)
            {
                m_Timer += Time.deltaTime;
                float new_pos = m_Character.transform.localPosition.x + m_Speed * Time.deltaTime;
                m_Character.transform.localPosition = new Vector3(new_pos, m_Character.transform.localPosition.y, 0f);
                // The event ends by elapsed time, not by position, and each frame moves speed ×
                // deltaTime with no clamp to the goal.
                if (m_Timer >= m_Data.Time)
                    OnEnd();
            }
            else
            {
                OnEnd();
            }
        }
    }
}
