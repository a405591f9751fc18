/*
 * Drives the hidden-object minigame HUD. SetManager links the window to its manager, hides the
 * timer when the time-limit star is done, decides whether a villain appears, and subscribes to
 * hint and tray events. The hint button spends a hint through HintManager; with none left, it may
 * start the buy-hint tutorial and opens the buy popup. The optional villain is a set of pooled
 * shadow copies made up front. Update counts pause-scaled time until the spawn delay, then a
 * coroutine releases the copies one per frame to run from source to destination, and each copy is
 * destroyed on arrival.
 */
using System.Collections;
using System.Collections.Generic;
using CutsceneSystem;
using DRAVATRO;
using DRAVATRO.Audio;
using DRAVATRO.UI;
using RenneVan;
using TMPro;
using TutorialSystem;
using UnityEngine;

public class HiddenObjectHUDWindow : MinigameHUDWindow
{
    [SerializeField] private HiddenObjectTray m_Tray;
    [SerializeField] private GameObject m_PauseButtonObject;

    [Header("Villain Properties")]
    [SerializeField] private Transform m_VillainTransform;
    [SerializeField] private Transform m_VillainSourceTransform;
    [SerializeField] private Transform m_VillainDestinationTransform;
    [SerializeField] private Material m_ShadowMaterial;
    [Range(0f, 1f)]
    [SerializeField] protected float m_ShowVillainProbabilities = 0.25f;
    [SerializeField] private float m_MinTimeBeforeVillainSpawn = 3.0f;
    [SerializeField] private float m_MaxTimeBeforeVillainSpawn = 8.0f;
    [SerializeField] private float m_VillainRunningTime = 1.0f;
    /// <summary>
    /// Stays -1 when the roll fails; m_VillainShown is set instead, so UpdateVillain never starts
    /// the sequence.
    /// </summary>
    private float m_TimeBeforeVillainSpawn = -1.0f;
    /// <summary>
    /// The loop in PrepareVillainSequence starts at 1, so a value of 8 yields at most 7 shadows.
    /// </summary>
    private int m_VillainShadowIterations = 8;

    protected HiddenObjectManager m_Manager = null;
    /// <summary>
    /// Protected so that subclasses can reuse it as their own timer.
    /// </summary>
    protected float m_VillainTimer = 0;
    private bool m_VillainShown = false;
    private IEnumerator villainCoroutine;

    private List<GameObject> m_PreparedVillainShadows = new List<GameObject>();

    #region Accessors

    public HiddenObjectTray Tray
    {
        get{return m_Tray; }
    }

    public EventButton HintButton
    {
        get { return m_HintButton; }
    }

    #endregion

    protected override void Update()
    {
        base.Update();
        UpdateVillain();
    }

    protected void OnDestroy()
    {
        // Stops the shadow sequence only if it was ever started.
        if (villainCoroutine != null)
            StopCoroutine(villainCoroutine);
    }

    public void SetManager(HiddenObjectManager i_Manager)
    {
        m_Manager = i_Manager;
        SetMinigame(i_Manager);

        // When the time-limit star is already earned, the countdown is hidden.
        if (m_Manager.StarManager.IsStarCompleted(StarType.TimeLimit))
        {
            m_Timer.ShowTimer(false);
        }

        // Must run before the first villain update, because a delay of -1 is already reached at a
        // timer of 0.
        InitVillainProperties();
        
        UpdateHintCount();

        HintManager.Instance.OnShowHintDenied += OnNoMoreObjectsToHint;
        HintManager.Instance.OnHintShown += UpdateHintCount;
        Tray.OnTrayShown += OnTray_Shown;
    }

    public void EnablePauseButton(bool i_Enable = true)
    {
        m_PauseButtonObject.SetActive(i_Enable);
    }

