/*
 * Declares two callback types for server request results, taking an int result code and a
 * string-keyed dictionary; one also takes an untyped user-data object.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Networking;

namespace DRAVATRO.ServerRequests
{
	public delegate void RequestCallback(int ai_RequestResultCode, Dictionary<string, object> ao_RequestData);
	public delegate void RequestCallbackWithUserData(int ai_RequestResultCode, Dictionary<string, object> ao_RequestData, object ao_UserData);
}
