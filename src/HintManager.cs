/*
 * Holds per-game hint state as a singleton: the hint count, a rising price paid in SelbevelSnacks,
 * and the object that actually shows a hint. Start grants m_NumberOfHints, or no hints until the
 * buy-hint tutorial is completed. ShowHint needs SetHintableObject to have run first, and it
 * reports failure through events rather than return values. EndGame resets the count and price and
 * clears every event subscriber, so a new HUD must subscribe again.
 */
using System.Collections.Generic;
using DRAVATRO;
using DRAVATRO.Audio;
using RenneVan;
using UnityEngine;

public class HintManager : DRAVATRO.Singleton<HintManager>
{
    [SerializeField] private int m_NumberOfHints;
    [SerializeField] private int m_StartCost;
    [SerializeField] private int m_CostProgression;

    public System.Action OnShowHintDenied = null;
    public System.Action OnNoMoreHints = null;
    public System.Action OnNotEnoughSelbevelSnacks = null;
    public System.Action OnHintShown = null;

    private IHintable m_HintableObject = null;
    private bool m_HasBeenUsed = false;
    /// <summary>
    /// Replaced in Start; the value 1 holds only before Start runs.
    /// </summary>
    private int m_RemainingHints = 1;
    private int m_CurrentCost;
    
    #region Accessors

    public int RemainingHints
    {
        get { return m_RemainingHints; }
    }

    public bool HasBeenUsed
    {
        get { return m_HasBeenUsed; }
    }

    public int CurrentCost
    {
        get { return m_CurrentCost; }
    }

    #endregion
    
    void Start()
    {
        m_RemainingHints = m_NumberOfHints;
        
        if (!DRAVATRO.Singleton<TutorialSystem.TutorialManager>.Instance.IsTutorialCompleted(TutorialSystem.TutorialType.BuyHint))
        {
            m_RemainingHints = 0;
        }
        
        m_CurrentCost = m_StartCost;
    }

    public void SetHintableObject(IHintable i_HintableObject)
    {
        m_HintableObject = i_HintableObject;
    }

    public void BuyHint(int i_Amount = 1)
    {
        // When snacks fall short, nothing changes and only OnNotEnoughSelbevelSnacks fires.
        if (ProgressionManager.Instance.SelbevelSnacks >= m_CurrentCost)
        {
            ProgressionManager.Instance.SelbevelSnacks -= m_CurrentCost;
            // The price rises linearly: a start of 10 and a step of 5 give purchases at 10, 15 and
            // 20.
            m_CurrentCost += m_CostProgression;
            m_RemainingHints++;
        }        
       else if (OnNotEnoughSelbevelSnacks != null)
        {
            OnNotEnoughSelbevelSnacks();
        }
    }

    public void ShowHint()
    {
        // A missing target, or a target that refuses the hint, fires OnShowHintDenied; a valid
        // target with zero hints left fires OnNoMoreHints.
        if (m_HintableObject != null && m_HintableObject.CanShowHint())
        {
            if (m_RemainingHints > 0)
            {
                DRAVATRO.Singleton<AudioManager>.Instance.Play(AudioID_Global.mg_global_hint_used);
                m_HintableObject.OnShowHint();
                m_RemainingHints--;
                // Stays true until EndGame.
                m_HasBeenUsed = true;

                if (OnHintShown != null)
                    OnHintShown();
                
                var data = new Dictionary<string, object>
                {
                    { "scoobydoo.useHints", MysteryManager.Instance.CurrentMystery.CurrentMinigameData.GetSceneID().ToString() }
                };

                // Logs the current minigame's scene ID, which requires a current mystery.
                FirebaseAnalyticsDispatcher.Instance.LogEvent("Hints", "Used_Hint", MysteryManager.Instance.CurrentMystery.CurrentMinigameData.GetSceneID().ToString());
            }
            else if (OnNoMoreHints != null)
            {
                    OnNoMoreHints();
            }
        }
        else if (OnShowHintDenied != null)
        {
            OnShowHintDenied();
        }        
    }

    public void AddBonusHints(int i_BonusHints)
    {
        // Not clamped, so a negative bonus can lower the count below zero.
        m_RemainingHints += i_BonusHints;
    }

    public void EndGame()
    {
        m_HasBeenUsed = false;
        m_HintableObject = null;
        // Setting the delegates to null drops every subscriber, including those added by the HUD's
        // SetManager.
        OnShowHintDenied = null;
        OnNoMoreHints = null;
        OnNotEnoughSelbevelSnacks = null;
        OnHintShown = null;
        m_RemainingHints = m_NumberOfHints;
        m_CurrentCost = m_StartCost;
    }
}
