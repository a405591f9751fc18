/*
 * Shows a costume purchase popup. Init fills in the Selbevel Snacks balance, the price, the
 * currency art, the bonus stat icons and a spawned preview of the costume. It also picks the buy
 * button's sound and the price colour from whether the costume manager allows the purchase.
 * OnClick_Buy checks that again, then hides the snack panel, plays a sound, closes, destroys the
 * preview and raises OnConfirm_Buy. Cancel only closes and destroys the preview. Init must run
 * before either click handler, because both destroy m_CostumeObject.
 */
using CostumeSystem;
using TMPro;
using DRAVATRO.Audio;
using TutorialSystem;
using System;
using UnityEngine;
using UnityEngine.UI;
using RenneVan;

public class BuyCostumePopup : DRAVATRO.BaseWindow
{
    [SerializeField]
    private Transform m_CostumeTransform;
    [SerializeField]
    private TextMeshProUGUI m_SelbevelSnacksLabel;
    [SerializeField]
    private TextMeshProUGUI m_CostLabel;
    [SerializeField]
    private DRAVATRO.UI.EventButton m_BuyButton;

    [SerializeField]
    private Animator m_SnackPanel;

    [SerializeField, Header("Currency Icon")]
    private Image m_CurrencyIcon;
    [SerializeField]
    private Sprite m_SelbevelSnackCurrencySprite;
    [SerializeField]
    private Sprite m_BonanzaCoinCurrencySprite;

    [SerializeField, Header("Button Sprite")]
    private Image m_ButtonSprite;
    [SerializeField]
    private Sprite m_SelbevelSnackButtonSprite;
    [SerializeField]
    private Sprite m_BonanzaCoinButtonSprite;

    [SerializeField, Header("Stat")]
    private GameObject m_StatPanel;
    [SerializeField]
    private GameObject m_IcoStatTime;
    [SerializeField]
    private GameObject m_IcoStatSnack;
    [SerializeField]
    private GameObject m_IcoStatHint;
    [SerializeField]
    private GameObject[] m_IcoStatActive;
    
    private Costume m_Costume;
    private CostumeData m_CostumeObject;

    /// <summary>
    /// Invoked only from OnClick_Buy, after the popup has closed and the preview is destroyed. It
    /// may be left null.
    /// </summary>
    public System.Action OnConfirm_Buy;

    public GameObject BuyButton
    {
        get
        {
            return m_BuyButton.gameObject;
        }
    }

    public void Init(Costume i_Costume)
    {
        m_Costume = i_Costume;

        m_SelbevelSnacksLabel.text = DRAVATRO.Singleton<DRAVATRO.ProgressionManager>.Instance.SelbevelSnacks.ToString();
        m_CostLabel.text = i_Costume.Data.m_BasePrice.ToString();

        // Any currency other than BonanzaCoins falls back to the Selbevel Snack art.
        m_CurrencyIcon.sprite = (i_Costume.Data.m_CostumeCurrency == CostumeData.CostumeCurrency.BonanzaCoins) ? m_BonanzaCoinCurrencySprite : m_SelbevelSnackCurrencySprite;
        m_ButtonSprite.sprite = (i_Costume.Data.m_CostumeCurrency == CostumeData.CostumeCurrency.BonanzaCoins) ? m_BonanzaCoinButtonSprite : m_SelbevelSnackButtonSprite;

        // m_BonusType is stored as text and parsed by name. Enum.Parse throws if the string
        // matches no CostumeBonusType member.
        CostumeBonusType bonusType = (CostumeBonusType)Enum.Parse(typeof(CostumeBonusType), i_Costume.Data.m_BonusType);
        if (bonusType != CostumeBonusType.None)
        {
            m_StatPanel.SetActive(true);

            m_IcoStatTime.SetActive(bonusType == CostumeBonusType.IncreaseTimer);
            m_IcoStatSnack.SetActive(bonusType == CostumeBonusType.IncreaseSelbevelSnacksReward);
            m_IcoStatHint.SetActive(bonusType == CostumeBonusType.MoreHints);
            // Lights the first m_BonusValue pips. For example, a value of 2 with five pips
            // activates indices 0 and 1 and hides 2 to 4.
            for (int i = 0; i < m_IcoStatActive.Length; ++i)
                m_IcoStatActive[i].SetActive(i < i_Costume.Data.m_BonusValue);
        }
        else
            m_StatPanel.SetActive(false);

        InitIcon();

        if (DRAVATRO.Singleton<CostumeSystem.CostumeManager>.Instance.CanBuyCostume(m_Costume))
        {
            // Only the second click sound (index 1) is swapped. Its event path is the AudioID name
            // with underscores turned into slashes.
            m_BuyButton.m_SoundsOnClick[1].m_SoundEvent = AudioID_Global.ui_button_press.ToString().Replace("_", "/");
            m_CostLabel.color = Color.white;
        }
        else
        {
            m_BuyButton.m_SoundsOnClick[1].m_SoundEvent = AudioID_Global.ui_costume_not_enoug_snacks.ToString().Replace("_", "/");
            m_CostLabel.color = Color.red;
        }
   
    }

    private void InitIcon()
    {
        // Clones the costume's CostumeData under the preview anchor and resets its local transform
        // so it sits exactly on the anchor.
        m_CostumeObject = Instantiate<CostumeData>(m_Costume.Data, m_CostumeTransform, false);
        m_CostumeObject.transform.localPosition = Vector3.zero;
        m_CostumeObject.transform.localRotation = Quaternion.identity;
        m_CostumeObject.transform.localScale = Vector3.one;

        // Costumes without "Golden" in their name get the anchor's x set to 0, while golden ones
        // keep whatever x the anchor had.
        if(!m_Costume.Data.m_CostumeName.Contains("Golden"))
            m_CostumeTransform.localPosition = new Vector3(0, m_CostumeTransform.localPosition.y, m_CostumeTransform.localPosition.z);

        m_CostumeObject.AddInIcon(m_CostumeTransform);
    }

    public void OnClick_Buy()
    {
        // When this check fails the click does nothing, and the popup and its preview stay open.
        if (DRAVATRO.Singleton<CostumeSystem.CostumeManager>.Instance.CanBuyCostume(m_Costume))
        {
            //Hide snack panel
            m_SnackPanel.SetTrigger("Hide");

            //Play purchase sound
            DRAVATRO.Singleton<AudioManager>.Instance.Play(AudioID_Global.ui_item_bought, null);

            Close(false);

            //Destroy costume preview
            Destroy(m_CostumeObject.gameObject);

            if (OnConfirm_Buy != null)
                OnConfirm_Buy();
        }
    }

    public void OnClick_Cancel()
    {
        Close(false);

        //Destroy costume preview
        Destroy(m_CostumeObject.gameObject);
    }


    protected override void WindowOpened()
    {
        base.WindowOpened();

        // Opening the popup reports step 1 of the EquipCostume tutorial to the tutorial manager.
        DRAVATRO.Singleton<TutorialManager>.Instance.TryCompleteState(TutorialType.EquipCostume, 1);
    }
}
