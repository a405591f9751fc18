/*
 * Registers its OnClick on the sibling EventButton at Start, and the first click disables that
 * button.
 */
using UnityEngine;
using DRAVATRO.UI;

public class OneUseButton : MonoBehaviour
{
    private EventButton m_Button;

    private void Start ()
    {
        m_Button = GetComponent<EventButton>();
        if (m_Button != null)
        {
            m_Button.RegisterEvent(gameObject, "OnClick");
        }
	}

    public void OnClick()
    {
        m_Button.disabled = true;
    }
}
