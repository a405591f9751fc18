/*
 * Fades the sprite out while its position lies outside the collider's bounds and back in while
 * inside, each physics step, but only while the enclosing window is Idle.
 */
using UnityEngine;

public class SpriteFader : MonoBehaviour
{
    [SerializeField]
    private BoxCollider2D m_Collider;

    private SpriteRenderer m_Sprite;

    private DRAVATRO.BaseWindow m_Window;

    public float m_FadeInSeconds = 1f;

    private void Start()
    {
        m_Sprite = GetComponent<SpriteRenderer>();
        m_Window = GetComponentInParent<DRAVATRO.BaseWindow>();
    }

    private void FixedUpdate()
    {
        // Without braces, the else-if below pairs with the bounds test, so nothing happens outside
        // Idle.
        if(m_Window.CurrentState == DRAVATRO.BaseWindow.WindowState.Idle)
        if (m_Collider.bounds.Contains(m_Sprite.transform.position) == false)
        {
            // Alpha moves 1/m_FadeInSeconds per second: 1 second at a 0.02 s step gives 0.02 per
            // step, then clamps to [0, 1].
            float alpha = m_Sprite.color.a - (Time.fixedDeltaTime / m_FadeInSeconds);
            m_Sprite.color = new Color(m_Sprite.color.r, m_Sprite.color.g, m_Sprite.color.b, alpha);

            if (m_Sprite.color.a <= 0f)
            {
                m_Sprite.color = new Color(m_Sprite.color.r, m_Sprite.color.g, m_Sprite.color.b, 0f);
            }
        }
        else if (m_Collider.bounds.Contains(m_Sprite.transform.position))
        {
            float alpha = m_Sprite.color.a + (Time.fixedDeltaTime / m_FadeInSeconds);
            m_Sprite.color = new Color(m_Sprite.color.r, m_Sprite.color.g, m_Sprite.color.b, alpha);

            if (m_Sprite.color.a >= 1f)
            {
                m_Sprite.color = new Color(m_Sprite.color.r, m_Sprite.color.g, m_Sprite.color.b, 1f);
            }
        }
    }
}
