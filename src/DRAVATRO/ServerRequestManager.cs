/*
 * Queues JSON requests to a PHP endpoint and sends them one at a time, oldest first, retrying
 * failures and reporting results through each request's callback. SendRequest builds the whole
 * POST body up front, moving byte arrays out of the request into a binary block that comes before
 * the JSON header, and appends the result to the pending list. Update starts SendRequestRoutine
 * whenever nothing is in flight. That routine runs TimeOutRoutine alongside itself, parses the
 * reply, puts returned byte arrays back into the data and calls back. SendRequestRoutine,
 * TimeOutRoutine and Retry share m_SendingRequest and m_CurrentTryIndex to decide whether the head
 * request is sent again or dropped.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DRAVATRO.MiniJSON;
using DRAVATRO.ServerRequests;

namespace DRAVATRO
{
	public class ServerRequestManager : Singleton<ServerRequestManager>
	{
		/// <summary>
		/// Result codes handed to callbacks; ERROR is also the result when a reply has no result
		/// field.
		/// </summary>
		public static readonly int SUCCESS = 1;
		public static readonly int ERROR = -1;
		public static readonly uint CLT_ERROR_WEB_EXCEPTION = 0x30000;
		public static readonly uint CLT_ERROR_JSONDECODE_ERROR = 0x40000;
		public static readonly uint CLT_ERROR_NO_ERROR_ID_FROM_SVR = 0x70010000;
		public static readonly uint CLT_ERROR_NO_ERROR_BLOCK_FROM_SVR = 0x70020000;
		public static readonly uint SVR_ERROR_NO_USER = 0x20;
		public static readonly uint SVR_ERROR_SESSION_WRONG = 0x29;
		public static readonly uint SVR_ERROR_INVALID_REQUEST = 0x40;
		public static readonly uint SVR_ERROR_INVALID_DATA = 0x41;
		public static readonly uint SVR_ERROR_DEFAULT_ERROR = 0xFFFFFFFF;


    /// <summary>
    /// Client-side error IDs placed under error_id in the dictionary given to the callback once the
    /// last try fails.
    /// </summary>
    public const uint CLT_ERROR_NO_NET_ACCESS = 0x00010000;
    public const uint CLT_ERROR_SERVER_TIMEOUT = 0x00020000;

    /// <summary>
    /// A server error_id above this value is treated as a failed try instead of a normal reply.
    /// </summary>
    private static readonly uint SVR_ERROR_RETRY_ID = 1000000;

    /// <summary>
    /// Seconds before TimeOutRoutine abandons a send; Awake resets a value of zero or less to 15.
    /// </summary>
    public int m_TimeOutInSeconds = 15;
    /// <summary>
    /// Number of sends allowed per request; after the last failed one, Retry drops the request and
    /// reports the error.
    /// </summary>
    public int m_MaximumTryCount = 5;

    private string m_DeviceID = string.Empty;

    /// <summary>
    /// Tries already spent on the head of m_PendingRequestList; reset to 0 when that request
    /// completes or is dropped.
    /// </summary>
    private int m_CurrentTryIndex;
    private WWW m_CurrentWebRequest;
    /// <summary>
    /// FIFO queue of fully built packets; index 0 is the one being sent.
    /// </summary>
    private List<RequestInfo> m_PendingRequestList = new List<RequestInfo>();

    /// <summary>
    /// True while SendRequestRoutine owns the head request; Update only starts a new send when this
    /// is false.
    /// </summary>
    private bool m_SendingRequest;

    public static readonly string KEY_ERROR_ID = "error_id";
    public static readonly string KEY_ERROR_INFO = "error_info";

    /// <summary>
    /// Dictionary key whose byte[] value is sent as a binary part; in the JSON the bytes are
    /// replaced by a binaryref_ name.
    /// </summary>
    public static readonly string KEY_BIN_PART = "binary_part";
    private static readonly string KEY_BIN_REF = "binaryref_";


    public bool IsNetAccessible
    {
      get
      {
        // Treats the loopback and unspecified IPv4 addresses as having no network.
        string ipAddress = Network.player.ipAddress;
        return ipAddress != "127.0.0.1" && ipAddress != "0.0.0.0";
      }
    }


    public override void Awake()
    {
      m_DontDestroyOnLoad = true;
      base.Awake();

      // This persisted identifier is used unless SetDeviceID replaces it later.
      m_DeviceID = GetSafeDeviceID();

      if (m_TimeOutInSeconds <= 0)
        m_TimeOutInSeconds = 15;
    }

    public void Update()
    {
      // Started by name so that TimeOutRoutine can stop it by name.
      if (!m_SendingRequest && m_PendingRequestList.Count > 0)
        StartCoroutine("SendRequestRoutine");
    }

    public static string GetSafeDeviceID()
    {
      // Created once and stored in PlayerPrefs, so later runs reuse the same ID: DRAVATRO followed
      // by the 32 hex digits of a new GUID with its dashes removed.
      if (!PlayerPrefs.HasKey("GaldavoUserID"))
        PlayerPrefs.SetString("GaldavoUserID", "DRAVATRO" + System.Guid.NewGuid().ToString().Replace("-", string.Empty));

      return PlayerPrefs.GetString("GaldavoUserID");
    }

    public void SetDeviceID(string deviceID)
    {
      m_DeviceID = deviceID;
    }

    public bool SendRequest(string ao_Action, object ao_Request, string ao_Address, RequestCallbackWithUserData ao_Callback, object ao_CallbackUserData = null, bool ab_BinaryMode = true, bool ab_EncryptRequest = true, bool ab_DecryptResponse = true)
    {
      // Queues the request with no plain callback, then attaches the user-data callback to the
      // entry just appended. This relies on the other overload always appending exactly one
      // request and returning true.
      if (SendRequest(ao_Action, ao_Request, ao_Address, (RequestCallback)null, ab_BinaryMode, ab_EncryptRequest, ab_DecryptResponse))
      {
        RequestInfo lastRequest = m_PendingRequestList[m_PendingRequestList.Count - 1];
        lastRequest.m_CallbackWithUserData = ao_Callback;
        lastRequest.m_CallbackUserData = ao_CallbackUserData;

        return true;
      }
      else
        return false;
    }

    public bool SendRequest(string ao_Action, object ao_Request, string ao_Address, RequestCallback ao_Callback, bool ab_BinaryMode = true, bool ab_EncryptRequest = true, bool ab_DecryptResponse = true)
    {
      // Create new request info
      RequestInfo oRequestInfo = new RequestInfo();
      oRequestInfo.m_Action = ao_Action;
      oRequestInfo.m_Callback = ao_Callback;
      oRequestInfo.m_Address = ao_Address;
      oRequestInfo.m_DecryptResponse = ab_DecryptResponse;
      oRequestInfo.m_BinaryMode = ab_BinaryMode;

      // Add main.php if request doesn't contain php file name
      if (!oRequestInfo.m_Address.EndsWith(".php"))
      {
        if (!oRequestInfo.m_Address.EndsWith("/"))
          oRequestInfo.m_Address += "/";

        oRequestInfo.m_Address += "main.php";
      }

      // Append http if necessary
      if (!oRequestInfo.m_Address.StartsWith("http"))
        oRequestInfo.m_Address = "http://" + oRequestInfo.m_Address;

      List<byte[]> oGivenBufferList = new List<byte[]>();
      List<string> oGivenNameList = new List<string>();

      // Must run before serializing. It swaps each binary_part byte[] in ao_Request for its
      // reference name, so the JSON carries names while the bytes go into the binary block;
      // ao_Request is modified in place.
      if (ab_BinaryMode)
        ExtractBinaryParts(ao_Request, ref oGivenBufferList, ref oGivenNameList);

      // Construct the request (JSONified)
      string oRequest = Json.Serialize(ao_Request);

      // A null request serializes as null and is sent as an empty JSON string instead.
      if (string.IsNullOrEmpty(oRequest) || oRequest.Equals("null"))
        oRequest = "\"\"";

      string oServerPacket = string.Empty;

      // Without binary parts the body is a form field named request; with them, the JSON header
      // follows the raw bytes with no prefix.
      if (oGivenBufferList.Count == 0)
        oServerPacket = "request=";

      oServerPacket += "{\"action\":\"" + ao_Action + "\", \"device_id\":\"" + m_DeviceID + "\", \"data\":" + oRequest;

      // Create the request
      using (MemoryStream oRequestStream = new MemoryStream())
      {
        if (oGivenBufferList.Count > 0)
          oServerPacket += ",\"objs\":[";

        string oComa = string.Empty;
        // Each part is written into the stream, encrypted or raw, in extraction order. Its length
        // as written goes into slen.
        for (int i = 0; i < oGivenBufferList.Count; ++i)
        {
          long oStreamPosStart = oRequestStream.Length;
          if (ab_EncryptRequest)
            using (MemoryStream oBinaryStream = new MemoryStream(oGivenBufferList[i]))
              DataTransform.Encrypt(oBinaryStream, oRequestStream);
          else
            oRequestStream.Write(oGivenBufferList[i], 0, oGivenBufferList[i].Length);

          // For two raw parts of 10 and 20 bytes, the header gains objs entries binaryref_0000
          // with slen 10 and binaryref_0001 with slen 20, and the binary block is 30 bytes long.
          oServerPacket += oComa + "{\"name\":\"" + oGivenNameList[i] + "\",\"slen\":\"" + (oRequestStream.Length - oStreamPosStart) + "\"}";
          oComa = ",";
        }

        // This is the length of the binary block only. SendRequestRoutine passes it as the binary
        // query value so the server can split the block from the JSON that follows.
        oRequestInfo.m_RequestBinaryDataLength = oRequestStream.Length;

        if (oGivenBufferList.Count > 0)
          oServerPacket += "]";

        oServerPacket += "}";

        byte[] oRequestPacket = Encoding.UTF8.GetBytes(oServerPacket);
        // The JSON header is appended after the binary block in the final body.
        oRequestStream.Write(oRequestPacket, 0, oRequestPacket.Length);

        oRequestInfo.m_RequestConvertedData = oRequestStream.ToArray();
      }

      m_PendingRequestList.Add(oRequestInfo);

      return true;
    }

    private void ExtractBinaryParts(object ao_Data, ref List<byte[]> ao_BinaryDataList, ref List<string> ao_BinaryDataNameList)
    {
      // Walks lists and dictionaries recursively and leaves any other value alone.
      if (ao_Data is IList)
      {
        IList oDataList = (IList)ao_Data;
        for (int i = 0; i < oDataList.Count; ++i)
          ExtractBinaryParts(oDataList[i], ref ao_BinaryDataList, ref ao_BinaryDataNameList);
      }
      else if (ao_Data is IDictionary)
      {
        IDictionary oDataDictionary = (IDictionary)ao_Data;

        // "binary_part"
        bool bIsModified = false;
        // Removing and re-adding a key invalidates the key enumerator, so the foreach breaks after
        // one replacement and the scan restarts. The loop ends once binary_part holds a name
        // string rather than a byte[].
        do
        {
          bIsModified = false;
          foreach (object key in oDataDictionary.Keys)
          {
            if (key is string && ((string)key).Equals(KEY_BIN_PART))
            {
              object oValue = oDataDictionary[key];
              if (oValue is byte[])
              {
                ao_BinaryDataList.Add((byte[])oValue);
                // Names are numbered by order of discovery with four digits, starting at
                // binaryref_0000, so they line up with the order of the byte array list.
                string oName = KEY_BIN_REF + ao_BinaryDataNameList.Count.ToString("D4");
                ao_BinaryDataNameList.Add(oName);

                oDataDictionary.Remove(key);
                oDataDictionary.Add(key, oName);

                bIsModified = true;

                break;
              }
            }
          }
        } while (bIsModified);

        // Recursion runs after the replacement, so nested dictionaries and lists are scanned too.
        foreach (object key in oDataDictionary.Keys)
          ExtractBinaryParts(oDataDictionary[key], ref ao_BinaryDataList, ref ao_BinaryDataNameList);
      }
    }

    /// <summary>
    /// Does the reverse of ExtractBinaryParts for replies. It finds string values under keys
    /// starting with binary_part that begin with binaryref_, strips that prefix, matches the rest
    /// against the part names read from objs, and puts the matching byte array back under
    /// binary_part.
    /// </summary>
    private void RestoreBinaryParts(object ao_Data, List<byte[]> ao_BinaryDataList, List<string> ao_BinaryDataNameList)
    {
      if (ao_Data is IList)
      {
        IList oDataList = (IList)ao_Data;
        for (int i = 0; i < oDataList.Count; ++i)
          RestoreBinaryParts(oDataList[i], ao_BinaryDataList, ao_BinaryDataNameList);
      }
      else if (ao_Data is IDictionary)
      {
        IDictionary oDataDictionary = (IDictionary)ao_Data;

        // "binaryref_"
        bool bIsModified = false;
        do
        {
          bIsModified = false;
          foreach (object key in oDataDictionary.Keys)
          {
            if (key is string && ((string)key).StartsWith(KEY_BIN_PART))
            {
              object oValue = oDataDictionary[key];
              if (oValue is string)
              {
                string oName = (string)oValue;
                if (oName.StartsWith(KEY_BIN_REF))
                {
                  oName = oName.Substring(KEY_BIN_REF.Length);
                  for (int i = 0; i < ao_BinaryDataNameList.Count; ++i)
                  {
                    if (ao_BinaryDataNameList[i].Equals(oName))
                    {
                      // Matched entries are removed from both lists so each part is used once, and
                      // the scan restarts because the dictionary changed.
                      oDataDictionary.Remove(key);
                      oDataDictionary.Add(KEY_BIN_PART, ao_BinaryDataList[i]);
                      bIsModified = true;
                      ao_BinaryDataList.RemoveAt(i);
                      ao_BinaryDataNameList.RemoveAt(i);

                      break;
                    }
                  }

                  if (bIsModified)
                    break;
                }
              }
            }
          }
        } while (bIsModified);

        foreach (object key in oDataDictionary.Keys)
          RestoreBinaryParts(oDataDictionary[key], ao_BinaryDataList, ao_BinaryDataNameList);
      }
    }

    /// <summary>
    /// Encodes big-endian on any host, so 258 gives the bytes 0, 0, 1, 2.
    /// </summary>
    public static byte[] Int32ToByteArray(int ao_Int32)
    {
      byte[] aoBytes = BitConverter.GetBytes(ao_Int32);
      if (BitConverter.IsLittleEndian)
        Array.Reverse(aoBytes);

      return aoBytes;
    }

    /// <summary>
    /// Reads a big-endian 4-byte value. The array is reversed in place for the conversion and then
    /// reversed back, so the caller's bytes end up unchanged.
    /// </summary>
    private int ByteArrayToInt32(byte[] ao_Bytes)
    {
      if (BitConverter.IsLittleEndian)
        Array.Reverse(ao_Bytes);

      int iInt32 = BitConverter.ToInt32(ao_Bytes, 0);

      if (BitConverter.IsLittleEndian)
        Array.Reverse(ao_Bytes);

      return iInt32;
    }


    private IEnumerator SendRequestRoutine()
    {
      if (m_PendingRequestList.Count == 0 || m_CurrentTryIndex >= m_MaximumTryCount)
        yield break;

      m_SendingRequest = true;

      RequestInfo oRequest = m_PendingRequestList[0];

      // Runs alongside the request; if it finishes first, it stops this routine and triggers a
      // retry.
      StartCoroutine("TimeOutRoutine");

      string oFullAddress = oRequest.m_Address;
      // The binary query value tells the server how many leading body bytes are binary parts.
      if (oRequest.m_RequestBinaryDataLength > 0)
        oFullAddress += "?binary=" + oRequest.m_RequestBinaryDataLength;

      m_CurrentWebRequest = new WWW(oFullAddress, oRequest.m_RequestConvertedData);
      yield return m_CurrentWebRequest;

      StopCoroutine("TimeOutRoutine");

      try
      {
        try
        {
          if (string.IsNullOrEmpty(m_CurrentWebRequest.error))
          {
            int iStreamPos = -1;
            List<byte[]> oBufferList = null;
            List<string> oBufferNameList = null;
            Dictionary<string, object> oJSONDict = null;

            // A binary reply starts with a 4-byte big-endian JSON length, then the JSON, then the
            // binary parts. An out-of-range length leaves oJSONDict null, which is handled as a
            // decode failure.
            if (oRequest.m_BinaryMode)
            {
              using (MemoryStream oServerResponseStream = new MemoryStream(m_CurrentWebRequest.bytes))
              {
                byte[] aoCurrentByteArray = new byte[4];
                oServerResponseStream.Read(aoCurrentByteArray, 0, aoCurrentByteArray.Length);

                int iJSONLength = ByteArrayToInt32(aoCurrentByteArray);

                if (iJSONLength >= 0 && iJSONLength <= oServerResponseStream.Length - oServerResponseStream.Position)
                {
                  aoCurrentByteArray = new byte[iJSONLength];
                  oServerResponseStream.Read(aoCurrentByteArray, 0, aoCurrentByteArray.Length);

                  oJSONDict = (Dictionary<string, object>)Json.Deserialize(Encoding.UTF8.GetString(aoCurrentByteArray));
                  iStreamPos = (int)oServerResponseStream.Position;
                }
              }
            }
            else
              oJSONDict = (Dictionary<string, object>)Json.Deserialize(m_CurrentWebRequest.text);

            if (oJSONDict == null)
            {
              Retry(CLT_ERROR_JSONDECODE_ERROR, "Failed to decode server JSON response");
              yield break;
            }

            // Parts are cut in objs order from the bytes after the JSON, each slen bytes long. A
            // length running past the end throws; the exception is caught below, and the request
            // is then removed like a completed one.
            if (oJSONDict.ContainsKey("objs") && iStreamPos != -1)
            {
              int iStart = iStreamPos;
              byte[] aoResponseBytes = m_CurrentWebRequest.bytes;

              List<object> oBinList = (List<object>)oJSONDict["objs"];
              oBufferList = new List<byte[]>();
              oBufferNameList = new List<string>();

              oBinList.ForEach((x) =>
              {
                Dictionary<string, object> oCurrentDict = (Dictionary<string, object>)x;
                oBufferNameList.Add((string)oCurrentDict["name"]);

                int iCurLength = int.Parse((string)oCurrentDict["slen"]);
                if (iCurLength < 0 || iStart < 0 || iStart > aoResponseBytes.Length || iCurLength > aoResponseBytes.Length - iStart)
                  throw new InvalidDataException("Binary part length out of range");

                byte[] aoCurrentByteArray = new byte[iCurLength];

                System.Array.Copy(aoResponseBytes, iStart, aoCurrentByteArray, 0, iCurLength);
                oBufferList.Add(aoCurrentByteArray);

                iStart += iCurLength;
              });

              oJSONDict.Remove("objs");
            }

            int iResultID = ERROR;
            // Callbacks always receive a dictionary; a missing or non-object data field becomes an
            // empty one.
            Dictionary<string, object> oResponseDict = oJSONDict.ContainsKey("data") && oJSONDict["data"] != null && oJSONDict["data"] is Dictionary<string, object> ? (Dictionary<string, object>)oJSONDict["data"] : new Dictionary<string, object>();

            if (oJSONDict.ContainsKey("result"))
            {
              object oTempResult = oJSONDict["result"];
              // MiniJSON yields whole numbers as long and other numbers as double; either one is
              // cast to int.
              if (oTempResult is long)
                iResultID = (int)(long)oTempResult;
              else
                iResultID = (int)((double)oTempResult);
            }

            // A large server error ID counts as a failed try, so the same request is sent again
            // or, on the last try, reported with SVR_ERROR_RETRY_ID.
            if (oResponseDict.ContainsKey(KEY_ERROR_ID) && oResponseDict[KEY_ERROR_ID].ResultToInt() > SVR_ERROR_RETRY_ID)
            {
              Retry(SVR_ERROR_RETRY_ID, "Reached maximum retry count");
              yield break;
            }

            if (oBufferList != null && oBufferNameList != null)
            {
              // Parts are decrypted before restoring, so the byte arrays put back into the data
              // are already decrypted.
              if (oRequest.m_DecryptResponse)
              {
                for (int i = 0; i < oBufferList.Count; ++i)
                {
                  using (MemoryStream oSourceStream = new MemoryStream(oBufferList[i]))
                  using (MemoryStream oTransformStream = new MemoryStream())
                  {
                    DataTransform.Decrypt(oSourceStream, oTransformStream);
                    oBufferList[i] = oTransformStream.ToArray();
                  }
                }
              }

              RestoreBinaryParts(oResponseDict, oBufferList, oBufferNameList);
            }

            if (oRequest.HasCallback())
            {
              // Exceptions thrown by the callback are discarded, so the queue still advances.
              try
              {
                oRequest.Callback(iResultID, oResponseDict);
              }
              catch (Exception)
              { }
            }
          }
          else
          {
            // Any WWW error is reported as no network access and handled as a failed try.
            Retry(CLT_ERROR_NO_NET_ACCESS, "Host server not found: " + m_CurrentWebRequest.error);
            yield break;
          }
        }
        catch (Exception)
        { }

        // Reached after success or after any exception above, so a reply that fails to parse
        // removes the request without another try.
        m_PendingRequestList.RemoveAt(0);
        m_SendingRequest = false;
        m_CurrentTryIndex = 0;
      }
      finally
      {
        // Runs on every exit from the try, including the yield break after a Retry call.
        m_CurrentWebRequest.Dispose();
        m_CurrentWebRequest = null;
      }
    }

    /// <summary>
    /// Completes only if SendRequestRoutine is still waiting after m_TimeOutInSeconds, because that
    /// routine stops this one by name once the reply arrives.
    /// </summary>
    private IEnumerator TimeOutRoutine()
    {
      yield return new WaitForSeconds(m_TimeOutInSeconds);

      this.StopCoroutine("SendRequestRoutine");
      if (m_CurrentWebRequest != null)
      {
        m_CurrentWebRequest.Dispose();
        m_CurrentWebRequest = null;
      }

      Retry(CLT_ERROR_SERVER_TIMEOUT, "Server timeout");
    }

    /// <summary>
    /// Leaves the failed request at the head and counts the try, so Update sends it again on the
    /// next frame; on the last try the request is removed instead.
    /// </summary>
    private void Retry(uint au32_ErrorID = 0xFFFFFFFF, string ao_ErrorInfo = "")
    {
      m_SendingRequest = false;

      // With m_MaximumTryCount at 5, this branch runs when four tries are already counted, so a
      // request is sent at most five times.
      if (m_CurrentTryIndex == m_MaximumTryCount - 1 && m_PendingRequestList.Count > 0)
      {
        // The callback receives ERROR with error_id and error_info, and any exception it throws is
        // discarded.
        if (!string.IsNullOrEmpty(ao_ErrorInfo))
        {
          Dictionary<string, object> oResponseDict = new Dictionary<string, object>();
          oResponseDict.Add(KEY_ERROR_ID, au32_ErrorID);
          oResponseDict.Add(KEY_ERROR_INFO, ao_ErrorInfo);

          try
          {
            m_PendingRequestList[0].Callback(ERROR, oResponseDict);
          }
          catch (Exception)
          { }
        }

        m_PendingRequestList.RemoveAt(0);
        m_CurrentTryIndex = 0;
      }
      else
        ++m_CurrentTryIndex;
    }
	}
}
