/*
 * Plays the typing sound and adds an SMS with the data's emojis on the data's side as soon as the
 * event starts, then ends on its first OnExecute.
 */
using DRAVATRO;
using DRAVATRO.Audio;
using RenneVan;
using UnityEngine;

namespace CutsceneSystem
{
	public class AddSMSEvent : CutsceneEvent
	{
		private AddSMSEventData m_Data;

		public AddSMSEvent(Cutscene i_Cutscene, AddSMSEventData i_Data)
			: base(i_Cutscene)
		{
			m_Data = i_Data;
		}

		public override void OnStart()
		{
			base.OnStart();

			AudioManager.Instance.Play(AudioID_Global.seq_sms_message_typing);

			m_Cutscene.View.SMSCellphone.AddSMS(m_Data.Side, m_Data.Emojis);
		}

		public override void OnExecute()
		{
			base.OnExecute();

			OnEnd();
		}

		public override void OnEnd()
		{
			base.OnEnd();
		}
	}
}
