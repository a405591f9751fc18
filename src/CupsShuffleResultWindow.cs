/*
 * Shows the end-of-game score from two public counts, which must be assigned before Start runs.
 * The perfect label appears only when the two counts are equal, so 3 and 3 gives "You found 3 out
 * of 3 characters !" with the label.
 */
using TMPro;
using UnityEngine;

public class CupsShuffleResultWindow : MinigameResultWindow
{
    public int m_TotalNumberOfCharacters;
    public int m_NumberOfCharactersFound;

    readonly string GAME_OBJECT_SCORE = "You found {0} out of {1} characters !";
    [SerializeField] TextMeshProUGUI m_ScoreText;
    [SerializeField] TextMeshProUGUI m_PerfectText;

    private void Start()
    {
        m_ScoreText.text = string.Format(GAME_OBJECT_SCORE, m_NumberOfCharactersFound.ToString(), m_TotalNumberOfCharacters.ToString());
        m_PerfectText.gameObject.SetActive(m_NumberOfCharactersFound == m_TotalNumberOfCharacters);
    }

    public void SetManager(CupsShuffleManager i_Manager)
    {
    }

    public void OnClick_Restart()
    {
    }

    public void OnClick_Next()
    {
    }
}
