/*
 * Routes messages keyed by MessageIDs to multicast callbacks, all held in static state. A callback
 * may call Broadcast while a message is being delivered, and that new message is queued rather
 * than delivered nested. Each queued message goes out after the current delivery finishes, in the
 * order it was queued. Listeners are added and removed per ID with RegisterCallback and
 * UnregisterCallback.
 */
using System;
using System.Collections.Generic;

namespace DRAVATRO
{

	//! Manage the comunication between different managers.
	public sealed class MessageManager
	{
		/// <summary>
		/// Holds a queued message ID and its parameters until the current delivery finishes.
		/// </summary>
		private class WaitingBroadcast
		{
			public MessageIDs m_Message;
			public object[] m_ParamList;

			public WaitingBroadcast(MessageIDs ao_ID, object[] ao_ParamList)
			{
				m_Message = ao_ID;
				m_ParamList = ao_ParamList;
			}
		}

		//! Type of callbacks that can receive message.
		public delegate void MessageCallback(object[] ao_Params);

		/// <summary>
		/// True only while Internal_Broadcast is running a callback chain; Broadcast reads it to
		/// choose between delivering now and queueing.
		/// </summary>
		static bool msb_IsBroadcasting;
		static List<WaitingBroadcast> mso_WaitingMsgList;

		static Dictionary<MessageIDs, MessageCallback> mso_ListenerDict;

		/// <summary>
		/// Adds one null entry for every MessageIDs value, so the dictionary indexers in
		/// RegisterCallback, UnregisterCallback and Internal_Broadcast always find the key.
		/// </summary>
		static MessageManager()
		{
			msb_IsBroadcasting = false;
			mso_WaitingMsgList = new List<WaitingBroadcast>();

			mso_ListenerDict = new Dictionary<MessageIDs, MessageCallback>();
			foreach (MessageIDs lo_ID in Enum.GetValues(typeof(MessageIDs)))
				mso_ListenerDict.Add(lo_ID, null);
		}

		//! Register callback for a specific message.
		public static void RegisterCallback(MessageIDs ao_Message, MessageCallback ao_Callback)
		{
			// Delegate.Combine with a null entry returns the new callback itself, so the first
			// registration needs no special case.
			mso_ListenerDict[ao_Message] = (MessageCallback)Delegate.Combine(mso_ListenerDict[ao_Message], ao_Callback);
		}

		//! Unregister callback for a specific message.
		public static void UnregisterCallback(MessageIDs ao_Message, MessageCallback ao_Callback)
		{
			mso_ListenerDict[ao_Message] = (MessageCallback)Delegate.Remove(mso_ListenerDict[ao_Message], ao_Callback);
		}

		//! Broadcast a message with possible parameters.
		public static void Broadcast(MessageIDs ao_Message, params object[] ao_ParamList)
		{
			// Example: a listener of message A broadcasts B while A is being delivered; B is
			// queued, A's remaining listeners finish, then B is sent.
			if (!msb_IsBroadcasting)
				Internal_Broadcast(ao_Message, ao_ParamList);
			else
			{
				WaitingBroadcast lo_Caller = new WaitingBroadcast(ao_Message, ao_ParamList);
				mso_WaitingMsgList.Add(lo_Caller);
			}
		}

		//! Broadcast a message with possible parameters.
		private static void Internal_Broadcast(MessageIDs ao_Message, object[] ao_ParamList)
		{
			msb_IsBroadcasting = true;

			// An exception from any listener is caught and discarded, so the rest of the method
			// still runs, clearing the flag and draining the queue.
			try
			{
				MessageCallback lo_Callback = mso_ListenerDict[ao_Message];
				if (lo_Callback != null)
					lo_Callback( ao_ParamList );
			}
			catch (Exception)
			{
			}

			// The flag is cleared before the recursive call so it can set it again; each queued
			// message adds one level of recursion until the queue is empty.
			if (mso_WaitingMsgList.Count > 0)
			{
				WaitingBroadcast lo_First = mso_WaitingMsgList[0];
				mso_WaitingMsgList.RemoveAt(0);
				
				msb_IsBroadcasting = false;
				Internal_Broadcast(lo_First.m_Message, lo_First.m_ParamList);
			}
			else
				msb_IsBroadcasting = false;
		}
	}
}
