/*
 * Runs the settings window: sound and music toggles, language and credits popups, and outbound
 * links. The toggles broadcast the flipped option, and SetupPopup redraws the sprites from
 * OptionsManager state. SetupPopup also runs on Start and on each language change; the popup stays
 * subscribed to language changes until it is destroyed. Policy, terms and service links pass two
 * gates in order, first an external-link confirmation and then an age gate. The chosen address
 * opens only after the age gate reports success.
 */
using UnityEngine;
using System;

using UnityEngine.UI;
using DRAVATRO;

public class SettingsPopup : BaseWindow
{
    [Header("Sound / Music")]
    public Image m_SoundBG = null;
    public Image m_MusicBG = null;
    public Image m_IcoSound = null;
    public Image m_IcoMusic = null;
    public Sprite m_SoundBG_Active = null;
    public Sprite m_SoundBG_Inactive = null;
    public Sprite m_IcoSound_Active = null;
    public Sprite m_IcoSound_Inactive = null;
    public Sprite m_IcoMusic_Active = null;
    public Sprite m_IcoMusic_Inactive = null;

    /// <summary>
    /// Searched in order by language code: for a duplicated code the first entry wins, and a
    /// missing code yields null from the lookups.
    /// </summary>
    public LanguageParameters[] m_LanguageParameters;

    [Serializable]

    public class LanguageParameters
    {
        public DRAVATRO.Localization.LanguageCode m_LanguageCode = DRAVATRO.Localization.LanguageCode.EN_US;
        public Sprite m_Icon = null;
        public string m_PrivacyPolicyLink;
        public string m_TermsOfUseLink;
    }

    [Header("Language")]
    public Image m_LanguageBtn = null;

    public Action OnClosed = null;

    #region Private Methods
    // Use this for initialization
    void Start()
    {
        SetupPopup();
        Singleton<LocalizationManager>.Instance.OnLanguageChange += OnLanguageChange; 
    }

    void OnDestroy()
    {
        // Unsubscribes only while the manager still exists, so a destroyed popup is no longer
        // refreshed.
        if (Singleton<LocalizationManager>.Exists())
        {
            Singleton<LocalizationManager>.Instance.OnLanguageChange -= OnLanguageChange;
        }
    }   

    #region Buttons Handler
    // Sound
    public void OnClick_Sound()
    {
        // Sends the opposite of the current state. SetupPopup then reads OptionsManager again, so
        // the sprites show whatever state it holds once the broadcast returns.
        MessageManager.Broadcast(MessageIDs.MSG_EnableSound, !Singleton<OptionsManager>.Instance.SoundsActive);
        SetupPopup();
    }

    // Music
    public void OnClick_Music()
    {
        MessageManager.Broadcast(MessageIDs.MSG_EnableMusic, !Singleton<OptionsManager>.Instance.MusicActive);
        SetupPopup();
    }

    // Close
    public void OnClick_Close()
    {
        Close(false);
        if (OnClosed != null)
        {
            OnClosed();
        }
    }

