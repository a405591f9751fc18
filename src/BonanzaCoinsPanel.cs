using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using DRAVATRO;

public class BonanzaCoinsPanel : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI m_BonanzaCoinsCount = null;
    [SerializeField]
    private TextMeshProUGUI m_SelbevelSnackCount = null;

    private Animator m_BonanzaPanelAnimator = null;

    void Start ()
    {
        m_BonanzaCoinsCount.text = ProgressionManager.Instance.BonanzaCoins.ToString();

        // During the event the coin count is only shown. After it, the panel hides at zero coins,
        // or else converts the leftover coins into snacks.
        if (!CostumeBonanzaManager.IsDuringBonanzaEvent())
        {
            if (ProgressionManager.Instance.BonanzaCoins == 0)
            {
                gameObject.SetActive(false);
            }
            else
            {
                StartCoroutine(TransferBonanzaCoins());
            }

        }
	}

    private void Update()
    {

    }

    /// <summary>
    /// Coins convert one to one into snacks; 35 leftover coins add 35 snacks.
    /// </summary>
    private IEnumerator TransferBonanzaCoins()
    {
        yield return new WaitForSeconds(1.5f);
        m_BonanzaPanelAnimator = GetComponent<Animator>();
        m_BonanzaPanelAnimator.SetTrigger("Transfer");
        // The coin balance is cleared in the same step as the snacks are added, 0.8 seconds later,
        // so a panel that goes away in that gap keeps the coins for the next transfer.
        int transferredCurrency = ProgressionManager.Instance.BonanzaCoins;

        yield return new WaitForSeconds(0.8f);
        ProgressionManager.Instance.BonanzaCoins = 0;
        ProgressionManager.Instance.SelbevelSnacks += transferredCurrency;
        m_SelbevelSnackCount.text = ProgressionManager.Instance.SelbevelSnacks.ToString();
    }
}
