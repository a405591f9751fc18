/*
 * Shows one costume in the costume window. Init stores the costume and its window, spawns a copy
 * of the costume prefab as the icon, and shows either the price with a currency sprite or, once
 * bought, the bonus stat icons. Pressing the icon calls OnDown_Costume, which unequips the costume
 * if it is unlocked and in use. For a bought, unused costume it instead sets m_Moving, so Update
 * makes the icon follow the mouse until the button is released. Buying goes through a popup whose
 * confirm callback marks the costume bought and swaps the price panel for the stats.
 */
using DRAVATRO;
using System;
using System.Collections;
using CostumeSystem;
using TutorialSystem;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using RenneVan;

public class CostumePanel : MonoBehaviour
{
    [SerializeField] private RectTransform m_RectTransform;
    [SerializeField] private Transform m_CostumeIconTransform;
    [SerializeField] private GameObject m_CostPanel;
    [SerializeField] private TextMeshProUGUI m_CostLabel;
    [SerializeField, Header("Currency Icon")] private Image m_CurrencyIcon;
    [SerializeField] private Sprite m_SelbevelSnackCurrencySprite;
    [SerializeField] private Sprite m_BonanzaCoinCurrencySprite;
    [SerializeField, Header("Currency BG")] private Image m_CurrencyBg;
    [SerializeField] private Sprite m_SelbevelSnackCurrencyBg;
    [SerializeField] private Sprite m_BonanzaCoinCurrencyBg;
    [SerializeField, Header("Stat")] private GameObject m_StatPanel;
    [SerializeField] private GameObject m_IcoStatTime;
    [SerializeField] private GameObject m_IcoStatSnack;
    [SerializeField] private GameObject m_IcoStatHint;
    [SerializeField] private GameObject[] m_IcoStatActive;
    private Costume m_Costume;
    private Camera m_Camera;
    /// <summary>
    /// The instantiated copy of the costume prefab that serves as the on-screen icon and is moved
    /// while dragging.
    /// </summary>
    private CostumeData m_CostumeObject;
    /// <summary>
    /// True from a press on a bought, unused costume until mouse-up; while set, Update moves the
    /// icon every frame.
    /// </summary>
    private bool m_Moving;
    private CostumeWindow m_Window;
    /// <summary>
    /// Set once TryBuy requests the buy popup and cleared only by the popup's OnIdle event, so
    /// repeated buy clicks do not stack popups.
    /// </summary>
    private bool m_OpeningPopup;
    public Action OnCostumeBought;

    /// <summary>
    /// Raised on every Update frame while the icon is being dragged.
    /// </summary>
    public Action<CostumePanel> OnCostumeDragging;
    /// <summary>
    /// Raised once when the mouse button is released during a drag; the drop handling is left to
    /// the subscriber.
    /// </summary>
    public Action<CostumePanel> OnCostumeDragged;

    public GameObject StatPanel
    {
        get { return m_StatPanel; }
    }

    public RectTransform RectTransform
    {
        get { return m_RectTransform; }
    }
    public Costume Costume
    {
        get { return m_Costume; }
    }
    public CostumeData CostumeObject
    {
        get { return m_CostumeObject; }
    }
    public Transform IconTransform
    {
        get { return m_CostumeIconTransform; }
    }
    public GameObject CostPanelObject
    {
        get { return m_CostPanel; }
    }

    /// <summary>
    /// Polls the mouse directly for the drag. The move runs before the button-up check, so the
    /// final position is applied before OnCostumeDragged fires.
    /// </summary>
    private void Update()
    {
        if (m_Moving)
        {
            OnMove_Costume(Input.mousePosition);

            if (Input.GetMouseButtonUp(0))
            {
                OnUp_Costume();
            }
        }
    }

