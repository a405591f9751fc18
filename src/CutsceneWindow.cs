/*
 * Presents cutscene content in one window: a speaker text panel, full-screen and cellphone
 * backgrounds, a video player and an instantiated SMS cellphone. The cutscene driver pushes
 * content in through the public methods and listens through the Action fields, which are invoked
 * on resume, fast-forward, video hidden and SMS conversation shown or hidden. Taps go to
 * OnClick_Anywhere, which fast-forwards or resumes according to FastForwardable and m_NeedResume.
 * GetPosition and GetHeightPosition map percentages to local coordinates using two marker
 * transforms.
 */
using DRAVATRO;
using RenneVan;
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using CutsceneSystem;

public class CutsceneWindow : BaseWindow
{
    [SerializeField] Transform m_TopTransform;
    [SerializeField] Transform m_RightTransform;

    [SerializeField] GameObject m_ResumeButton;
    [SerializeField] GameObject m_SkipButton;
    [SerializeField] DRAVATRO.UI.EventButton m_CloseButton;
    [SerializeField] GameObject m_TextPanel;
    [SerializeField] TextMeshProUGUI m_Text;
    [SerializeField] CutsceneVideo m_Video;
    [SerializeField] Image m_Background;
    [SerializeField] Image m_CellphoneBackground;
    [SerializeField] Transform m_Elements;
    [SerializeField] FingerInput m_Input;
    [SerializeField] CutsceneSMSCellphone m_SMSCellphonePrefab;
    [SerializeField] GameObject m_Fade;
    [SerializeField] Image m_ReplacementImage;

    CutsceneSMSCellphone m_SMSCellphone;

    /// <summary>
    /// Set by ShowResumeButton. While it is true, a tap resumes and Update keeps the resume button
    /// visible.
    /// </summary>
    bool m_NeedResume;
    /// <summary>
    /// Tells Resume whether to clear the text panel; Resume reads it and then resets it.
    /// </summary>
    bool m_ResumeHideText;

    /// <summary>
    /// Hides the base member of the same name. FastForward raises OnFastForward only while this is
    /// true.
    /// </summary>
    [HideInInspector] public new bool Skippable = true;
    [HideInInspector] public bool FastForwardable;
    public Action OnResume;
    public Action OnFastForward;
    public Action OnVideoHidden;
    public Action OnSMSConversationShown;
    public Action OnSMSConversationHidden;

    public FingerInput Input
    {
        get { return m_Input; }
    }

    public Transform Elements
    {
        get { return m_Elements; }
    }

    public CutsceneSystem.CutsceneSMSCellphone SMSCellphone
    {
        get { return m_SMSCellphone; }
    }

    protected override void Awake()
    {
        base.Awake();

        ShowResumeButton(false);

        HideText();

        m_Video.gameObject.SetActive(true);
        m_CloseButton.gameObject.SetActive(false);
        m_CloseButton.disabled = true;
    }

