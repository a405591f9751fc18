/*
 * Drives the bonanza panel on the mystery van screen: a countdown label, the event text, lights
 * shown only during the event, and an open panel that drops back to its timer view after ten
 * seconds. m_TimeUntilHideBonanzaPanel holds the panel state: zero or more means open and counting
 * down, and below zero means hidden. Update refreshes the timer every frame and counts down only
 * while the bonanza intro popup is not active.
 */
using UnityEngine;
using TMPro;
using DRAVATRO;

public class MysteryVanCostumeBonanzaHandler : MonoBehaviour
{
    private const float TIME_UNTIL_HIDE_BONANZA_PANEL = 10f;

    [SerializeField]
    private TextMeshProUGUI m_BonanzaTimerText = null;
    [SerializeField]
    private TextMeshProUGUI m_BonanzaEventText = null;
    [SerializeField]
    private Animator m_BonanzaPanelAnimator = null;
    [SerializeField]
    private GameObject m_BonanzaTimerObject = null;
    [SerializeField]
    private GameObject m_BonanzaLights = null;

    private float m_TimeUntilHideBonanzaPanel = TIME_UNTIL_HIDE_BONANZA_PANEL;

    private void Start()
    {
        RefreshBonanza();
    }

    private void Update()
    {
        UpdateBonanzaTimer();

        if (!WindowManager.Instance.ActiveWindows.Contains(WindowID.ID.BonanzaIntroPopup))
        {
            m_TimeUntilHideBonanzaPanel -= Time.deltaTime;

            // Once the counter is negative, the ToTimer trigger is set again every frame until the
            // panel is reopened.
            if (m_TimeUntilHideBonanzaPanel < 0)
            {
                HideBonanzaPanel();
            }
        }
    }

    /// <summary>
    /// A negative counter means the panel is hidden, so this opens it and restarts the ten seconds;
    /// otherwise it hides the panel. Each branch resets the other trigger so one left pending does
    /// not fire after the switch.
    /// </summary>
    public void ToggleBonanzaPanel()
    {
        if (m_TimeUntilHideBonanzaPanel < 0)
        {
            UpdateBonanzaText();
            m_BonanzaPanelAnimator.ResetTrigger("ToTimer");
            m_BonanzaPanelAnimator.SetTrigger("Open");
            m_TimeUntilHideBonanzaPanel = TIME_UNTIL_HIDE_BONANZA_PANEL;
        }
        else
        {
            UpdateBonanzaText();
            // Zero is not below zero, so the next Update's subtraction makes it negative and marks
            // the panel as hidden.
            m_TimeUntilHideBonanzaPanel = 0;
            m_BonanzaPanelAnimator.ResetTrigger("Open");
            m_BonanzaPanelAnimator.SetTrigger("ToTimer");
        }
    }

    public void RefreshBonanza()
    {
        UpdateBonanzaText();

        if (CostumeBonanzaManager.IsDuringBonanzaEvent())
        {
            Init();
        }

        m_BonanzaLights.SetActive(CostumeBonanzaManager.IsDuringBonanzaEvent());
    }
    
    /// <summary>
    /// Subscribes and fetches only while no handler is attached, so repeated refreshes do not stack
    /// subscriptions.
    /// </summary>
    private void Init()
    {
        if (CostumeBonanzaManager.Instance.OnMediaDataDownloaded == null)
        {
            CostumeBonanzaManager.Instance.OnMediaDataDownloaded += UpdateBonanzaText;
            CostumeBonanzaManager.Instance.FetchBonanzaInfo();
        }
    }

    /// <summary>
    /// Remote text is used when present. Without it, the text is the sign string during the event
    /// and the over string otherwise.
    /// </summary>
    private void UpdateBonanzaText()
    {
        string timeText = CostumeBonanzaManager.Instance.BonanzaText;

        if (string.IsNullOrEmpty(timeText))
        {
            timeText = CostumeBonanzaManager.IsDuringBonanzaEvent() ? LocalizationManager.Instance.GetString(LocID.id_BonanzaSign) : LocalizationManager.Instance.GetString(LocID.id_BonanzaNotification_Over);

            if (CostumeBonanzaManager.IsDuringBonanzaEvent())
            {
                if (CostumeBonanzaManager.TimeUntilEventEnd.Days < 0)
                   timeText = LocalizationManager.Instance.GetString(LocID.id_BonanzaNotification_Ongoing);
            }
        }

        m_BonanzaEventText.text = timeText;
    }

    /// <summary>
    /// Shows whole days left while at least one remains, truncated, so 2 days 20 hours shows 2.
    /// Under a day it shows the final-day string. After the end, the label keeps its last text and
    /// the object is hidden.
    /// </summary>
    private void UpdateBonanzaTimer()
    {
        m_BonanzaTimerObject.SetActive(CostumeBonanzaManager.IsDuringBonanzaEvent());

        if (CostumeBonanzaManager.TimeUntilEventEnd.Days > 0)
        {
            m_BonanzaTimerText.text = string.Format(LocalizationManager.Instance.GetString(LocID.id_Bonanza_Days), CostumeBonanzaManager.TimeUntilEventEnd.Days);
        }
        else
        {
            if (CostumeBonanzaManager.TimeUntilEventEnd.Ticks > 0)
            {
                m_BonanzaTimerText.text = LocalizationManager.Instance.GetString(LocID.id_Bonanza_FinalDay);
            }
        }
    }

    private void HideBonanzaPanel()
    {
        m_BonanzaPanelAnimator.SetTrigger("ToTimer");
    }
}
