/*
 * Pauses FlowManager when it starts, plays the "321" sound on each nonzero tick and the "go" sound
 * at zero, then resumes the flow and closes, raising OnFinish only from WindowClosed, after
 * closing.
 */
using RenneVan;
using System;
using UnityEngine;

namespace DRAVATRO
{
	public class CountdownWindow : BaseWindow
	{
		public Action	OnFinish;

		void Start()
		{
			DRAVATRO.Singleton<FlowManager>.Instance.Pause();
		}

		//	Event functions
		public void OnSecondPassed( int i_Second )
		{
			if( i_Second == 0 )
			{
				DRAVATRO.Singleton<DRAVATRO.Audio.AudioManager>.Instance.Play( RenneVan.AudioID_Global.ui_countdown_go, null );
			}
			else
			{
				DRAVATRO.Singleton<DRAVATRO.Audio.AudioManager>.Instance.Play( RenneVan.AudioID_Global.ui_countdown_321, null );
			}
		}

		public void OnCountdown_Finish()
		{
			DRAVATRO.Singleton<FlowManager>.Instance.Resume();

			Close( false );
		}

		protected override void WindowClosed()
		{
			base.WindowClosed();

			if( OnFinish != null )
			{
				OnFinish();
			}
		}
	}
}
