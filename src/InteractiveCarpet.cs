/*
 * Sets the carpet animator's idle trigger once, when the object starts.
 */
using UnityEngine;

public class InteractiveCarpet : MonoBehaviour 
{
    [SerializeField]
    private Animator m_CarpetAnimator;

	void Start () 
    {
        m_CarpetAnimator.SetTrigger("HiddenObject_CarpetIdle");
    }
}
