/*
 * Window that plays a bonanza coin award. Start shows the current SelbevelSnacks and BonanzaCoins
 * balances, then starts a coroutine that animates a fixed award of 20 coins, adds it to
 * ProgressionManager and closes the window. The award runs once per window instance because it
 * starts only from Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using DRAVATRO;

public class BonanzaCoinsAwardPopup : BaseWindow {

    [SerializeField]
    [Header("Selbevel Snacks")]
    private Animator m_SnackPanelAnimator = null;
    [SerializeField]
    private TextMeshProUGUI m_SelbevelSnacksLabel = null;
    
    [Header("Bonanza Coins")]
    [SerializeField]
    private Animator m_BonanzaPanelAnimator = null;
   
    [SerializeField]
    private Animator m_BonanzaRewardAnimator = null;
    [SerializeField]
    private TextMeshProUGUI m_BonanzaRewardLabel;

    [SerializeField]
    private TextMeshProUGUI m_BonanzaCoinsLabel = null;
   

    private void Start()
    {
        m_SelbevelSnacksLabel.text = ProgressionManager.Instance.SelbevelSnacks.ToString();
        m_BonanzaCoinsLabel.text = ProgressionManager.Instance.BonanzaCoins.ToString();

        StartCoroutine(PlayBonanzaSequence(20));
    }

    /// <summary>
    /// The steps are timed: after 1.8 s the "+N" label appears, 0.6 s later the coins are added and
    /// the balance label is refreshed, and 3 s after that the window closes. With a balance of 5
    /// and N = 20, the label reads 5 until the add and 25 after it.
    /// </summary>
    private IEnumerator PlayBonanzaSequence(int i_CoinsEarned)
    {
        yield return new WaitForSeconds(1.8f);

        m_BonanzaRewardLabel.text = "+" + i_CoinsEarned.ToString();
        m_BonanzaRewardAnimator.gameObject.SetActive(true);
        m_BonanzaRewardLabel.gameObject.SetActive(true);
        m_BonanzaRewardAnimator.SetTrigger("SnacksEarned");

        yield return new WaitForSeconds(0.6f);

        m_BonanzaPanelAnimator.SetTrigger("ExtraBonanzaCoins");
        ProgressionManager.Instance.BonanzaCoins += i_CoinsEarned;
        m_BonanzaCoinsLabel.text = ProgressionManager.Instance.BonanzaCoins.ToString();
        
        yield return new WaitForSeconds(3f);
        Close(false);
    }
}
