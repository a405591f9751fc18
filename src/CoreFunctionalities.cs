/*
 * Connects the game to a Java class on Android for rating prompts, mute detection, media pickers,
 * image fetching and saving, permissions and push-notification token registration. Each request
 * stores its callback, raises a single busy flag and calls a static Java method. A matching
 * handler that takes one string later parses the reply (often JSON), clears the flag and fires the
 * stored callback once. Only one request can be pending at a time, so a second one is refused
 * until a reply arrives. The acknowledged and pending push tokens are saved and loaded through
 * SaveGameManager, and a token is reported to the server only when it differs from the
 * acknowledged one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using DRAVATRO;
using ApplicationSetting = DRAVATRO.ApplicationSetting;
using DRAVATRO.Serialization;

//
//
// WARNING : BE CAREFUL, THIS SINGLTON IS CALLED BY NATIVE
//
//

public class CoreFunctionalities : Singleton<CoreFunctionalities>
{
    /// <summary>
    /// Result delegates, one per request kind; the reply handlers call each stored instance at most
    /// once and then set it to null.
    /// </summary>
    public delegate void RateAppCallback(bool ab_Result);
    public delegate void MuteCallback(bool ab_Muted);
    public delegate void PickerCallback(bool ab_Success, string ao_Data);
    public delegate void MultiPickerCallback(bool ab_Success, string[] ao_URLList);
    public delegate void ImgFetchCallback(bool ab_Success, string ao_ImageFilename, string ao_OriginalFilename, int ai_Orientation);
    public delegate void SaveImgCallback(bool ab_Success, string ao_Error);
    public delegate void RequestPermissionCallback(string ao_Permission, bool ab_Granted);

    private RateAppCallback m_RateAppCallback;
    private MuteCallback m_MuteStateCallback;
    private PickerCallback m_PickerCallback;
    private MultiPickerCallback m_MultiPickerCallback;
    private ImgFetchCallback m_ImgFetchCallback;
    private SaveImgCallback m_SaveImgCallback;
    private RequestPermissionCallback mo_PermissionCallback;

    /// <summary>
    /// One busy flag is shared by every request kind, so while any request is pending all public
    /// request methods refuse new work.
    /// </summary>
    private bool m_WaitingOperation = false;
    /// <summary>
    /// Server address read from plugin data in Start; while it is empty, device tokens are never
    /// sent.
    /// </summary>
    private string m_PushNotifTokenServer = string.Empty;

    //Push notification token
    string m_CurrentPushNotificationToken;
    /// <summary>
    /// m_CurrentPushNotificationToken is the token the server last acknowledged; this one holds a
    /// token that was sent but not yet acknowledged and is promoted only when the request succeeds.
    /// </summary>
    string m_ConfirmingPushNotificationToken;
    public override void Awake()
    {
        m_CurrentPushNotificationToken = string.Empty;
        m_ConfirmingPushNotificationToken = string.Empty;
        base.Awake();
        // Sends this GameObject's name to the Java class during Awake, before any request from
        // Start or the public API.
        CoreFunctionalities_Init(this.name);
    }

    public void Start()
    {
        // An empty or missing setting counts as false; any other value goes through bool.Parse,
        // which accepts only true or false in any letter case and throws on other text.
        string PushNotifAlerts = PluginPlatformData.Instance.GetData("Galdavo_CoreFunctionalities", "PushNotif_Alerts");
        string PushNotifSounds = PluginPlatformData.Instance.GetData("Galdavo_CoreFunctionalities", "PushNotif_Sounds");
        string PushNotifBadges = PluginPlatformData.Instance.GetData("Galdavo_CoreFunctionalities", "PushNotif_Badges");

        m_PushNotifTokenServer = PluginPlatformData.Instance.GetData("Galdavo_CoreFunctionalities", "PushNotif_Server");

        bool alertsEnabled = false;
        bool soundsEnabled = false;
        bool badgesEnabled = false;

        if (!string.IsNullOrEmpty(PushNotifAlerts))
        {
            alertsEnabled = bool.Parse(PushNotifAlerts);
        }

        if (!string.IsNullOrEmpty(PushNotifSounds))
        {
            soundsEnabled = bool.Parse(PushNotifSounds);
        }

        if (!string.IsNullOrEmpty(PushNotifBadges))
        {
            badgesEnabled = bool.Parse(PushNotifBadges);
        }

        CoreFunctionalities_EnablePushNotification(alertsEnabled, soundsEnabled, badgesEnabled);

        // Registers the load, save and reset handlers under this type's full name, so the save key
        // changes if the class is renamed or moved to another namespace.
        Singleton<SaveGameManager>.Instance.Register(GetType().ToString(), LoadGame, SaveGame, ResetData);
    }

    //GENERIC CALLBACKS
    //DID FINISH
    private void DidRegisterPushNotification(string ao_Token)
    {
        // Strips spaces and angle brackets: "<ab12 cd34>" becomes "ab12cd34", so the incoming
        // token compares equal to the stored one whichever of these characters it arrives with.
        ao_Token = ao_Token.Replace(" ", string.Empty);
        ao_Token = ao_Token.Replace("<", string.Empty);
        ao_Token = ao_Token.Replace(">", string.Empty);
        // Only the acknowledged token is compared, so resending an acknowledged token does
        // nothing, while a token that is still pending is sent again.
        if (m_CurrentPushNotificationToken != ao_Token
            && !string.IsNullOrEmpty(m_PushNotifTokenServer))
        {
            // Stored before the request so that PushNotifRequest knows which token to promote when
            // the server answers.
            m_ConfirmingPushNotificationToken = ao_Token;
            Dictionary<string, object> nfos = new Dictionary<string, object>();
            nfos.Add("token", ao_Token);
            //plateform
            if (ApplicationSettings.GetPlatform() == ApplicationSetting.Platform.Platform_iOS)
            {
                nfos.Add("type", 1);
            }
            else if (ApplicationSettings.GetPlatform() == ApplicationSetting.Platform.Platform_Android)
            {
                nfos.Add("type", 2);
            }
            else return;
            Singleton<ServerRequestManager>.Instance.SendRequest("pushnotiftoken", nfos,
                m_PushNotifTokenServer, PushNotifRequest, false, true, true);
        }
    }

    private void PushNotifRequest(int ai_ResultCode, Dictionary<string, object> ao_RequestData)
    {
        // On failure both tokens are left unchanged, so the pending token stays pending until the
        // next send overwrites it.
        if (ai_ResultCode == ServerRequestManager.SUCCESS)
        {
            m_CurrentPushNotificationToken = m_ConfirmingPushNotificationToken;
            m_ConfirmingPushNotificationToken = string.Empty;
        }
    }

    private void LoadGame(BinaryReader ao_InputStream)
    {
        // Reads in the same order SaveGame writes: the acknowledged token first, then the pending
        // one.
        DravatroSerializer<string>.Read(ao_InputStream, ref m_CurrentPushNotificationToken);

        // Older saves may lack the second string, so it is read only if the stream still has data
        // left.
        if (!ao_InputStream.BaseStream.CanSeek
            || ao_InputStream.BaseStream.Position < ao_InputStream.BaseStream.Length)
        {
            DravatroSerializer<string>.Read(ao_InputStream, ref m_ConfirmingPushNotificationToken);
        }
    }

    private void SaveGame(BinaryWriter ao_OutputStream)
    {
        DravatroSerializer<string>.Write(ao_OutputStream, m_CurrentPushNotificationToken);
        // Both strings are always written, so every save made now contains the second field.
        DravatroSerializer<string>.Write(ao_OutputStream, m_ConfirmingPushNotificationToken);
    }

    private void ResetData()
    {
        // Clears only the acknowledged token and leaves the pending one. Because the current token
        // is now empty, the next registration is sent again whenever a server is configured.
        m_CurrentPushNotificationToken = string.Empty;
    }

    //API
    //PLEASE BEWARE OF BLOCKING API MISS OPERATIONS YOU CANNOT ASK FOR MULTIPLE OPERATIONS
    //Native Dialog system

    public bool ShowRateThisAppDialog(string ao_Title, string ao_Message, string ao_OKText, string ao_CancelText, RateAppCallback ao_Callback)
    {
        // A null callback or a pending request returns false and shows nothing. The Java call's
        // outcome is not checked, so true means only that the request was issued.
        if (ao_Callback != null
            && !IsBusy())
        {
            m_RateAppCallback = ao_Callback;
            m_WaitingOperation = true;
            CoreFunctionalities_ShowRateThisApp(ao_Title, ao_Message, ao_OKText, ao_CancelText, ApplicationSettings.GetMarketID());
            return true;
        }
        return false;
    }

    public void DetectMuteSwitch(MuteCallback ao_MuteCallback)
    {
        // This returns nothing, so a caller cannot tell a refused request (busy, or a null
        // callback) from one that is waiting for its reply.
        if (ao_MuteCallback != null
            && !IsBusy())
        {
            m_MuteStateCallback = ao_MuteCallback;
            m_WaitingOperation = true;
            CoreFunctionalities_DetectMuteSwitch();
        }
    }

    //APIs

    public bool OpenMoviePicker(PickerCallback ao_Callback, float af_MaxLengthSeconds = -1.0f)
    {
        // The callback and the busy flag are set before the Java call. If Java reports that the
        // picker could not open, both are rolled back so later requests are not blocked.
        if (!IsBusy() && ao_Callback != null)
        {
            m_PickerCallback = ao_Callback;
            m_WaitingOperation = true;
            if (!CoreFunctionalities_OpenMoviePicker(af_MaxLengthSeconds))
            {
                m_PickerCallback = null;
                m_WaitingOperation = false;
                return false;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same set-then-roll-back pattern as OpenMoviePicker; PickedResult and PickerFailed deliver
    /// the reply, and both share m_PickerCallback with the movie picker.
    /// </summary>
    public bool OpenImagePicker(PickerCallback ao_Callback)
    {
        if (!IsBusy() && ao_Callback != null)
        {
            m_PickerCallback = ao_Callback;
            m_WaitingOperation = true;
            if (!CoreFunctionalities_OpenImagePicker())
            {
                m_PickerCallback = null;
                m_WaitingOperation = false;
                return false;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// The selection limit, 100 by default, is passed unchanged to Java; the reply comes back as
    /// JSON to MultiPickerResult.
    /// </summary>
    public bool OpenMultiImagePicker(MultiPickerCallback ao_Callback, int ai_MaxSelectCount = 100)
    {
        if (!IsBusy() && ao_Callback != null)
        {
            m_MultiPickerCallback = ao_Callback;
            m_WaitingOperation = true;
            if (!CoreFunctionalities_OpenMultiImagePicker(ai_MaxSelectCount))
            {
                m_MultiPickerCallback = null;
                m_WaitingOperation = false;
                return false;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// State is set before the Java call and undone when the call returns false; the reply goes to
    /// ImageFetched.
    /// </summary>
    public bool FetchImage(string ao_ImgURL, ImgFetchCallback ao_Callback)
    {
        if (!IsBusy() && ao_Callback != null)
        {
            m_ImgFetchCallback = ao_Callback;
            m_WaitingOperation = true;
            if (CoreFunctionalitites_FetchImage(ao_ImgURL))
            {
                return true;
            }
            else
            {
                m_WaitingOperation = false;
                m_ImgFetchCallback = null;
            }
        }
        return false;
    }

    /// <summary>
    /// Same set-then-roll-back pattern; the reply reaches SavedImageToAlbum as JSON with a result
    /// flag and an optional reason.
    /// </summary>
    public bool SaveImageToAlbum(string ao_ImgFilename, SaveImgCallback ao_Callback)
    {
        if (!IsBusy() && ao_Callback != null)
        {
            m_SaveImgCallback = ao_Callback;
            m_WaitingOperation = true;
            if (CoreFunctionalitites_SaveImageToAlbum(ao_ImgFilename))
            {
                return true;
            }
            else
            {
                m_WaitingOperation = false;
                m_SaveImgCallback = null;
            }
        }
        return false;
    }

    /// <summary>
    /// With ab_OpenPermissionDialog false, the Java return value is the whole answer: the callback
    /// is dropped and the busy flag is never raised. With it true, a true return means a dialog is
    /// pending and the reply will reach Permission, while false rolls the callback back.
    /// </summary>
    public bool RequestPermission(string ao_Permission, RequestPermissionCallback ao_Callback, bool ab_OpenPermissionDialog = true)
    {
        if (!IsBusy() && ao_Callback != null)
        {
            mo_PermissionCallback = ao_Callback;
            bool ret = CoreFunctionalitites_RequestPermission(ao_Permission, ab_OpenPermissionDialog);
            if (!ab_OpenPermissionDialog)
            {
                mo_PermissionCallback = null;
                return ret;
            }
            else
            {
                if (ret)
                {
                    m_WaitingOperation = true;
                    return true;
                }
                else
                {
                    mo_PermissionCallback = null;
                    return false;
                }
            }
        }
        return false;
    }

    //INTERNAL ASYNC WAITING
    private bool IsBusy()
    {
        return m_WaitingOperation;
    }

    //NATIVE CALLBACKS
    private void RateThisAppResult(string ao_Result)
    {
        // The busy flag is cleared only after the callback returns, so a request started inside
        // this callback is refused, whereas the other handlers clear the flag first. Only the
        // exact text "YES" counts as acceptance.
        if (m_RateAppCallback != null)
        {
            m_RateAppCallback(ao_Result.Equals("YES"));
            m_RateAppCallback = null;
        }
        m_WaitingOperation = false;
    }

    private void Mute_State(string ao_MuteState)
    {
        // Clearing the flag first lets the callback start another request; only the exact string
        // "true" reports muted.
        m_WaitingOperation = false;
        if (m_MuteStateCallback != null)
        {
            m_MuteStateCallback(ao_MuteState == "true");
            m_MuteStateCallback = null;
        }
    }

    /// <summary>
    /// Shared by the movie picker and the single-image picker: the raw result string goes to the
    /// callback with success set to true.
    /// </summary>
    private void PickedResult(string ao_Result)
    {
        m_WaitingOperation = false;
        if (m_PickerCallback != null)
        {
            m_PickerCallback(true, ao_Result);
            m_PickerCallback = null;
        }
    }

    /// <summary>
    /// Reports failure through the same callback, passing the error text where the picked data
    /// would go.
    /// </summary>
    private void PickerFailed(string ao_Error)
    {
        m_WaitingOperation = false;
        if (m_PickerCallback != null)
        {
            m_PickerCallback(false, ao_Error);
            m_PickerCallback = null;
        }
    }

    private void MultiPickerResult(string ao_JSONResult)
    {
        m_WaitingOperation = false;
        if (m_MultiPickerCallback != null)
        {
            // A missing "result" key gives false, and a missing "URLs" key leaves the array null,
            // so callbacks must handle null even on success. Each list element is cast to string,
            // so a non-string entry throws InvalidCastException.
            Dictionary<string, object> dict = (Dictionary<string, object>)DRAVATRO.MiniJSON.Json.Deserialize(ao_JSONResult);

            bool success = false;
            string[] urls = null;
            if (dict.ContainsKey("result"))
            {
                success = dict["result"].ResultToBool();
            }
            if (dict.ContainsKey("URLs"))
            {
                List<object> urlsList = dict["URLs"] as List<object>;
                urls = new string[urlsList.Count];
                for (int i = 0; i < urlsList.Count; i++)
                {
                    urls[i] = (string)urlsList[i];
                }
            }

            m_MultiPickerCallback(success, urls);
            m_MultiPickerCallback = null;
        }
    }

    private void ImageFetched(string ao_JSONResult)
    {
        m_WaitingOperation = false;
        if (m_ImgFetchCallback != null)
        {
            // Each absent key falls back to a default: false, empty strings and orientation 0. A
            // filename that is present but not a string becomes null through the as cast.
            Dictionary<string, object> dict = (Dictionary<string, object>)DRAVATRO.MiniJSON.Json.Deserialize(ao_JSONResult);
            bool success = false;
            string imageFilename = string.Empty;
            string originalFilename = string.Empty;
            int orientation = 0;
            if (dict.ContainsKey("result"))
            {
                success = dict["result"].ResultToBool();
            }
            if (dict.ContainsKey("filename"))
            {
                imageFilename = (dict["filename"] as string);
            }
            if (dict.ContainsKey("srcfilename"))
            {
                originalFilename = (dict["srcfilename"] as string);
            }
            if (dict.ContainsKey("orientation"))
            {
                orientation = dict["orientation"].ResultToInt();
            }

            m_ImgFetchCallback(success, imageFilename, originalFilename, orientation);
            m_ImgFetchCallback = null;
        }
    }

    private void SavedImageToAlbum(string ao_JSONResult)
    {
        m_WaitingOperation = false;
        if (m_SaveImgCallback != null)
        {
            Dictionary<string, object> dict = (Dictionary<string, object>)DRAVATRO.MiniJSON.Json.Deserialize(ao_JSONResult);
            bool success = false;
            // Defaults to "Malformed reason" when the reply has no reason key. Any success
            // replaces the error with an empty string, so a reason sent along with success is
            // dropped.
            string error = "Malformed reason";
            if (dict.ContainsKey("result"))
            {
                success = dict["result"].ResultToBool();
            }
            if (dict.ContainsKey("reason"))
            {
                error = (dict["reason"] as string);
            }
            if (success == true)
            {
                error = string.Empty;
            }
            m_SaveImgCallback(success, error);
            m_SaveImgCallback = null;
        }
    }

    private void Permission(string ao_ResultJSON)
    {
        m_WaitingOperation = false;
        if (mo_PermissionCallback != null)
        {
            Dictionary<string, object> dict = (Dictionary<string, object>)DRAVATRO.MiniJSON.Json.Deserialize(ao_ResultJSON);
            // Both keys are read by direct indexing, without the ContainsKey checks used
            // elsewhere, so a reply that lacks "name" or "granted" throws KeyNotFoundException.
            // The callback is then neither called nor cleared, though the busy flag is already
            // false.
            string perms = dict["name"].ResultToString();
            bool granted = dict["granted"].ResultToBool();
            mo_PermissionCallback(perms, granted);
            mo_PermissionCallback = null;
        }
    }

    /// <summary>
    /// Created on first use by InitJava and reused by every router method below, so any of them can
    /// run first.
    /// </summary>
    private AndroidJavaClass m_AndroidClass;
    private void InitJava()
    {
        if (m_AndroidClass == null)
		    m_AndroidClass = new AndroidJavaClass("com.galdavo.CoreFunctionalities");
    }

    //Router
    private void CoreFunctionalities_Init(string ao_ObjectName)
    {
        InitJava();
        m_AndroidClass.CallStatic("CoreFunctionalities_Init", ao_ObjectName);
    }

    private void CoreFunctionalities_ShowRateThisApp(string ao_Title, string ao_Message, string ao_OKText, string ao_CancelText, string ao_AppID)
    {
        InitJava();
        m_AndroidClass.CallStatic("CoreFunctionalities_ShowRateThisApp", ao_Title, ao_Message, ao_OKText, ao_CancelText, ApplicationSettings.GetBundleID());
    }

    private void CoreFunctionalities_EnablePushNotification(bool ab_Alerts, bool ab_Sounds, bool ab_Badges)
    {
    }

    private void CoreFunctionalities_DetectMuteSwitch()
    {
        InitJava();
        m_AndroidClass.CallStatic("CoreFunctionalities_DetectMuteSwitch");
    }

    /// <summary>
    /// Each router wraps one static Java method. The string passed to CallStatic must match the
    /// Java method name exactly, and callers read the bool result as whether the native side
    /// accepted the request.
    /// </summary>
    private bool CoreFunctionalities_OpenMoviePicker(float af_MaxLength)
    {
        InitJava();
        return m_AndroidClass.CallStatic<bool>("CoreFunctionalities_OpenMoviePicker", af_MaxLength);
    }

    private bool CoreFunctionalities_OpenImagePicker()
    {
        InitJava();
        return m_AndroidClass.CallStatic<bool>("CoreFunctionalities_OpenImagePicker");
    }

    private bool CoreFunctionalities_OpenMultiImagePicker(int ai_MaxSelectCount)
    {
        InitJava();
        return m_AndroidClass.CallStatic<bool>("CoreFunctionalities_OpenMultiImagePicker", ai_MaxSelectCount);
    }

    private bool CoreFunctionalitites_FetchImage(string ao_ImgURL)
    {
        InitJava();
        return m_AndroidClass.CallStatic<bool>("CoreFunctionalitites_FetchImage", ao_ImgURL);
    }

    private bool CoreFunctionalitites_SaveImageToAlbum(string ao_ImgFilename)
    {
        InitJava();
        return m_AndroidClass.CallStatic<bool>("CoreFunctionalitites_SaveImageToAlbum", ao_ImgFilename);
    }

    private bool CoreFunctionalitites_RequestPermission(string ao_Permission, bool ab_OpenPermissionDialog)
    {
        InitJava();
        return m_AndroidClass.CallStatic<bool>("CoreFunctionalitites_RequestPermission", ao_Permission, ab_OpenPermissionDialog);
    }
}
