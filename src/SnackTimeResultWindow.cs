/*
 * Result screen for the snack minigame. It shows the snack count, and both of its buttons close it
 * and restart from the load state.
 */
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;
using DRAVATRO;

public class SnackTimeResultWindow : MinigameResultWindow
{
    [SerializeField]
    private TextMeshProUGUI m_ScoreText;

    [SerializeField]
    private TextMeshProUGUI m_PerfectText;

    /// <summary>
    /// Read once in Start, so it has to be set before the window's first frame.
    /// </summary>
    public int m_NumberOfSnacksEaten;

    private readonly string SNACK_SCORE = "You ate {0} snacks !";

    private SnackTimeManager m_SnackTimeManager;

    public SnackTimeManager SnackTimeManager
    {
        set
        {
            m_SnackTimeManager = value;
        }
    }

    private void Start()
    {
        // With 7 in the field this reads "You ate 7 snacks !".
        m_ScoreText.text = string.Format(SNACK_SCORE, m_NumberOfSnacksEaten.ToString());
    }

    public void OnClick_Restart()
    {
        // The manager must be set through the property first, or the next line throws.
        Close(true);
		m_SnackTimeManager.Reset();
        // The load state opens the HUD again and reloads and redistributes the snacks.
        m_SnackTimeManager.ChangeState(new SnackTimeLoadState());
    }

    public void OnClick_Next()
    {
        // Same sequence as Restart: close, reset, reload.
        Close(true);
        m_SnackTimeManager.Reset();
        m_SnackTimeManager.ChangeState(new SnackTimeLoadState());
    }
}
