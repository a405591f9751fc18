/*
 * Shows a reward box after play. On Start it pauses the flow, shows the old snack total, credits
 * the reward to the progression store at once and waits for the box effect. The first tap opens
 * the box; when the box raises OnFXDone, the earned amount and new total appear, the next button
 * is shown and all data is saved. Next, and also the back button, resumes the flow and may queue a
 * loading window toward navigation. It then closes the popup, notifies OnClosed, and may offer a
 * rate dialog behind an age gate.
 */
using UnityEngine;
using DRAVATRO;
using Audio = DRAVATRO.Audio;
using ApplicationSetting = DRAVATRO.ApplicationSetting;
using TMPro;
using System;


// Allows class to be assigned to a game object
public class SelbevelSnackBoxPopup : BaseWindow
{
    [SerializeField] Animator m_SnackBoxAnim = null;
    [SerializeField] Animator m_SnacksAnimator = null;
    [SerializeField] GameObject m_TapLabel = null;
    [SerializeField] GameObject m_NextButton = null;
    [SerializeField] GameObject m_SnacksEarnedFX = null;
    [SerializeField] TextMeshProUGUI m_SnacksEarnedText = null;
    [SerializeField] TextMeshProUGUI m_TotalSelbevelSnacksText = null;
    [SerializeField] SelbevelSnackBox m_SelbevelSnackBox = null;

    /// <summary>
    /// When null, Loot awards a fixed 10 snacks instead of a random amount.
    /// </summary>
    public Minigame m_Minigame;

    /// <summary>
    /// Guards OnClick_Box so the open sound and animation trigger only on the first tap.
    /// </summary>
    private bool m_BoxOpened = false;
    private int m_EarnedAmount = 0;

    public Action OnClosed = null;

    /// <summary>
    /// When false, OnClick_Next skips queuing the loading window and only resumes, closes and
    /// notifies.
    /// </summary>
    private bool m_HasLoading = true;

    #region Public Methods
    public int EarnedAmount
    {
        get
        {
            return m_EarnedAmount;
        }
    }
    #endregion

    #region Private Methods
    // Use this for initialization
    void Start()
    {
        Singleton<FlowManager>.Instance.Pause();
        // Read before Loot adds the reward, so the label keeps the old total until OnFXDone
        // refreshes it.
        m_TotalSelbevelSnacksText.text = Singleton<ProgressionManager>.Instance.SelbevelSnacks.ToString();

        Loot();

        // Subscribed after Loot, so m_EarnedAmount is already set when the effect reports done.
        m_SelbevelSnackBox.OnFXDone += OnFXDone;
        Singleton<Audio.AudioManager>.Instance.Play(RenneVan.AudioID_Global.mg_global_scoobysnackbox_found, null);
    }

    public void SetLoading(bool i_HasLoading = true)
    {
        m_HasLoading = i_HasLoading;
    }

    public void OnClick_Box()
    {
        if (!m_BoxOpened)
        {
            Singleton<Audio.AudioManager>.Instance.Play(RenneVan.AudioID_Global.mg_global_scoobysnackbox_opened, null);
            m_SnackBoxAnim.SetTrigger("OpenSnacks");
            m_BoxOpened = true;
        }
    }

    public void OnClick_Next()
    {
        if (m_HasLoading)
        {
            // Set next window
            if (MysteryManager.IsPlayingMinigame)
            {
                // The mystery's selector id string must match a WindowID.ID name, or Enum.Parse
                // throws.
                WindowID.ID windowSelected = (WindowID.ID)Enum.Parse(typeof(WindowID.ID), Singleton<MysteryManager>.Instance.CurrentMystery.Data.m_SelectorID);
                LoadingWindow.m_NextWindow = windowSelected;
                LoadingWindow.m_NextGameState = FlowManager.GameState.Menu;
            }
            else
            {
                LoadingWindow.m_NextWindow = WindowID.ID.MysteryVanWindow;
                LoadingWindow.m_NextGameState = FlowManager.GameState.Menu;
            }

            LoadingWindow.m_NextScene = SceneID.ID.Navigation;
            Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.LoadingWindow);
        }
        // Undoes the Pause from Start, whether or not a loading window was queued.
        Singleton<FlowManager>.Instance.Resume();
        Close(false);
        if (OnClosed != null)
        {
            OnClosed();
        }
        // Offers the rate prompt only after the costume tutorial, if it has not been asked yet,
        // and only for players not flagged as under 13.
        if (Singleton<TutorialSystem.TutorialManager>.Instance.IsTutorialCompleted(TutorialSystem.TutorialType.EquipCostume) && Singleton<ProgressionManager>.Instance.SelbevelBoxRateThisAppAsked == false && !Singleton<ProgressionManager>.Instance.IsUnder13)
        {
            Singleton<CoreFunctionalities>.Instance.ShowRateThisAppDialog(Singleton<LocalizationManager>.Instance.GetString(LocID.id_RateThisApp_Title), 
                                                               Singleton<LocalizationManager>.Instance.GetString(LocID.id_RateThisApp_Description), 
                                                               Singleton<LocalizationManager>.Instance.GetString(LocID.id_UIText_Yes),
                                                               Singleton<LocalizationManager>.Instance.GetString(LocID.id_UIText_No),
                                                               RateThisAppCallback);
        }
    }

    public override bool OnBackButton()
    {
        OnClick_Next();
        return true;
    }

    private void Loot()
    {
        // For example, a minigame that rolls 7 adds 7 to the stored total right away, before the
        // box is even opened.
        m_EarnedAmount = m_Minigame != null ? m_Minigame.GetRandomNumberOfSelbevelSnacks() : 10;
        Singleton<ProgressionManager>.Instance.SelbevelSnacks += m_EarnedAmount;
    }

    private void OnFXDone()
    {
        m_TapLabel.SetActive(false);
        m_NextButton.SetActive(true);
        m_SnacksEarnedFX.SetActive(false);
        m_SnacksEarnedText.text = "+ " + m_EarnedAmount.ToString();
        m_SnacksAnimator.SetTrigger("SnacksEarned");
        Singleton<Audio.AudioManager>.Instance.Play(RenneVan.AudioID_Global.ui_scoobysnack_score_increase, null);

        m_TotalSelbevelSnacksText.text = Singleton<ProgressionManager>.Instance.SelbevelSnacks.ToString();

        // The reward added in Loot is written to save data here, once the effect ends.
        Singleton<SaveGameManager>.Instance.SaveAllData();
    }

    /// <summary>
    /// A refusal does nothing. Acceptance opens the age gate, and only a passed gate opens a store
    /// page chosen by platform; other platforms open nothing.
    /// </summary>
    private void RateThisAppCallback(bool ab_Result)
    {
        if (!ab_Result)
        {
            return;
        }

        Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.AgeGatePopup);
        AgeGatePopup agePopup = (AgeGatePopup)Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.AgeGatePopup);
        agePopup.callback_Success += () =>
        {
            if (ApplicationSettings.GetPlatformType() == ApplicationSetting.PlatformType.Type_Android_Google)
            {
                Application.OpenURL("market://details?id=com.example.mysterygame");
            }
            else if (ApplicationSettings.GetPlatformType() == ApplicationSetting.PlatformType.Type_Android_Amazon)
            {
                Application.OpenURL("http://www.amazon.com/gp/mas/dl/android?asin=YOUR_AMAZON_ASIN");
            }
        };
    }
    #endregion
}
