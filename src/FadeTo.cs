/*
 * Runs a one-shot alpha fade that Begin starts and Update advances. Awake looks up the three
 * possible targets once, so a component added later is not seen. Begin snapshots the current alpha
 * and resets the timer, and each frame then lerps from that snapshot toward GoalAlpha until the
 * normalized time reaches 1. Calling Begin during a fade restarts it from the alpha reached so
 * far.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fades the alpha of its object's CanvasGroup, UI graphic (Image, text) or SpriteRenderer, the
/// first one found in that order, from its value at Begin to GoalAlpha over m_Time seconds.
/// </summary>
public class FadeTo : MonoBehaviour
{
    public float m_Time = 1f;
    public float GoalAlpha;

    private CanvasGroup m_CanvasGroup;
    private Graphic m_Graphic;
    private SpriteRenderer m_Sprite;

    private float m_StartAlpha;
    private float m_Timer;
    private bool m_Fading;

    private void Awake()
    {
        m_CanvasGroup = GetComponent<CanvasGroup>();
        m_Graphic = GetComponent<Graphic>();
        m_Sprite = GetComponent<SpriteRenderer>();
    }

    public void Begin()
    {
        m_StartAlpha = Alpha;
        m_Timer = 0f;
        m_Fading = true;
    }

    private void Update()
    {
        if (!m_Fading)
            return;

        m_Timer += Time.deltaTime;
        // A zero or negative m_Time gives t = 1 at once, so the goal alpha is set on the first
        // frame; for example, m_Time 2 after 0.5 s gives t = 0.25.
        float t = m_Time > 0f ? Mathf.Clamp01(m_Timer / m_Time) : 1f;
        Alpha = Mathf.Lerp(m_StartAlpha, GoalAlpha, t);

        if (t >= 1f)
            m_Fading = false;
    }

    private float Alpha
    {
        get
        {
            if (m_CanvasGroup != null) return m_CanvasGroup.alpha;
            if (m_Graphic != null) return m_Graphic.color.a;
            if (m_Sprite != null) return m_Sprite.color.a;
            // With none of the three components present, reads give 1 and writes do nothing.
            return 1f;
        }
        set
        {
            if (m_CanvasGroup != null)
            {
                m_CanvasGroup.alpha = value;
            }
            else if (m_Graphic != null)
            {
                // Color is a struct, so a new one is built with the new alpha and assigned back.
                Color c = m_Graphic.color;
                m_Graphic.color = new Color(c.r, c.g, c.b, value);
            }
            else if (m_Sprite != null)
            {
                Color c = m_Sprite.color;
                m_Sprite.color = new Color(c.r, c.g, c.b, value);
            }
        }
    }
}
