/*
 * Starts the glasses-search animation and repeats a voice-over reminder until
 * TurnOffGlassesFXTrail plays the found line, hides the trail and removes this component.
 */
using UnityEngine;
using DRAVATRO;
using RenneVan;

/// <summary>
/// Handles Velma character mess up and fix
/// </summary>
public class InteractiveTrapdoorVelma : MonoBehaviour
{
    protected const float TIME_BETWEEN_VOS = 20.0f;

    [SerializeField]
    private GameObject m_GlassesFXTrail;

    /// <summary>
    /// The first reminder comes after 10 seconds, then every TIME_BETWEEN_VOS (20) seconds.
    /// </summary>
    protected float m_TimeUntilVO = 10f;


    void Start()
    {
        Animator anim = GetComponent<Animator>();
        if (anim != null)
        {
            anim.SetTrigger("HiddenObject.SearchGlasses");
        }
    }
    

    void Update()
    {
        m_TimeUntilVO -= Time.deltaTime;
        if (m_TimeUntilVO < 0)
        {
            m_TimeUntilVO = TIME_BETWEEN_VOS;
            // The countdown resets even when the line is skipped because two or more windows are
            // open.
            if (Singleton<WindowManager>.Instance.ActiveWindows.Count < 2)
            {
                Singleton<VOManager>.Instance.Play(AudioID_Global.vo_velma_glasses, VOManager.PlayMode.Ignorable);
            }
        }
    }

    public void TurnOffGlassesFXTrail()
    {
        Singleton<VOManager>.Instance.Play(AudioID_Global.vo_velma_glasses_found, VOManager.PlayMode.Interrupt);
        if (m_GlassesFXTrail != null)
        {
            m_GlassesFXTrail.SetActive(false);
        }
        // Destroys only this component, which stops Update and any further reminders.
        Destroy(this);
    }
}
