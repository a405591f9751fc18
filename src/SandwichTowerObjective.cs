/*
 * Marks one star threshold on the tower: setting the required count moves the marker to that
 * height, or hides it for zero or less, and CompleteObjective plays the star animation, hides the
 * line and queues a voice line.
 */
using UnityEngine;

public class SandwichTowerObjective : MonoBehaviour
{
    private const float STARTING_Y_POSITION = -1.8f;

    public bool m_IsObjectiveCompleted = false;
    public GameObject m_Line;
    private int m_RequiredNumberOfIngredients;
    [SerializeField]
    private ResourcesAsset m_StarFX;

    [SerializeField]
    private Transform m_FxTransform;

    private Animator m_StarAnimator;

    public int RequiredNumberOfIngredients
    {
        get
        {
            return m_RequiredNumberOfIngredients;
        }
        set
        {
            m_RequiredNumberOfIngredients = value;
            if (m_RequiredNumberOfIngredients > 0)
            {
                // The marker sits one thickness per ingredient above -1.8; for example 6 gives
                // -1.8 + 2.7 = 0.9.
                transform.position = new Vector3(0f, STARTING_Y_POSITION + value * SandwichTowerManager.INGREDIENT_THICKNESS, 0f);
            }
            else
            {
                // A hidden objective is skipped by the manager's height check.
                gameObject.SetActive(false);
            }
        }
    }

    private void Awake()
    {
        // The star effect is created under m_FxTransform with its local transform reset, so it
        // sits exactly on that anchor.
        GameObject StarGO = m_StarFX.Instantiate<GameObject>(m_FxTransform, true);
        m_StarAnimator = StarGO.GetComponent<Animator>();
        m_StarAnimator.transform.localPosition = Vector3.zero;
        m_StarAnimator.transform.localEulerAngles = Vector3.zero;
        m_StarAnimator.transform.localScale = Vector3.one;
    }

    public void CompleteObjective()
    {
        m_IsObjectiveCompleted = true;
        m_StarAnimator.SetTrigger("GetStar");
        m_Line.SetActive(false);
        DRAVATRO.Singleton<VOManager>.Instance.Play(RenneVan.AudioID_Global.vo_shaggy_sandwich_objreached, VOManager.PlayMode.Queued);
    }
}
