/*
 * Shows the hidden-object result. Start writes the found and total counts and shows the perfect
 * label when they match. Both buttons close the window, reset the manager and load again through a
 * new HiddenObjectLoadState. The public counts must be set before Start, and the write-only
 * HiddenObjectManager property must be set before any click.
 */
using DRAVATRO;
using DRAVATRO.Audio;
using RenneVan;
using TMPro;
using UnityEngine;

public class HiddenObjectResultWindow : MinigameResultWindow
{
    public int m_TotalNumberOfObjects;
    public int m_NumberOfObjectsFound;
    [SerializeField] private TextMeshProUGUI m_ScoreText;
    [SerializeField] private TextMeshProUGUI m_PerfectText;

    private HiddenObjectManager m_HiddenObjectManager;

    private readonly string HIDDEN_OBJECT_SCORE = "You found {0} out of {1} items !";

    public HiddenObjectManager HiddenObjectManager
    {
        set { m_HiddenObjectManager = value; }
    }

    private void Start()
    {
        m_ScoreText.text = string.Format(HIDDEN_OBJECT_SCORE, m_NumberOfObjectsFound.ToString(), m_TotalNumberOfObjects.ToString());

        // A result of 0 out of 0 also counts as perfect.
        m_PerfectText.gameObject.SetActive(m_NumberOfObjectsFound == m_TotalNumberOfObjects);
    }

    public void OnClick_Restart()
    {
        Close(true);
        m_HiddenObjectManager.Reset();
        m_HiddenObjectManager.ChangeState(new HiddenObjectLoadState());
    }

    public void OnClick_Next()
    {
        Close(true);
        m_HiddenObjectManager.Reset();
        m_HiddenObjectManager.ChangeState(new HiddenObjectLoadState());
    }
}
