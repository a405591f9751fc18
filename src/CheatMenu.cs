/*
 * Hides the loading-time, screen-size and window-size labels when the component starts.
 */
using UnityEngine;
using TMPro;

public class CheatMenu : MonoBehaviour
{
    [SerializeField] private MysteryVanCostumeBonanzaHandler m_BonanzaHandler;
    [SerializeField] private CostumeButton m_CostumeButton;
    [SerializeField] private TextMeshProUGUI m_LoadingTimeLabel;
    [SerializeField] private TextMeshProUGUI m_ScreenSizeLabel;
    [SerializeField] private TextMeshProUGUI m_WindowSizeLabel;

    private void Start()
    {
        // Each label's whole GameObject is deactivated, not just its text.
        m_LoadingTimeLabel.gameObject.SetActive(false);
        m_ScreenSizeLabel.gameObject.SetActive(false);
        m_WindowSizeLabel.gameObject.SetActive(false);
    }
}