    public void OnClick_Hint()
    {
        // HintManager starts at 0 hints until the buy-hint tutorial is completed, so the first use
        // lands here.
        if (HintManager.Instance.RemainingHints == 0)
        {
            bool _hasBeenCompleted = TutorialManager.Instance.IsTutorialCompleted(TutorialType.BuyHint);
            bool _isPlaying = TutorialManager.Instance.IsTutorialPlaying(TutorialType.BuyHint);

            // The first time, the earlier hint tutorials are marked done so the buy-hint tutorial
            // can take over, and the manager is told to skip its hint tutorial.
            if (!_isPlaying && !_hasBeenCompleted)
            {
                TutorialManager.Instance.ForceCompleteTutorial(TutorialType.Hint);
                TutorialManager.Instance.ForceCompleteTutorial(TutorialType.HiddenObject1);

                TutorialManager.Instance.TryStartTutorial(m_Manager, TutorialType.BuyHint);

                m_Manager.SkipHintTuto = true;
            }

            BuyHintPopup _popup =
                (BuyHintPopup) WindowManager.Instance.GetWindow(DRAVATRO.WindowID.ID.BuyHintPopup);
            // Opening only when no popup exists keeps repeat clicks from stacking popups or
            // subscribing OnBought twice.
            if (_popup == null)
            {
                WindowManager.Instance.AddWindow(DRAVATRO.WindowID.ID.BuyHintPopup);
                _popup = (BuyHintPopup) WindowManager.Instance.GetWindow(DRAVATRO.WindowID.ID.BuyHintPopup);
                _popup.Init(HintManager.Instance.CurrentCost);
                _popup.OnBought += OnAcceptBuyingHint;
            }
        }
        else
        {
            HintManager.Instance.ShowHint();
        }
    }

    public virtual bool IsObjectVisible(GameObject i_Object)
    {
        return true;
    }

    protected override void UpdateHintCount()
    {
        if (HintManager.Exists() && m_HintCountLabel != null && m_HintAmountPanel != null)
        {
            // Clamped to 0 for display; the panel hides when the count is exactly zero.
            m_HintCountLabel.text = Mathf.Max(0, HintManager.Instance.RemainingHints).ToString();
            m_HintAmountPanel.SetActive(HintManager.Instance.RemainingHints != 0);
        }
    }

    protected virtual void UpdateVillain()
    {
        // No villain appears outside a minigame or when the current mystery names none.
        if (!(MysteryManager.IsPlayingMinigame)
            || string.IsNullOrEmpty(MysteryManager.Instance.CurrentMystery.Data.m_Villain))
            return;

        // Scaled by FlowTime, so the countdown halts while the game is paused.
        m_VillainTimer += Time.deltaTime * FlowManager.Instance.FlowTime;

        if (!m_VillainShown && m_VillainTimer >= m_TimeBeforeVillainSpawn)
        {
            // StartCoroutine runs ShowVillainSequence up to its first yield at once, which sets
            // m_VillainShown so the next frame does not start it again.
            villainCoroutine = ShowVillainSequence();
            StartCoroutine(villainCoroutine);
        }
    }

    protected virtual void InitVillainProperties()
    {
        float _random = UnityEngine.Random.Range(0.0f, 1.0f);

        // Never happens in demo builds. Example: with a probability of 0.25, a roll of 0.2
        // prepares a villain and a roll of 0.3 does not.
        if ((!ApplicationManager.Instance.m_Demo) && _random <= m_ShowVillainProbabilities
                                                  && MysteryManager.IsPlayingMinigame
                                                  && !string.IsNullOrEmpty(MysteryManager
                                                      .Instance.CurrentMystery.Data.m_Villain))
        {
            // Random.Range for floats includes both bounds, so the delay is 3 to 8 seconds with
            // the default values.
            m_TimeBeforeVillainSpawn = UnityEngine.Random.Range(m_MinTimeBeforeVillainSpawn, m_MaxTimeBeforeVillainSpawn);
            PrepareVillainSequence();
        }
        else
        {
            m_VillainShown = true;
        }
    }
    
    private void PrepareVillainSequence()
    {
        GameObject objInstance = null;

        // Alphas run 0.05, 0.10 and so on up to 0.35; the first missing pool object ends the loop.
        for (int i = 1; i < m_VillainShadowIterations; i++)
        {
            objInstance = PrepareVillain((0.05f) * i);

            if (objInstance != null)
            {
                m_PreparedVillainShadows.Add(objInstance);
            }
            else
            {
                break;
            }
        }
    }