    // Language
    public void OnClick_Language()
    {
        Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.LanguageSelectionPopup);
    }

    // Credits
    public void OnClick_Credits()
    {
        Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.CreditsPopup);
    }

    /// <summary>
    /// Each call attaches a fresh handler to the confirmation popup; accepting it chains into
    /// ShowAgeGate with the same final callback.
    /// </summary>
    private void ShowExternalLinkPopup(AgeGatePopup.m_CallbackEnd i_Callback)
    {
        Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.ExternalLinkPopup);
        ConfirmationPopup linkPopup = (ConfirmationPopup)Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.ExternalLinkPopup);

        linkPopup.callback_Accept += () =>
        {
            ShowAgeGate(i_Callback);
        };
    }

    private void ShowAgeGate(AgeGatePopup.m_CallbackEnd i_Callback)
    {
        Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.AgeGatePopup);
        AgeGatePopup agePopup = (AgeGatePopup)Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.AgeGatePopup);

        // The given opener runs only when the age gate reports success.
        agePopup.callback_Success += i_Callback;
    }

    // Policy
    public void OnClick_Policy()
    {
        ShowExternalLinkPopup(OpenPolicyURL);
    }

    private void OpenPolicyURL()
    {
        // Uses the link from the entry for the current language, or null when no entry matches.
        Application.OpenURL(GetLanguagePrivacyPolicyLink(Singleton<LocalizationManager>.Instance.CurrentLang));
    }

    // Terms
    public void OnClick_Terms()
    {
        ShowExternalLinkPopup(OpenTermsURL);
    }

    private void OpenTermsURL()
    {
        Application.OpenURL(GetLanguageTermsOfUseLink(Singleton<LocalizationManager>.Instance.CurrentLang));
    }

    // Service
    public void OnClick_Service()
    {
        ShowExternalLinkPopup(OpenServiceURL);
    }

    private void OpenServiceURL()
    {
        Application.OpenURL("mailto:customerservice@mysterygame.example");
    }
    #endregion

    #region Handle Languages
    /// <summary>
    /// Keeps the language icon in step with the current language whenever the manager raises its
    /// change event.
    /// </summary>
    public void OnLanguageChange() 
    {
        SetupPopup();
    }
    #endregion

    public override bool OnBackButton()
    {
        OnClick_Close();
        return true;
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// With sound off, the inactive background and icon sprites are used. The music background
    /// takes the same background sprites as sound, chosen by the music state.
    /// </summary>
    void SetupPopup()
    {
        m_LanguageBtn.sprite = GetLanguageIcon(Singleton<LocalizationManager>.Instance.CurrentLang);
        if(Singleton<OptionsManager>.Instance.SoundsActive)
        {
            m_SoundBG.sprite = m_SoundBG_Active;
            m_IcoSound.sprite = m_IcoSound_Active;
        }
        else
        {
            m_SoundBG.sprite = m_SoundBG_Inactive;
            m_IcoSound.sprite = m_IcoSound_Inactive;
        }

        if (Singleton<OptionsManager>.Instance.MusicActive)
        {
            m_MusicBG.sprite = m_SoundBG_Active;
            m_IcoMusic.sprite = m_IcoMusic_Active;
        }
        else
        {
            m_MusicBG.sprite = m_SoundBG_Inactive;
            m_IcoMusic.sprite = m_IcoMusic_Inactive;
        }
    }

    /// <summary>
    /// Returns the icon of the first entry whose code matches, or null if none does.
    /// </summary>
    Sprite GetLanguageIcon(DRAVATRO.Localization.LanguageCode i_Code)
    {
        foreach (LanguageParameters languagepatameter in m_LanguageParameters)
        {
            if(languagepatameter.m_LanguageCode == i_Code)
            {
                return languagepatameter.m_Icon;
            }
        }

        return null;
    }

    /// <summary>
    /// Same first-match search as GetLanguageIcon, returning the privacy policy link.
    /// </summary>
    string GetLanguagePrivacyPolicyLink(DRAVATRO.Localization.LanguageCode i_Code)
    {
        foreach (LanguageParameters languagepatameter in m_LanguageParameters)
        {
            if (languagepatameter.m_LanguageCode == i_Code)
            {
                return languagepatameter.m_PrivacyPolicyLink;
            }
        }

        return null;
    }

    /// <summary>
    /// Same first-match search, returning the terms of use link.
    /// </summary>
    string GetLanguageTermsOfUseLink(DRAVATRO.Localization.LanguageCode i_Code)
    {
        foreach (LanguageParameters languagepatameter in m_LanguageParameters)
        {
            if (languagepatameter.m_LanguageCode == i_Code)
            {
                return languagepatameter.m_TermsOfUseLink;
            }
        }

        return null;
    }
    #endregion
}
