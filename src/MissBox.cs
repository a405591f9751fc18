/*
 * Marks a miss on a box by tinting its child sprite red, and clears it back to white, with a flag
 * that others read.
 */
using UnityEngine;

public class MissBox : MonoBehaviour
{
    private SpriteRenderer m_Sprite;
    private bool m_Missed = false;
    public bool Missed { get { return m_Missed; } }

    private void Start()
    {
        m_Sprite = GetComponentInChildren<SpriteRenderer>();
    }

    public void Miss()
    {
        // The sprite is looked up in Start, so it is null when Miss runs before Start or when
        // there is no child SpriteRenderer; only the flag changes then.
        if (m_Sprite != null)
        {
            m_Sprite.color = Color.red;
        }

        m_Missed = true;
    }

    public void Reset()
    {
        if (m_Sprite != null)
        {
            m_Sprite.color = Color.white;
        }

        m_Missed = false;
    }
}
