/*
 * Collider that reports snacks reaching it to the manager, so that the dangerous-item or box
 * tutorial can start. It only reports while either tutorial is still incomplete.
 */
using UnityEngine;
using TutorialSystem;

public class SnackTimeTutorialTrigger : MonoBehaviour 
{
    [SerializeField]
    private SnackTimeManager m_Manager;

    public void OnCollisionEnter2D(Collision2D i_Collision)
    {
        // Once both tutorials are completed, collisions are ignored.
        if (!TutorialManager.Instance.IsTutorialCompleted(TutorialType.SnackTimeDangerousItem) ||
            !TutorialManager.Instance.IsTutorialCompleted(TutorialType.SnackTimeBox))
        {
            Snack snack = i_Collision.gameObject.GetComponent<Snack>();

            if (snack == null)
            {
                // The colliding object may be a child such as the box, so the Snack is also looked
                // for up the parent chain.
                snack = i_Collision.gameObject.GetComponentInParent<Snack>();
            }

            if (snack != null)
            {
                // The manager decides from the snack's flags which tutorial to try, if any.
                m_Manager.OnContainer_TutorialExceeded(snack);
            }
        }
    }
}
