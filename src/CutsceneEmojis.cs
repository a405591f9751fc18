/*
 * Holds an emoji slot's animator, image and delay range.
 */
using UnityEngine.UI;
using UnityEngine;

public class CutsceneEmojis : MonoBehaviour
{
    public Animator m_Animator = null;
	public Image m_Image = null;

    public float m_MinDelay = 0.2f;
    public float m_MaxDelay = 0.8f;
}
