/*
 * Wraps one plan image and its animator: callers set the sprite, colour and animator triggers.
 * On_Shown and On_Hidden forward to the OnShown and OnHidden actions and do nothing when none is
 * subscribed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FredsTrapPlan : MonoBehaviour
{
    [SerializeField] private Animator m_PlanAnimator;
    [SerializeField] private Image m_PlanImage;

    public Action OnShown;
    public Action OnHidden;

    public void SetSprite(Sprite i_Sprite)
    {
        m_PlanImage.sprite = i_Sprite;
    }

    public void SetTrigger(string i_Trigger)
    {
        m_PlanAnimator.SetTrigger(i_Trigger);
    }

    public void On_Shown()
    {
        if (OnShown != null)
            OnShown();
    }

    public void On_Hidden()
    {
        if (OnHidden != null)
            OnHidden();
    }

    public void SetColor(Color i_Color)
    {
        m_PlanImage.color = i_Color;
    }
}