    private GameObject PrepareVillain(float i_AlphaValue)
    {
        string currentVillainName = "None";
        if (MysteryManager.Instance.CurrentMystery != null)
        {
            currentVillainName = MysteryManager.Instance.CurrentMystery.Data.m_Villain;
        }
        // The pool key is the villain name, or "None" when no mystery is current.
        GameObject objToInstantiate = PoolManager.Instance.GetObjectForType(currentVillainName, false);
        if(objToInstantiate == null)
            return null;

        objToInstantiate.transform.SetParent(m_Manager.transform);

        var character = objToInstantiate.GetComponent<CutsceneCharacter>();
        if (character != null)
        {
            // Each copy starts at the source point, is turned 90 degrees about y, is moved with
            // its children to the UI layer, and is set running.
            character.transform.position = m_VillainSourceTransform.position;
            character.transform.localScale = Vector3.one;
            character.transform.localEulerAngles = new Vector3(0.0f, 90.0f, 0.0f);

            GenericFunctions.SetLayerRecursively(character.gameObject, "UI");
            character.SetTrigger("Run");
            
            LitableCharacter _litableCharacter = character.GetComponent<LitableCharacter>();
            if (_litableCharacter != null)
            {
                // Each copy gets its own material instance, so its _AccumOrig value does not
                // change the others.
                Material _mat = Instantiate(m_ShadowMaterial);
                _mat.SetFloat("_AccumOrig", i_AlphaValue);
                _litableCharacter.ConvertToShadow(_mat);
            }

            MoveTo moveTo = character.gameObject.AddComponent<MoveTo>();
            moveTo.GoalPosition = m_VillainDestinationTransform.position;
            moveTo.m_Time = m_VillainRunningTime;
            // On arrival the copy is destroyed rather than returned to the pool.
            moveTo.OnMoveEnded += OnVillain_RunEnded;

            return objToInstantiate;
        }

        // An object without a CutsceneCharacter yields null, which stops PrepareVillainSequence.
        return null;
    }

    IEnumerator ShowVillainSequence()
    {
        m_VillainShown = true;
        AudioManager.Instance.Play(AudioID_Global.mg_hiddenobject_villain_apparition);
        // Walks from the last, most opaque copy down to the faintest, yielding before each one so
        // the copies start one frame apart.
        for (int i = m_PreparedVillainShadows.Count - 1; i >= 0; --i)
        {
            yield return null;
            // A copy may already be destroyed, which Unity's null test catches.
            if(m_PreparedVillainShadows[i] != null && m_PreparedVillainShadows[i].transform != null && transform != null)
            {
                // Each copy is reparented from the manager to this window before it runs.
                m_PreparedVillainShadows[i].transform.SetParent(transform);
                m_PreparedVillainShadows[i].GetComponent<MoveTo>().Begin();
            }
        }
        // Once all copies have started, the voice line interrupts any voice already playing.
        VOManager.Instance.Play(AudioID_Global.vo_various_monster_appears, VOManager.PlayMode.Interrupt);
    }

    #region Signals

    private void OnNoMoreObjectsToHint()
    {
        // Subscribed to HintManager.OnShowHintDenied; shows a message with an empty title, then
        // refreshes the count.
        WindowManager.Instance.AddWindow(DRAVATRO.WindowID.ID.MessagePopup);
        MessagePopup _popup =
            (MessagePopup) WindowManager.Instance.GetWindow(DRAVATRO.WindowID.ID.MessagePopup);
        _popup.SetInfoPopup(string.Empty,
            LocalizationManager.Instance.GetString(LocID.id_HUD_NoMoreHint));
        UpdateHintCount();
    }

    private void OnAcceptBuyingHint()
    {
        // If the purchase fails, ShowHint runs with the unchanged count and takes its no-hints
        // path when that count is zero.
        HintManager.Instance.BuyHint();
        HintManager.Instance.ShowHint();
    }

    private void OnTray_Shown()
    {
        // In flashlight mode the manager's tutorial is not started here; input is reactivated
        // either way.
        if (!m_Manager.IsFlashLight) m_Manager.StartTutorial();
        WindowManager.Instance.ActivateInput();
    }

    private void OnVillain_RunEnded(MoveTo i_MoveTo)
    {
        Destroy(i_MoveTo.gameObject);
    }

    #endregion
}
