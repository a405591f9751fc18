/*
 * Moves a named item in a straight line to a target position over the data's time. OnStart turns
 * the data's x and y into view positions and sets a speed that covers the xy distance in that
 * time. OnExecute steps toward the goal with MoveTowards and ends once the time has passed.
 */
using UnityEngine;

namespace CutsceneSystem
{
    public class MoveItemEvent : CutsceneEvent
    {
        private MoveItemEventData m_Data;

        private CutsceneItem m_Item;
        private Vector3 m_GoalPosition;
        private float m_Speed;
        private float m_Timer;

        public MoveItemEvent(Cutscene i_Cutscene, MoveItemEventData i_Data) : base(i_Cutscene)
        {
            m_Data = i_Data;
        }

        public override void OnStart()
        {
            base.OnStart();

            m_Timer = 0f;

            CutsceneWindow window = m_Cutscene.View;

            m_Item = m_Cutscene.GetItem(m_Data.Name);

            if (m_Item != null)
            {
                // Item x positions are always measured from the left side.
                float goal_position_x = window.GetPosition(SideType.Left, m_Data.X);
                float goal_position_y = window.GetHeightPosition(m_Data.Y);

                // Only the xy distance counts, not z: from (0,0) to (3,4) is 5, and a Time of 2
                // gives 2.5 units per second.
                float distance = Mathf.Sqrt(Mathf.Pow(goal_position_x - m_Item.transform.localPosition.x, 2) + Mathf.Pow(goal_position_y - m_Item.transform.localPosition.y, 2));

                m_GoalPosition = new Vector3(goal_position_x, goal_position_y, m_Data.Z);
                m_Speed = distance / m_Data.Time;
            }
        }

        public override void OnExecute()
        {
            base.OnExecute();

            m_Timer += Time.deltaTime;

            // MoveTowards never passes the goal, so a long final frame stops on the goal instead
            // of going past it.
            m_Item.transform.localPosition =
                Vector3.MoveTowards(m_Item.transform.localPosition, m_GoalPosition, m_Speed * Time.deltaTime);
            if (m_Timer >= m_Data.Time)
                OnEnd();
        }

        public override void OnEnd()
        {
            base.OnEnd();
        }
    }
}
