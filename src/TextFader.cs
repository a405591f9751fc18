/*
 * Same fade as SpriteFader for a TextMeshProUGUI label: alpha drops while the text's position is
 * outside the collider bounds and rises inside, only while the parent window is Idle.
 */
using TMPro;
using UnityEngine;

public class TextFader : MonoBehaviour
{
    [SerializeField]
    private BoxCollider2D m_Collider;

    private TextMeshProUGUI m_Text;

    private DRAVATRO.BaseWindow m_Window;

    public float m_FadeInSeconds = 1f;

    private void Start()
    {
        m_Text = GetComponent<TextMeshProUGUI>();
        m_Window = GetComponentInParent<DRAVATRO.BaseWindow>();
    }

    private void FixedUpdate()
    {
        if (m_Window.CurrentState == DRAVATRO.BaseWindow.WindowState.Idle)
            if (m_Collider.bounds.Contains(m_Text.transform.position) == false)
            {
                // Steps by fixedDeltaTime / m_FadeInSeconds, so a full fade takes m_FadeInSeconds;
                // the alpha is clamped to [0, 1] after.
                m_Text.alpha -= Time.fixedDeltaTime / m_FadeInSeconds;

                if (m_Text.alpha <= 0f)
                {
                    m_Text.alpha = 0f;
                }
            }
            else if (m_Collider.bounds.Contains(m_Text.transform.position))
            {
                m_Text.alpha += Time.fixedDeltaTime / m_FadeInSeconds;

                if (m_Text.alpha >= 1f)
                {
                    m_Text.alpha = 1f;
                }
            }

    }
}
