using System.Collections.Generic;
using DRAVATRO.ServerRequests;

namespace DRAVATRO
{
	/// <summary>
	/// A request waiting in ServerRequestManager's queue: what to send, where, and whom to tell.
	/// </summary>
	public class RequestInfo
	{
		#region Member variables
		public string m_Action;
		public RequestCallback m_Callback;
		public RequestCallbackWithUserData m_CallbackWithUserData;
		/// <summary>
		/// Handed back to m_CallbackWithUserData as it is.
		/// </summary>
		public object m_CallbackUserData;
		/// <summary>
		/// Full URL of the script, e.g. "http://host/main.php".
		/// </summary>
		public string m_Address;
		public bool m_DecryptResponse;
		/// <summary>
		/// Attachments go as raw bytes before the JSON, and the reply comes in the binary framing.
		/// </summary>
		public bool m_BinaryMode;
		/// <summary>
		/// Bytes of attachments at the start of m_RequestConvertedData (sent as ?binary=).
		/// </summary>
		public long m_RequestBinaryDataLength;
		/// <summary>
		/// The request body as sent.
		/// </summary>
		public byte[] m_RequestConvertedData;
		#endregion

		#region Public Methods
		public bool HasCallback()
		{
			return m_Callback != null || m_CallbackWithUserData != null;
		}

		/// <summary>
		/// Calls whichever callbacks are set (none is fine).
		/// </summary>
		public void Callback(int ai_ResultID, Dictionary<string, object> ao_Data)
		{
			if (m_Callback != null)
			{
				m_Callback(ai_ResultID, ao_Data);
			}

			if (m_CallbackWithUserData != null)
			{
				m_CallbackWithUserData(ai_ResultID, ao_Data, m_CallbackUserData);
			}
		}
		#endregion
	}
}
