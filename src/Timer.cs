/*
 * Countdown timer that drives a fill bar, an m:ss label and animator triggers. StartTimer sets the
 * total and shows the anchor. Update refreshes the display each frame and, while running, counts
 * down to zero, where it stops, raises OnTimerEnded and sets the OUT trigger. Adding seconds
 * subtracts from the time left, so positive values are penalties and negative ones are bonuses.
 * Crossing m_LowThreshold in either direction flips the low-time animator and raises
 * OnTimerStateChanged.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Timer : MonoBehaviour
{
    public delegate void TimerEnded();

    public enum State
    {
        Low,
        High,
    }

    [SerializeField]
    private Animator m_LowAnimator;

    [SerializeField]
    private Image m_Fill;

    [SerializeField]
    private TextMeshProUGUI m_TimeText;

    [SerializeField]
    private TextMeshProUGUI m_TimeLossText;

    [SerializeField]
    private GameObject m_TimerAnchor;

    [SerializeField]
    private bool m_Inverted;

    /// <summary>
    /// Fraction of time left, from 0 to 1, below which the timer counts as low.
    /// </summary>
    [SerializeField]
    [Range(0.0f, 1.0f)]
    private float m_LowThreshold;

    private float m_TotalNumberOfSeconds;
    private float m_TimeLeft;
    private bool m_IsRunning;
    private bool m_Low = false;
    private Animator m_Animator;

    public TimerEnded OnTimerEnded;
    public System.Action<State> OnTimerStateChanged;

    public float Progress
    {
        get
        {
            float timer = 0f;
            // Returns 0 when no total is set, avoiding a division by zero.
            if (m_TotalNumberOfSeconds != 0)
            {
                timer = m_TimeLeft / m_TotalNumberOfSeconds;
            }

            return timer;
        }
    }

    public float TotalNumberOfSeconds
    {
        get { return m_TotalNumberOfSeconds; }
    }

    public float TimeRemaining
    {
        get { return m_TimeLeft; }
    }

    public float TimeElapsed
    {
        get { return m_TotalNumberOfSeconds - m_TimeLeft; }
    }

    public TextMeshProUGUI TimeLossText
    {
        get { return m_TimeLossText; }
    }

    public bool IsRunning
    {
        get { return m_IsRunning; }
    }

    void Start()
    {
        if (m_LowAnimator != null)
        {
            m_LowAnimator.SetTrigger("OFF");
        }

        m_Animator = GetComponentInChildren<Animator>(true);
        UpdateBar();
        UpdateText();
        // Hides the anchor until StartTimer turns it back on.
        ShowTimer(false);
    }

    void Update()
    {
        // The display updates before the countdown, so it shows the previous frame's m_TimeLeft.
        UpdateBar();
        UpdateText();

        if (m_IsRunning)
        {
            m_TimeLeft -= Time.deltaTime;
            if (m_TimeLeft < 0)
            {
                // Clamped so the label and bar never show negative time.
                m_TimeLeft = 0;
                m_IsRunning = false;
                if (OnTimerEnded != null)
                {
                    OnTimerEnded();
                }
                FadeOut();
            }
        }
    }

    public void StartTimer(float i_numberOfSeconds)
    {
        m_TimerAnchor.SetActive(true);
        m_TotalNumberOfSeconds = i_numberOfSeconds;
        m_TimeLeft = i_numberOfSeconds;
        m_IsRunning = true;
    }

    public void ShowTimer(bool i_Show = true)
    {
        m_TimerAnchor.SetActive(i_Show);
    }

    public void AddSecondsToTimer(float i_numberOfSeconds)
    {
        // Positive penalties apply only while the timer runs; negative values, which add time,
        // apply even when it is paused.
        if (m_IsRunning || i_numberOfSeconds < 0)
        {
            AddSecondsInternal(i_numberOfSeconds);
        }
    }

    public void ForceAddSecondsToTimer(float i_NumberOfSeconds)
    {
        AddSecondsInternal(i_NumberOfSeconds);
    }

    public void Pause()
    {
        m_IsRunning = false;
    }

    public void Finish()
    {
        Pause();
        if (m_Animator != null)
        {
            m_Animator.SetTrigger("Success");
        }
    }

    public void OutOfTime()
    {
        FadeOut();
    }

    public void Resume()
    {
        m_IsRunning = true;
    }

    public void BonusTime(float i_TimeBonus)
    {
        // Each bonus unit is worth five seconds: a bonus of 2 passes -10, which raises m_TimeLeft
        // by 10.
        AddSecondsToTimer(-i_TimeBonus * 5);
        UpdateText();
        m_Animator.SetTrigger("ExtraTime");
    }

    private void AddSecondsInternal(float i_numberOfSeconds)
    {
        m_TimeLeft -= i_numberOfSeconds;
        // Only penalties set TimeLoss; added time sets no trigger here.
        if (m_Animator != null && i_numberOfSeconds > 0)
        {
            m_Animator.SetTrigger("TimeLoss");
        }
    }

    private void UpdateBar()
    {
        if (m_Fill != null)
        {
            // Defaults to full when no total is set, so the non-inverted fill starts at 0.
            float timer = 1f;
            if (m_TotalNumberOfSeconds != 0)
            {
                timer = m_TimeLeft / m_TotalNumberOfSeconds;
            }

            // By default the bar fills as time runs out: with 30 of 120 seconds left, 0.25 remains
            // and the fill is 0.75.
            float fillAmount = 1.0f - timer;
            if (m_Inverted)
            {
                fillAmount = timer;
            }

            m_Fill.fillAmount = fillAmount;

            if (m_LowAnimator != null)
            {
                // Strict comparisons on both sides mean a value exactly at the threshold changes
                // nothing, and m_Low makes each change fire only once.
                if (timer > m_LowThreshold && m_Low)
                {
                    m_Low = false;
                    m_LowAnimator.SetTrigger("OFF");
                    if (OnTimerStateChanged != null)
                    {
                        OnTimerStateChanged(Timer.State.High);
                    }
                }
                else if (timer < m_LowThreshold && !m_Low)
                {
                    m_Low = true;
                    m_LowAnimator.SetTrigger("ON");
                    if (OnTimerStateChanged != null)
                    {
                        OnTimerStateChanged(Timer.State.Low);
                    }
                }
            }
        }
    }

    private void UpdateText()
    {
        if (m_TimeText != null)
        {
            // Whole minutes come from integer division and seconds from repeated subtraction:
            // 125.7 gives 2 and 5.7, shown as 2:05.
            int minutes = Mathf.FloorToInt(m_TimeLeft) / 60;
            float seconds = m_TimeLeft;
            while (seconds >= 60)
            {
                seconds -= 60;
            }
            m_TimeText.text = string.Format("{0}:{1:00}", minutes, Mathf.FloorToInt(seconds));
        }
    }

    private void FadeOut()
    {
        if (m_Animator != null)
        {
            m_Animator.SetTrigger("OUT");
        }
    }
}
