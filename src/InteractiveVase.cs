using UnityEngine;

/// <summary>
/// Animation logic for the interactive vase in the hidden object minigame
/// </summary>
public class InteractiveVase : MonoBehaviour 
{
    [SerializeField]
    private Animator m_VaseAnimator;
    [SerializeField]
    private Animator m_SelbevelAnimator;

    /// <summary>
    /// Initial setup for triggering the vase intro animation. Selbevel has to be in the animator so he can
    /// animate Selbevel examining the vase
    /// </summary>
    void Start()
    {
        // Only Selbevel's animator gets a trigger here.
        m_SelbevelAnimator.SetTrigger("HiddenObject_VaseIdle");
    }
}
