/*
 * Result window for the tower minigame, which writes the stacked ingredient count into the score
 * text when it starts.
 */
using UnityEngine;
using TMPro;

public class SandwichTowerResultWindow : MinigameResultWindow
{
    public int m_NumberOfIngredientsStacked;

    [SerializeField]
    private TextMeshProUGUI m_ScoreText;

    private readonly string SANDWICH_TOWER_SCORE = "You stacked {0} ingredients !";

    private void Start()
    {
        m_ScoreText.text = string.Format(SANDWICH_TOWER_SCORE, m_NumberOfIngredientsStacked.ToString());
    }
}
