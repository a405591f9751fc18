/*
 * Waits for a delay, then attaches an emoji set from the cutscene's resources to a named
 * character's speech bubble, and ends. OnStart looks up the emoji info and works out the delay. A
 * data delay of -1 asks for a random delay inside the info's min–max range, or zero when no info
 * was found. Each OnExecute adds Time.deltaTime to the timer and, once the timer reaches the
 * delay, adds the emojis once and calls OnEnd.
 */
using UnityEngine;

namespace CutsceneSystem
{
    public class AddEmojisEvent : CutsceneEvent
    {
        private AddEmojisEventData m_Data;
        private CutsceneResources.EmojisDataInfo m_Emojis;

        private float m_Timer;
        /// <summary>
        /// -1 marks a random delay; OnStart always overwrites this field.
        /// </summary>
        private float m_Delay = -1f;
        private bool m_Added;

        public AddEmojisEvent(Cutscene i_Cutscene, AddEmojisEventData i_Data) : base(i_Cutscene)
        {
            m_Data = i_Data;
        }

        public override void OnStart()
        {
            base.OnStart();

            m_Emojis = m_Cutscene.Resources.GetEmojis(m_Data.Emojis.GetObjectName());

            m_Delay = m_Data.Delay;
            if (m_Data.Delay == -1f)
            {
                if (m_Emojis != null)
                    m_Delay = GetRandomDelay(m_Emojis);
                else
                    m_Delay = 0f;
            }
        }

        public override void OnExecute()
        {
            base.OnExecute();

            m_Timer += Time.deltaTime;
            if (m_Timer >= m_Delay && !m_Added)
            {
                AddEmojis();
                OnEnd();
            }
        }

        public override void OnFastForward()
        {
            base.OnFastForward();

            m_Timer = m_Delay;
        }

        public override bool IsFastForwardable()
        {
            return true;
        }

        private float GetRandomDelay(CutsceneResources.EmojisDataInfo i_Info)
        {
            // Float Random.Range can return either bound, so a 0.5–1.5 range gives any delay from
            // 0.5 to 1.5 seconds.
            return Random.Range(i_Info.m_MinDelay, i_Info.m_MaxDelay);
        }

        private void AddEmojis()
        {
            CutsceneCharacter character = m_Cutscene.GetCharacter(m_Data.Name);

            if (character != null && m_Emojis != null)
                character.SpeakBubble.AddEmojis(m_Emojis);

            m_Added = true;
        }
    }
}
