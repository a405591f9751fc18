using DRAVATRO;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CutsceneAnimatedElement : MonoBehaviour
{
    [SerializeField]
    private Animator m_Animator;

    private bool m_CheckForAnimationEnding;

    public Action OnAnimationChanged;
    public Action OnAnimationEnded;

    public Animator GetAnimator()
    {
        return m_Animator;
    }

    protected virtual void Update()
    {
        if (m_CheckForAnimationEnding)
        {
            if (m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f && !m_Animator.IsInTransition(0))
            {
                OnAnimationEnd();
            }
        }
    }

    private bool HasParameter(string paramName)
    {
        foreach (AnimatorControllerParameter param in m_Animator.parameters)
        {
            if (param.name == paramName)
                return true;
        }
        return false;
    }

    public void SetAnimationSpeed(float i_Speed)
    {
        m_Animator.speed = i_Speed;
    }

    /// <summary>
    /// Changes the animation
    /// </summary>
    /// <param name="i_Trigger">The animation name</param>
    /// <param name="i_Callback">The function to call when the animation ends</param>
    public void SetTrigger(string i_Trigger, Action i_Callback = null)
    {
        //	Add the callback functions to the list
        if (i_Callback != null)
        {
            OnAnimationEnded += i_Callback;
        }

        //	Set the animation if it's valid
        if (HasParameter(i_Trigger))
        {
            StartCoroutine(DelayCheck());
            m_Animator.SetTrigger(i_Trigger);

            if (OnAnimationChanged != null)
            {
                OnAnimationChanged();
            }
        }
        else if (OnAnimationEnded != null)
        {
            OnAnimationEnded();
            OnAnimationEnded = null;
        }
    }

    /// <summary>
    /// Resets an animation
    /// </summary>
    /// <param name="i_Trigger">The animation trigger to reset</param>
    public void ResetTrigger(string i_Trigger)
    {
        m_Animator.ResetTrigger(i_Trigger);
    }

    private IEnumerator DelayCheck()
    {
        yield return new WaitForEndOfFrame();

        m_CheckForAnimationEnding = true;
    }

    public void OnAnimationEnd()
    {
        m_CheckForAnimationEnding = false;
        if (OnAnimationEnded != null)
        {
            OnAnimationEnded();
        }
        OnAnimationEnded = null;
    }

#if UNITY_EDITOR
    void Reset()
    {
        m_Animator = GetComponent<Animator>();
    }
#endif
}
