using System;
using System.Collections.Generic;
using UnityEngine;
using DRAVATRO.Audio;

namespace DRAVATRO.UI
{
	/// <summary>
	/// UI button. A click (see EventSelectable: not disabled, under no non-interactable
	/// CanvasGroup) runs CallEvent: it plays each click sound, then sends each event's method
	/// name as a message to its target GameObject (GameObject.SendMessage: every component there
	/// with a method of that name, public or not, taking no argument).
	///
	/// Serialized fields (prefabs):
	///   m_Disabled       bool (from EventSelectable): starts disabled.
	///   m_Events         list of { m_Target: GameObject, m_MethodName: string }, e.g.
	///                    [ { "m_Target": { "$ref": "" }, "m_MethodName": "OnClick_Play" } ]
	///                    ("$ref": "" is the prefab root, typically the window holding the handler).
	///   m_SoundsOnClick  list of { m_SoundEvent: string }, a sound event name as AudioManager
	///                    plays it, e.g. [ { "m_SoundEvent": "ui/button/press" } ].
	/// </summary>
	public class EventButton : EventSelectable
	{
		#region Types
		[Serializable]
		public class EventTarget
		{
			public GameObject m_Target;
			public string m_MethodName;
		}

		[Serializable]
		public class SoundOnClick
		{
			/// <summary>
			/// For example "ui/button/press"; AudioManager maps it to AudioID_Global.ui_button_press.
			/// </summary>
			public string m_SoundEvent;
		}
		#endregion

		#region Member variables
		public List<EventTarget> m_Events = new List<EventTarget>();
		public List<SoundOnClick> m_SoundsOnClick = new List<SoundOnClick>();
		#endregion

		#region Public Methods
		/// <summary>
		/// Adds an event after those already set; registering the same pair twice sends it twice.
		/// </summary>
		public void RegisterEvent(GameObject i_Target, string i_MethodName)
		{
			EventTarget l_Event = new EventTarget();
			l_Event.m_Target = i_Target;
			l_Event.m_MethodName = i_MethodName;
			m_Events.Add(l_Event);
		}

		/// <summary>
		/// Plays the click sounds (when an AudioManager runs), then sends the events in list
		/// order. Events with no target or no method name are skipped.
		/// </summary>
		public virtual void CallEvent()
		{
			if (Singleton<AudioManager>.Exists())
			{
				for (int i = 0; i < m_SoundsOnClick.Count; ++i)
				{
					if (m_SoundsOnClick[i] != null && !string.IsNullOrEmpty(m_SoundsOnClick[i].m_SoundEvent))
					{
						Singleton<AudioManager>.Instance.Play(m_SoundsOnClick[i].m_SoundEvent, null);
					}
				}
			}

			// A handler may register more events or close the window, so a copy is walked.
			EventTarget[] l_Events = m_Events.ToArray();
			for (int i = 0; i < l_Events.Length; ++i)
			{
				if (l_Events[i] != null && l_Events[i].m_Target != null && !string.IsNullOrEmpty(l_Events[i].m_MethodName))
				{
					l_Events[i].m_Target.SendMessage(l_Events[i].m_MethodName);
				}
			}
		}
		#endregion

		#region Protected Methods
		protected override void DoClick()
		{
			CallEvent();
		}
		#endregion
	}
}
