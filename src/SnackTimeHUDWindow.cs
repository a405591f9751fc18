/*
 * Score display for the snack minigame. It animates gains and losses, shows a clamped two-digit
 * score, and stops updating once the game ends or the user exits. It also force-completes pending
 * tutorials when a tutorial window is open.
 */
using UnityEngine;
using TMPro;
using DRAVATRO;
using TutorialSystem;

public class SnackTimeHUDWindow : MinigameHUDWindow 
{
    [SerializeField]
    private Animator m_ScoreAnimator;

    [SerializeField]
    private TextMeshProUGUI m_ScoreText;
    public TextMeshProUGUI Score { get { return m_ScoreText; } }

    public SnackTimeManager SnackTimeManager
    {
        set
        {
            // The manager is handed over before Init, and Init sets the score to zero.
            SetMinigame(value);
            Init();
        }
    }

    private bool m_GameEnded = false;

    private int m_Score = 0;

    private void LateUpdate()
    {
        // Any nonzero depth resets the whole local position, x and y included.
        if (transform.localPosition.z != 0)
        {
            transform.localPosition = Vector3.zero;
        }
    }

    public void UpdateScore(int i_Score)
    {
        // After the game has ended, a score change only closes an open miss tutorial, and the
        // shown score stays frozen.
        if (m_GameEnded)
        {
            if (WindowManager.Instance.GetWindow(WindowID.ID.TutorialWindow) != null)
            {
                TutorialManager.Instance.ForceCompleteTutorial(TutorialType.SnackTimeMiss);
            }

            return;
        }

        // The trigger is chosen against the previous shown value, before clamping: a drop from 0
        // to -1 still plays "SnackLoss".
        if (i_Score > m_Score)
        {
            m_ScoreAnimator.SetTrigger("Add");
        }
        else if (i_Score < m_Score)
        {
            m_ScoreAnimator.SetTrigger("SnackLoss");
        }

        // The manager's count can go below zero after bad snacks, so -1 shows as 0, and anything
        // over 999 shows as 999.
        m_Score = Mathf.Clamp(i_Score, 0, 999);

        if (m_ScoreText != null)
        {
            // The "00" format pads to at least two digits: 5 shows as "05", 123 as "123".
            m_ScoreText.text = m_Score.ToString("00");
        }
	}

    public void Reset()
    {
        UpdateScore(0);
    }

    protected void Init()
    {
        UpdateScore(0);
    }

    protected override void OnGame_Ended()
    {
        base.OnGame_Ended();
        m_GameEnded = true;
    }

    protected override void OnUser_Exit()
    {
        base.OnUser_Exit();
        m_GameEnded = true;

        // Leaving mid-game closes the dangerous-item and box tutorials so they don't stay up after
        // the exit.
        if (WindowManager.Instance.GetWindow(WindowID.ID.TutorialWindow) != null)
        {
            TutorialManager.Instance.ForceCompleteTutorial(TutorialType.SnackTimeDangerousItem);
            TutorialManager.Instance.ForceCompleteTutorial(TutorialType.SnackTimeBox);
        }
    }
}