    public void Init(Costume i_Costume, CostumeWindow i_Window)
    {
        m_Costume = i_Costume;
        m_Window = i_Window;

        // OnMove_Costume needs this camera to turn mouse positions into world positions.
        m_Camera = WindowManager.Instance.UICamera;

        // Both panels start hidden and at most one is turned back on below; a bought costume with
        // no bonus shows neither.
        m_CostPanel.SetActive(false);
        m_StatPanel.SetActive(false);

	    m_CostLabel.text = i_Costume.Data.m_BasePrice.ToString();

        CreateIcon();
        UpdatePanel();

        if (!i_Costume.Bought)
        {
            m_CostPanel.SetActive(true);
            // Any currency other than BonanzaCoins falls back to the snack sprite and background.
            m_CurrencyIcon.sprite = i_Costume.Data.m_CostumeCurrency == CostumeData.CostumeCurrency.BonanzaCoins ? m_BonanzaCoinCurrencySprite : m_SelbevelSnackCurrencySprite;
            m_CurrencyBg.sprite = i_Costume.Data.m_CostumeCurrency == CostumeData.CostumeCurrency.BonanzaCoins ? m_BonanzaCoinCurrencyBg : m_SelbevelSnackCurrencyBg;
        }
        else
        {
            // The bonus type is stored as text and parsed by enum name; Enum.Parse throws if the
            // text names no CostumeBonusType member.
            CostumeBonusType bonus_type = (CostumeBonusType) Enum.Parse(typeof(CostumeBonusType), i_Costume.Data.m_BonusType);
            if (bonus_type != CostumeBonusType.None)
            {
                m_StatPanel.SetActive(true);

                m_IcoStatTime.SetActive(bonus_type == CostumeBonusType.IncreaseTimer);
                m_IcoStatSnack.SetActive(bonus_type == CostumeBonusType.IncreaseSelbevelSnacksReward);
                m_IcoStatHint.SetActive(bonus_type == CostumeBonusType.MoreHints);

                // Works as a level bar that lights the first m_BonusValue icons. For example, a
                // bonus value of 2 with five icons lights icons 0 and 1 and hides 2 to 4; a value
                // at or above the array length lights them all.
                for (int i = 0; i < m_IcoStatActive.Length; i++)
                {
                    m_IcoStatActive[i].SetActive(i < i_Costume.Data.m_BonusValue);
                }
            }
        }
    }

    /// <summary>
    /// Red price text marks a costume the manager reports as not currently buyable; white marks one
    /// that can be bought.
    /// </summary>
    public void UpdatePanel()
    {
        if (CostumeManager.Instance.CanBuyCostume(m_Costume))
        {
            m_CostLabel.color = Color.white;
        }
        else
        {
            m_CostLabel.color = Color.red;
        }
    }
    private float GetRandom(float min, float max)
    {
        return Random.Range(min, max);
    }

    /// <summary>
    /// Instantiates with worldPositionStays false, so the reset local position, rotation and scale
    /// put the icon exactly on the anchor. AddInIcon then applies the item's own icon placement.
    /// </summary>
    private void CreateIcon()
    {
        m_CostumeObject = Instantiate(m_Costume.Data, m_CostumeIconTransform, false);

        m_CostumeObject.transform.localPosition = Vector3.zero;
        m_CostumeObject.transform.localRotation = Quaternion.identity;
        m_CostumeObject.transform.localScale = Vector3.one;

        m_CostumeObject.AddInIcon(m_CostumeIconTransform);

        // Routes presses on the icon's input component to OnDown_Costume; without this the costume
        // cannot be dragged or unequipped, and no locked sound plays.
        m_CostumeObject.m_Input.Down_Evt += OnDown_Costume;

        // Fit position
        m_CostumeObject.m_Input.transform.localRotation = Quaternion.identity;
        m_CostumeObject.m_Input.transform.localScale = m_CostumeObject.m_ItemIconInfo.m_Scale;
    }

    /// <summary>
    /// Equips this costume on the named character, using the costume type that character takes. It
    /// returns whatever CostumeManager.Equip returns, then asks the window to refresh its panels.
    /// </summary>
    public CostumeData EquipTo(string i_CharacterName)
    {
        // Try Equip
        CostumeType type = m_Costume.Data.GetType(i_CharacterName);
        CostumeData equipped = CostumeManager.Instance.Equip(i_CharacterName, type, m_Costume);

        m_Window.UpdatePanels();

        return equipped;
    }

    private void Unequip()
    {
        CostumeManager.Instance.Unequip(m_Costume);

        m_Window.UpdatePanels();
    }

    /// <summary>
    /// Adds the buy popup and then fetches it by window ID. The guard flag is set once the popup
    /// has been requested, so further buy clicks do nothing until OnPopup_Idle clears it.
    /// </summary>
    private void TryBuy()
    {
        if (!m_OpeningPopup)
        {
            WindowManager.Instance.AddWindow(WindowID.ID.BuyCostumePopup);
            BuyCostumePopup window = (BuyCostumePopup) WindowManager.Instance.GetWindow(WindowID.ID.BuyCostumePopup);

            if (window != null)
            {
                window.Init(Costume);
                window.OnIdle += OnPopup_Idle;
                window.OnConfirm_Buy += OnConfirm_Buy;

                // During the golden-costume tutorial, opening the popup completes tutorial state 1
                // at once and state 2 one second later through the coroutine.
                if (TutorialManager.Instance.IsTutorialPlaying(TutorialType.EquipGoldenCostume))
                {
                    TutorialManager.Instance.TryCompleteState(TutorialType.EquipGoldenCostume, 1); 
                    StartCoroutine(WaitAndCompleteEquipGoldenState());
                }
                    
            }

            m_OpeningPopup = true;
        }
    }