    protected override void Update()
    {
        base.Update();

        // && binds tighter than ||, so this reads (FastForwardable && Skippable) || m_NeedResume.
        // Because it runs every frame, it overrides whatever ShowResumeButton set on the button.
        if (FastForwardable && Skippable || m_NeedResume)
        {
            m_ResumeButton.gameObject.SetActive(true);
        }
        else
        {
            m_ResumeButton.gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// Back skips the current cutscene through CutsceneManager, then closes the window and returns
    /// true.
    /// </summary>
    public override bool OnBackButton()
    {
        OnClick_Skip();
        Close(false);
        return true;
    }

    public void SetBackground(Sprite i_Sprite)
    {
        SetBackgroundInternal(m_Background, i_Sprite);
    }

    /// <summary>
    /// A null sprite sets alpha to 0, because a Unity Image with no sprite would otherwise draw a
    /// solid rectangle. A non-null sprite restores full opacity and keeps the image's RGB.
    /// </summary>
    public void SetBackgroundInternal(Image i_BackgroudImage, Sprite i_Sprite)
    {
        i_BackgroudImage.sprite = i_Sprite;

        float alpha = 1.0f;
        if (i_Sprite == null)
        {
            alpha = 0.0f;
        }

        Color newColor = i_BackgroudImage.color;

        newColor.a = alpha;

        i_BackgroudImage.color = newColor;
    }

    public void SetCellphoneBackground(Sprite i_LeftSprite)
    {
        SetBackgroundInternal(m_CellphoneBackground, i_LeftSprite);
    }

    public void EnableFade(bool i_Enable = true)
    {
        m_Fade.SetActive(i_Enable);
    }
    
    public void ShowSkipButton(bool i_Show = false)
    {
        m_SkipButton.SetActive(i_Show);
    }

    public void ShowResumeButton(bool i_Show = true, bool i_HideText = true)
    {
        m_ResumeButton.gameObject.SetActive(i_Show);

        m_NeedResume = i_Show;
        m_ResumeHideText = i_HideText;
    }

    public void SetText(LocID i_LocID)
    {
        SetText(Singleton<LocalizationManager>.Instance.GetString(i_LocID));
    }

    public void SetText(CutsceneCharacter i_Character, LocID i_LocID)
    {
        SetText(i_LocID);

        if (i_Character != null)
        {
            string charName = Singleton<LocalizationManager>.Instance.GetString("id_Character_" + i_Character.CharacterName);
            // Prepends the localized character name, uppercased and wrapped in a TextMeshPro color
            // tag, to the text already set above; a null character leaves the plain text.
            m_Text.text = "<#FFE200>" + charName.ToUpper() + ":</color> "+ m_Text.text;
        }
    }

    public void SetText(string i_Text)
    {
        m_Text.text = i_Text;
        m_TextPanel.SetActive(true);
    }

    public void HideText()
    {
        m_Text.text = string.Empty;
        m_TextPanel.SetActive(false);
    }

    public void ShowVideo(string i_Name, string i_VideoReplacementPath = "", bool i_IsRemote = false, bool i_CinemaMode = false)
    {      
        Singleton<DRAVATRO.Audio.AudioManager>.Instance.Play(AudioID_Global.ui_close_up_cellphone, null);

        // Cinema mode shows the fade and the close button in a disabled state. The button is
        // enabled later by OnVideo_Shown or, for remote videos, in ShowVideoInternal.
        if (i_CinemaMode)
        {
            m_CloseButton.gameObject.SetActive(true);
            m_CloseButton.disabled = true;
            m_Fade.SetActive(true);
        }

        ShowVideoInternal(i_Name, i_IsRemote);
    }

    public void HideVideo()
    {
        // Detached first so that a finished local video does not call this method again.
        m_Video.OnVideoEnd -= HideVideo;

        m_CloseButton.disabled = true;

        m_Video.Hide();
        // Removing before adding keeps a single OnVideo_Hidden subscription if HideVideo runs more
        // than once.
        m_Video.OnVideoHidden -= OnVideo_Hidden;
        m_Video.OnVideoHidden += OnVideo_Hidden;
    }

    public void ShowSMSCellphone(Cutscene i_Cutscene, Sprite i_Background, string i_Left, string i_Right)
    {      
        // Each call instantiates a new cellphone under Elements and replaces the reference; that
        // instance is destroyed in OnSMSConversation_Hidden.
        m_SMSCellphone = Instantiate(m_SMSCellphonePrefab, Elements);

        m_SMSCellphone.Init(i_Cutscene, i_Left, i_Right);

        SetCellphoneBackground(i_Background);

        m_CellphoneBackground.GetComponent<Animator>().SetTrigger("IN");
    }

    public void HideSMSCellphone()
    {
        if (m_SMSCellphone != null)
        {
            m_CellphoneBackground.GetComponent<Animator>().SetTrigger("OUT");

            // Only starts the hide; the object is destroyed later, when OnSMSConversation_Hidden
            // is invoked.
            m_SMSCellphone.Hide();
        }
    }

    /// <summary>
    /// Treats the right marker as half the play width, so the play width is twice its x. With x 500
    /// and 0.25, the result is 250 - 500 = -250, which is then multiplied by the negated integer
    /// value of i_Side, giving 250 for a side value of 1.
    /// </summary>
    public float GetPosition(SideType i_Side, float i_Percentage)
    {
        float playSize = m_RightTransform.localPosition.x * 2;

        float screenPosition = playSize * i_Percentage;

        return (screenPosition - playSize / 2) * -(int)i_Side;
    }

    /// <summary>
    /// Same mapping vertically, without a side: a top marker at y 300 with 0.5 gives 300 - 300 = 0,
    /// the center.
    /// </summary>
    public float GetHeightPosition(float i_Percentage)
    {
        float playSize = m_TopTransform.localPosition.y * 2;

        float screenPosition = playSize * i_Percentage;

        return screenPosition - playSize / 2;
    }

    /// <summary>
    /// Clears the text only if the last ShowResumeButton call asked for it. Both flags are reset
    /// before OnResume, so a handler that calls ShowResumeButton(true) sets up a fresh pause.
    /// </summary>
    public void Resume()
    {
        if (m_ResumeHideText)
        {
            HideText();
        }

        m_ResumeHideText = false;

        ShowResumeButton(false);
        m_NeedResume = false;

        if (OnResume != null)
        {
            OnResume();
        }
    }

    public void FastForward()
    {
        if (Skippable && OnFastForward != null)
        {
            OnFastForward();
        }
    }

    /// <summary>
    /// Remote videos enable the close button at once and send their end straight to OnVideo_Hidden.
    /// Local videos end through HideVideo, which hides the player and waits for its OnVideoHidden.
    /// </summary>
    void ShowVideoInternal(string i_Name, bool i_IsRemote)
    {
        m_Video.SetupVideo(i_Name, i_IsRemote);

        m_Video.OnVideoShown += OnVideo_Shown;

        if (i_IsRemote)
        {
            m_CloseButton.disabled = false;
            m_Video.OnVideoEnd += OnVideo_Hidden;
        }
        else
        {
            m_Video.OnVideoEnd += HideVideo;
        }
    }

    public void OnClick_Anywhere()
    {
        // Fast-forward takes priority over resume when both apply.
        if (FastForwardable)
        {
            FastForward();
        }
        else if (m_NeedResume)
        {
            Resume();
        }
    }

    public void OnClick_Skip()
    {
        Singleton<CutsceneManager>.Instance.SkipCurrentCutscene();
    }

    public void OnClick_Close()
    {
        m_Video.Stop();
    }

    public void OnVideo_Shown()
    {
        m_CloseButton.disabled = false;
    }

    public void OnVideo_Hidden()
    {
        if (OnVideoHidden != null)
        {
            OnVideoHidden();
        }
    }

    public void OnSMSConversation_Shown()
    {
        if (OnSMSConversationShown != null)
        {
            OnSMSConversationShown();
        }
    }

    public void OnSMSConversation_Hidden()
    {
        // Destroys the instance created by ShowSMSCellphone and clears the reference before
        // notifying listeners.
        if (m_SMSCellphone != null)
        {
            Destroy(m_SMSCellphone.gameObject);
            m_SMSCellphone = null;
        }

        if (OnSMSConversationHidden != null)
        {
            OnSMSConversationHidden();
        }
    }

}
