/*
 * Shows a step icon that switches to a success sprite when Success is called. If a child animator
 * exists, the renderer is hidden and the animator's IN trigger fires. Objective steps also play
 * the objective-reached sound after a 1.1 second delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DoorShuffleIcon : MonoBehaviour
{
    [SerializeField]
    private Sprite m_SuccessSprite;

    [SerializeField]
    private bool m_ObjectiveStep;

    private SpriteRenderer m_Renderer;
    private Animator m_Animator;

    // Use this for initialization
    void Start()
    {
        // The components are cached here, so Success must not run before Start.
        m_Renderer = GetComponent<SpriteRenderer>();
        m_Animator = GetComponentInChildren<Animator>();
    }

    public void Success()
    {
        if (m_ObjectiveStep)
        {
            StartCoroutine(DelayPlayObjectiveReachedSFX());
        }

        if (m_Animator != null)
        {
            m_Renderer.enabled = false;
            m_Animator.SetTrigger("IN");
        }

        m_Renderer.sprite = m_SuccessSprite;
    }

    private IEnumerator DelayPlayObjectiveReachedSFX()
    {
        yield return new WaitForSeconds(1.1f);
        DRAVATRO.Singleton<DRAVATRO.Audio.AudioManager>.Instance.Play(RenneVan.AudioID_Global.mg_3cupsshuffle_objectivereached);
    }
}
