/*
 * Opens a promo popup and chains two confirmations before leaving the app. OpenTalvivoLink opens
 * an external-link popup; accepting it opens an age gate, and only the age gate's success callback
 * opens the stored URL with Application.OpenURL.
 */
using UnityEngine;
using DRAVATRO;

public class TalvivoButton : MonoBehaviour
{
    private readonly string TALVIVO_LINK = "https://shop.example/toys/transforming-van";

    private void OnButtonPress()
    {
        WindowManager.Instance.AddWindow(WindowID.ID.TalvivoPromoPopup);
    }

    private void OpenTalvivoLink()
    {
        ShowExternalLinkPopup(() =>
        {
            Application.OpenURL(TALVIVO_LINK);
        });
    }

    /// <summary>
    /// Each call adds one handler to the popup's accept callback. The passed callback runs only
    /// after the link popup is accepted and the age gate succeeds.
    /// </summary>
    private void ShowExternalLinkPopup(AgeGatePopup.m_CallbackEnd i_Callback)
    {
        WindowManager.Instance.AddWindow(WindowID.ID.ExternalLinkPopup);
        ConfirmationPopup confirmationPopup = (ConfirmationPopup) WindowManager.Instance.GetWindow(WindowID.ID.ExternalLinkPopup);
        confirmationPopup.callback_Accept += () =>
        {
            //Show age gate popup. *New functionality to current version of the game must always be restricted by the age gate function*
            ShowAgeGate(i_Callback);
        };
    }

    private void ShowAgeGate(AgeGatePopup.m_CallbackEnd i_Callback)
    {
        WindowManager.Instance.AddWindow(WindowID.ID.AgeGatePopup);
        AgeGatePopup agePopup = (AgeGatePopup) WindowManager.Instance.GetWindow(WindowID.ID.AgeGatePopup);
        // The callback is added to the age gate's success event, so a failed age check never opens
        // the link.
        agePopup.callback_Success += i_Callback;
    }
}
