/*
 * HUD window for the sandwich tower minigame: assigning the write-only manager property passes it
 * to SetMinigame, and StartDanger fires the obstacle warning animation when an animator is
 * assigned.
 */
using UnityEngine;

public class SandwichTowerHUDWindow : MinigameHUDWindow
{
    [SerializeField]
    private Animator m_DangerAnimator;

    public SandwichTowerManager SandwichTowerManager
    {
        set
        {
            SetMinigame(value);
        }
    }

    public void StartDanger()
    {
        if (m_DangerAnimator != null)
        {
            m_DangerAnimator.SetTrigger("Obstacle");
        }
    }
}
