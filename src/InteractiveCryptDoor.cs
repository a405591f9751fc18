/*
 * Switches a serialized smoke-bomb object, the m_Batman object and this object's BoxCollider2D on
 * and off through public methods.
 */
using UnityEngine;

public class InteractiveCryptDoor : MonoBehaviour
{
    [SerializeField]
    private GameObject m_SmokeBomb;

    [SerializeField]
    private GameObject m_Batman;

    private bool m_SmokeBombIsUsed;

    public void ActivateSmokeBomb()
    {
        // Activation happens only once: after DeactivateSmokeBomb hides the smoke bomb, later
        // calls leave it hidden.
        if (!m_SmokeBombIsUsed)
        {
            m_SmokeBombIsUsed = true;
            m_SmokeBomb.SetActive(true);
        }
    }

    public void DeactivateSmokeBomb()
    {
        m_SmokeBomb.SetActive(false);
    }

    public void DeactivateBatman()
    {
        m_Batman.SetActive(false);
    }

    public void ActivateCollider()
    {
        GetComponent<BoxCollider2D>().enabled = true;
    }
    public void DeactivateCollider()
    {
        GetComponent<BoxCollider2D>().enabled = false;
    }
}