    private IEnumerator WaitAndCompleteEquipGoldenState()
    {
        yield return new WaitForSeconds(1.0f);
        TutorialManager.Instance.TryCompleteState(TutorialType.EquipGoldenCostume, 2);
    }

    /// <summary>
    /// Runs through the popup's confirm event. It repeats the bought branch of Init, so bonus stats
    /// appear right after buying without another Init.
    /// </summary>
    private void OnConfirm_Buy()
    {
        m_Costume.Buy();

        m_CostPanel.SetActive(false);

        CostumeBonusType bonus_type = (CostumeBonusType) Enum.Parse(typeof(CostumeBonusType), m_Costume.Data.m_BonusType);
        if (bonus_type != CostumeBonusType.None)
        {
            m_StatPanel.SetActive(true);

            m_IcoStatTime.SetActive(bonus_type == CostumeBonusType.IncreaseTimer);
            m_IcoStatSnack.SetActive(bonus_type == CostumeBonusType.IncreaseSelbevelSnacksReward);
            m_IcoStatHint.SetActive(bonus_type == CostumeBonusType.MoreHints);

            for (int i = 0; i < m_IcoStatActive.Length; i++)
            {
                m_IcoStatActive[i].SetActive(i < m_Costume.Data.m_BonusValue);
            }
        }

        // Advances the equip tutorial to state 2 and refreshes the window's snack count before
        // notifying OnCostumeBought.
        TutorialManager.Instance.TryCompleteState(TutorialType.EquipCostume, 2);
        m_Window.UpdateSelbevelSnacks();

        if (OnCostumeBought != null)
            OnCostumeBought();
    }

    private void OnPopup_Idle()
    {
        m_OpeningPopup = false;
    }

    #region Input Event
    /// <summary>
    /// OnClick_Costume runs first and may unequip. A drag then starts only for a bought costume
    /// that the manager reports as not in use at that moment.
    /// </summary>
    public void OnDown_Costume(PointerEventData i_Event)
    {
        OnClick_Costume();

        if (!CostumeManager.Instance.IsCostumeUsed(m_Costume.Data.m_CostumeName) && m_Costume.Bought)
        {
            DRAVATRO.Audio.AudioManager.Instance.Play(AudioID_Global.ui_costume_snaptofinger);

            m_Moving = true;
        }
    }

    /// <summary>
    /// Divides pixel coordinates by the screen size to get viewport coordinates from 0 to 1. For
    /// example, mouse (960, 540) on a 1920x1080 screen gives (0.5, 0.5), the screen centre. The
    /// world z is then forced to 0.
    /// </summary>
    private void OnMove_Costume(Vector3 i_Position)
    {
        if (m_Moving)
        {
            Vector3 viewpos = i_Position;

            viewpos.x = viewpos.x / Screen.width;
            viewpos.y = viewpos.y / Screen.height;

            Vector3 pos = m_Camera.ViewportToWorldPoint(viewpos);
            pos.z = 0f;

            m_CostumeObject.transform.position = pos;

            if (OnCostumeDragging != null)
                OnCostumeDragging(this);
        }
    }

    /// <summary>
    /// Clears m_Moving before invoking OnCostumeDragged, so the listener sees a finished drag. The
    /// icon stays where it was released unless the listener moves it.
    /// </summary>
    private void OnUp_Costume()
    {
        if (m_Moving)
        {
            m_Moving = false;
            
            if(OnCostumeDragged != null)
                OnCostumeDragged(this);
        }
    }

    /// <summary>
    /// An unlocked costume reacts only if it is equipped, in which case it is unequipped. A locked
    /// costume only plays the locked sound.
    /// </summary>
    public void OnClick_Costume()
    {
        if (m_Costume.IsUnlocked())
        {
            if (CostumeManager.Instance.IsCostumeUsed(m_Costume.Data.m_CostumeName))
            {
                Unequip();
            }
        }
        else
        {
            DRAVATRO.Audio.AudioManager.Instance.Play(AudioID_Global.ui_item_locked);
        }
    }

    /// <summary>
    /// Buying is allowed once the equip tutorial is completed. While that tutorial is playing, only
    /// the costume named InflatableDuck can be bought; in any other tutorial state the click is
    /// ignored.
    /// </summary>
    public void OnClick_Buy()
    {
        if (TutorialManager.Instance.IsTutorialCompleted(TutorialType.EquipCostume)
            || (TutorialManager.Instance.IsTutorialPlaying(TutorialType.EquipCostume) &&
            m_Costume.Data.m_CostumeName == "InflatableDuck"))
        {
            TryBuy();
        }
    }
    #endregion
}
