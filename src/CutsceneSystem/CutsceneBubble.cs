/*
 * Shows a speech bubble with a fixed number of emoji slots. InitBubble creates the slots hidden,
 * AddEmojis fills them one at a time in order, and FadeIn and FadeOut drive the bubble's and
 * slots' animators. OnFadeInComplete raises OnFadeInEnd, and OnFadeOutComplete destroys the
 * bubble.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace CutsceneSystem
{
public class CutsceneBubble : MonoBehaviour
{
    [SerializeField]
    private RectTransform m_RectTransform = null;

    [SerializeField]
    private Animator m_Animator = null;

    [SerializeField]
    private Transform m_EmojisContainer = null;

    [SerializeField]
    private CutsceneEmojis m_EmojisPrefab = null;

    /// <summary>
    /// Slot capacity set by InitBubble; AddEmojis stops filling once it is reached.
    /// </summary>
    public int Emojis;
    /// <summary>
    /// Index of the next slot to fill, also exposed as EmojisAdded.
    /// </summary>
    private int m_CurrentEmojisIndex = 0;

    private List<CutsceneEmojis> m_Emojis = new List<CutsceneEmojis>();

    public Action OnFadeInEnd;

    #region GETTERS
    public RectTransform RectTransform { get { return m_RectTransform; } }
    public int EmojisAdded { get { return m_CurrentEmojisIndex; } }

    #endregion

    public void InitBubble(int i_EmojisCount)
    {
        Emojis = i_EmojisCount;

        for (int i = 0; i < i_EmojisCount; i++)
        {
            // Slots start with the image disabled, so they stay invisible until AddEmojis fills
            // them.
            CutsceneEmojis emojis = GameObject.Instantiate(m_EmojisPrefab, m_EmojisContainer);
            emojis.m_Image.enabled = false;
            m_Emojis.Add(emojis);
        }
    }

    public void AddEmojis(CutsceneResources.EmojisDataInfo i_Emojis)
    {
        // Calls beyond capacity are ignored: with Emojis at 2, a third call does nothing.
        if (m_CurrentEmojisIndex < Emojis)
        {
            m_Emojis[m_CurrentEmojisIndex].m_MinDelay = i_Emojis.m_MinDelay;
            m_Emojis[m_CurrentEmojisIndex].m_MaxDelay = i_Emojis.m_MaxDelay;
            m_Emojis[m_CurrentEmojisIndex].m_Image.sprite = i_Emojis.m_Sprite.Load<Sprite>();
            m_Emojis[m_CurrentEmojisIndex].m_Image.enabled = true;
            // The slot is made visible first, then its IN animation is triggered.
            m_Emojis[m_CurrentEmojisIndex].m_Animator.SetTrigger("IN");
            m_CurrentEmojisIndex++;
        }
    }

    public void FadeOut()
    {
        for (int i = 0; i < m_Emojis.Count; i++)
        {
            // All slots get OUT, filled or not, together with the bubble itself.
            m_Emojis[i].m_Animator.SetTrigger("OUT");
        }
        m_Animator.SetTrigger("OUT");
    }

    public void FadeIn()
    {
        m_Animator.SetTrigger("IN");
    }

    public void OnFadeInComplete()
    {
        if (OnFadeInEnd != null)
        {
            OnFadeInEnd();
        }
    }

    public void OnFadeOutComplete()
    {
        // Destroys the bubble's GameObject once the fade-out has finished.
        Destroy(gameObject);
    }
}
}
