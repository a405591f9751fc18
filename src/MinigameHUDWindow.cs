/*
 * Shared HUD behaviour for minigames: once SetMinigame links a Minigame, the window opens the
 * snack box popup when one is found, blocks input when the game ends, and reports running out of
 * time only once. Losing application focus opens the pause popup after a short delay.
 * StartBonusFxSequence pauses the flow and input, then a coroutine plays costume-derived extra
 * time and hint effects for minigames that support them. Afterwards it resumes play and invokes
 * the accumulated completion callbacks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using DRAVATRO;
using DRAVATRO.UI;
using DRAVATRO.Audio;
using RenneVan;

using CostumeSystem;
using UnityEngine.SceneManagement;

/// <summary>
/// Base class to be used by minigame HUD windows. It contains all the functionality that is common across all minigames
/// Used of inheritance is recommended to extend on the behavior
/// </summary>
public class MinigameHUDWindow : BaseWindow
{
    public delegate void BonusSequenceOver();

    [Header("Base Minigame HUD Window Attributes")]
    [SerializeField] protected Timer m_Timer;
    [SerializeField] protected GameObject m_InputBlocker;
    [SerializeField] protected EventButton m_HintButton;
    [SerializeField] protected Animator m_HintButtonAnim;
    [SerializeField] protected TextMeshProUGUI m_HintCountLabel;
    [SerializeField] protected GameObject m_HintAmountPanel;

    [Header("Bonus Fx Properties")]
    [SerializeField] private BlitBonusFx m_BlitBonusFx;
    [SerializeField] private ResourcesAsset m_BonusTimeFx;
    [SerializeField] private ResourcesAsset m_BonusHintsFx;

    public Timer Timer { get { return m_Timer; } }
    /// <summary>
    /// Null until SetMinigame runs; StartBonusFxSequence and the helpers dereference it without a
    /// check, so SetMinigame must come first.
    /// </summary>
    private Minigame m_Minigame;
    /// <summary>
    /// Makes OnTimerEnd report running out of time once; nothing in this class resets it.
    /// </summary>
    bool m_TimerFinished;

    /// <summary>
    /// StartBonusFxSequence adds callbacks with += and this class never removes them, so later
    /// sequences also invoke earlier callbacks.
    /// </summary>
    public BonusSequenceOver OnBonusSequenceOver;

    #region Unity Callbacks
    protected override void Awake()
    {
        base.Awake();

        m_InputBlocker.SetActive(false);
        m_Timer.OnTimerEnded += OnTimerEnd;
    }

    protected override void Update()
    {
        base.Update();
    }

    protected virtual void OnApplicationFocus(bool i_HasFocus)
    {
        if (!i_HasFocus)
        {
            // The 0.5 second delay runs first, and OnClick_Pause then decides whether a popup may
            // actually open.
            StartCoroutine(OnClickPauseDelay());
        }
    }

    public IEnumerator OnClickPauseDelay()
    {
        yield return new WaitForSeconds(0.5f);

        OnClick_Pause();
    }
    #endregion

    #region Methods
    public void SetMinigame(Minigame i_Minigame)
    {
        m_Minigame = i_Minigame;
        // These subscriptions are not removed in this class.
        i_Minigame.OnSelbevelSnackBoxFound += ShowSelbevelSnackBox;
        i_Minigame.OnGameEnded += OnGame_Ended;
    }

    public void ShowSelbevelSnackBox()
    {
        WindowManager.Instance.AddWindow(WindowID.ID.SelbevelSnackBoxPopup);

        // The minigame is assigned only if the popup just added can be retrieved.
        SelbevelSnackBoxPopup popup = (SelbevelSnackBoxPopup)WindowManager.Instance.GetWindow(WindowID.ID.SelbevelSnackBoxPopup);

        if (popup != null)
        {
            popup.m_Minigame = m_Minigame;
        }
    }

    public void StartBonusFxSequence(BonusSequenceOver i_Callback)
    {
        FlowManager.Instance.Pause();
        WindowManager.Instance.ActivateInput(false);

        OnBonusSequenceOver += i_Callback;

        // A hidden object game whose TimeLimit star is complete gets extra hints instead of time,
        // so the timer stays hidden; every other case shows it before the effects play.
        if (m_Minigame.StarManager.IsStarCompleted(StarType.TimeLimit) && m_Minigame is HiddenObjectManager)
        {
            // It has extra hints not time
        }
        else
        {
            m_Timer.ShowTimer(true);
        }

        StartCoroutine(PlayBonusSequence());
    }

    // Event by Pause Button for UI
    public virtual void OnClick_Pause()
    {
        PausePopup existingPausePopup = (PausePopup)WindowManager.Instance.GetWindow(WindowID.ID.PausePopup);
        LoadingWindow loadingWindow = (LoadingWindow)WindowManager.Instance.GetWindow(WindowID.ID.LoadingWindow);

        // Opens only when no pause popup or loading window exists, play is running and no tutorial
        // is playing.
        if (existingPausePopup == null && loadingWindow == null && FlowManager.Instance.CurrentPlayState == FlowManager.PlayState.Playing && !TutorialSystem.TutorialManager.Instance.IsAnyTutorialPlaying())
        {
            WindowManager.Instance.AddWindow(WindowID.ID.PausePopup);

            existingPausePopup = (PausePopup)WindowManager.Instance.GetWindow(WindowID.ID.PausePopup);
            if (existingPausePopup != null)
            {
                existingPausePopup.SetMinigame(m_Minigame);
                // Exiting from the pause popup ends the hint session and closes this HUD through
                // OnUser_Exit.
                existingPausePopup.OnExit += OnUser_Exit;
            }
        }
    }

    public void AnimateHintButton()
    {
        m_HintButtonAnim.SetTrigger("Hint_Single");
    }

    public virtual void ShowHintButtonFX(ResourcesAsset i_HintFXPrefab)
    {
        GameObject hintFx = PoolManager.Instance.GetObjectForType(i_HintFXPrefab.GetName(), m_HintButton.transform.position);

        GenericFunctions.SetLayerRecursively(hintFx, "UI");

        AnimateHintButton();
    }

    public void BonusHints(int i_BonusHints)
    {
        HintManager.Instance.AddBonusHints(i_BonusHints);

        UpdateHintCount();
        // The amount panel shows only while hints remain.
        m_HintAmountPanel.SetActive(HintManager.Instance.RemainingHints != 0);
        // Triggers the Animator found on the hint button object, not through m_HintButtonAnim.
        m_HintButton.gameObject.GetComponent<Animator>().SetTrigger("ExtraHint");
    }

    /// <summary>
    /// Does nothing here; subclasses override it to refresh the hint count display.
    /// </summary>
    protected virtual void UpdateHintCount() { }
    #endregion

    #region Callbacks
    protected virtual void OnUser_Exit()
    {
        HintManager.Instance.EndGame();

        Close();
    }

    protected virtual void OnGame_Ended()
    {
        m_InputBlocker.SetActive(true);
    }

    private void OnTimerEnd()
    {
        // Ignored before the game has started or after it already fired.
        if (!m_TimerFinished && m_Minigame != null && m_Minigame.GameStarted)
        {
            m_Timer.OutOfTime();
            m_TimerFinished = true;
        }
    }
    #endregion

    #region Coroutines
    private IEnumerator PlayBonusSequence()
    {
        GameObject bonusTimeFx = null;
        GameObject bonusHintsFx = null;

        float timeBonus = GetTimeBonus();
        int hintBonus = GetHintBonus();

        // The blit transition plays if either bonus applies. For example, a time bonus of 10 on
        // SnackTimeManager gives a 0.4 second blit in, a 2 second time effect, then a blit out.
        if ((timeBonus > 0 && MinigameHasATimer()) || (hintBonus > 0 && MinigameUsesHints()))
        {
            m_BlitBonusFx.StartBlitAnimationIn();
            yield return new WaitForSeconds(0.4f);
        }

        if (timeBonus > 0 && MinigameHasATimer())
        {
            Singleton<AudioManager>.Instance.Play(AudioID_Global.mg_hiddenobject_costume_extra_hints);

            bonusTimeFx = Instantiate(m_BonusTimeFx.Load<GameObject>(), transform);
            bonusTimeFx.transform.SetParent(transform);

            yield return new WaitForSeconds(2f);
            // The time is added only after the effect has played for 2 seconds.
            Timer.BonusTime(timeBonus);
        }

        if (hintBonus > 0 && MinigameUsesHints())
        {
            Singleton<AudioManager>.Instance.Play(AudioID_Global.mg_hiddenobject_costume_extra_hints);

            bonusHintsFx = Instantiate(m_BonusHintsFx.Load<GameObject>(), transform);
            bonusHintsFx.transform.SetParent(transform);

            yield return new WaitForSeconds(2f);
            // Hints are granted after their effect, then the hint count and panel are refreshed.
            BonusHints(hintBonus);
        }

        if ((timeBonus > 0 && MinigameHasATimer()) || (hintBonus > 0 && MinigameUsesHints()))
        {
            m_BlitBonusFx.StartBlitAnimationOut();
            yield return new WaitForSeconds(0.4f);
        }

        // Effects stay on screen another 0.5 seconds before they are destroyed.
        yield return new WaitForSeconds(0.5f);

        if (bonusTimeFx)
        {
            Destroy(bonusTimeFx);
        }
        if (bonusHintsFx)
        {
            Destroy(bonusHintsFx);
        }

        // Undoes the pause and input lock set in StartBonusFxSequence.
        FlowManager.Instance.Resume();
        WindowManager.Instance.ActivateInput(true);

        if (OnBonusSequenceOver != null)
        {
            OnBonusSequenceOver();
        }
    }
    #endregion

    #region Helpers
    private bool MinigameHasATimer()
    {
        // && binds tighter than ||, so the TimeLimit check limits only HiddenObjectManager; the
        // other three types count as timed in every case.
        return !m_Minigame.StarManager.IsStarCompleted(StarType.TimeLimit) && m_Minigame is HiddenObjectManager
                || m_Minigame is FredsTrapManager
                || m_Minigame is SnackTimeManager
                || m_Minigame is SandwichTowerManager;
    }

    private bool MinigameUsesHints()
    {
        // Only these two minigame types receive hint bonuses.
        return m_Minigame is HiddenObjectManager || m_Minigame is FredsTrapManager;
    }

    private float GetTimeBonus()
    {
        return CostumeManager.Instance.GetBonusValue(CostumeBonusType.IncreaseTimer, CostumeManager.BonusOperation.Additive);
    }

    private int GetHintBonus()
    {
        // The cast drops the fraction, so a bonus of 2.7 grants 2 hints.
        return (int)CostumeManager.Instance.GetBonusValue(CostumeBonusType.MoreHints, CostumeManager.BonusOperation.Additive);
    }
    #endregion
}
