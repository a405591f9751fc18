/*
 * Follows the same delayed flow as the character version, but puts the emojis on the current SMS
 * on the data's side of the SMS cellphone. Ending also plays that side's emoji sound. If the delay
 * is -1 and no emoji info exists, the delay stays -1. The first OnExecute then fires at once,
 * because the timer never starts below -1. m_Added keeps the add to a single time.
 */
using UnityEngine;

namespace CutsceneSystem
{
    public class AddSMSEmojisEvent : CutsceneEvent
    {
        private AddSMSEmojisEventData m_Data;
        private CutsceneResources.EmojisDataInfo m_Emojis;

        private float m_Timer;
        private float m_Delay = -1f;
        private bool m_Added;

        public AddSMSEmojisEvent(Cutscene i_Cutscene, AddSMSEmojisEventData i_Data)
            : base(i_Cutscene)
        {
            m_Data = i_Data;
        }

        public override void OnStart()
        {
            base.OnStart();

            m_Emojis = m_Cutscene.Resources.GetEmojis(m_Data.Emojis.GetObjectName());

            m_Delay = m_Data.Delay;
            // Delay -1 with an info range of 1 to 2 gives a random delay between 1 and 2; a Delay
            // of 0.3 is used as is.
            if (m_Data.Delay == -1f)
            {
                if (m_Emojis != null)
                    m_Delay = GetRandomDelay(m_Emojis);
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

        public override void OnEnd()
        {
            // The sound plays after base.OnEnd on every OnEnd call, even when nothing was added
            // because the info or SMS was missing.
            base.OnEnd();
            m_Cutscene.View.SMSCellphone.PlayEmojisSound(m_Data.Side);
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
            return Random.Range(i_Info.m_MinDelay, i_Info.m_MaxDelay);
        }

        private void AddEmojis()
        {
            // A missing emoji info or no current SMS on that side still counts as added, so the
            // event ends normally.
            if (m_Emojis != null)
            {
                CutsceneSMS sms = m_Cutscene.View.SMSCellphone.GetCurrentSMS(m_Data.Side);
                if (sms != null)
                    sms.AddEmojis(m_Emojis);
            }

            m_Added = true;
        }
    }
}
