/*
 * Drives a screen-transition shader from the loading window's intro and outro events. Each fixed
 * step moves the material's "_Cutoff" toward 1 during the intro or toward 0 during the outro, and
 * once the outro reaches 0 the loading window is removed.
 */
using DRAVATRO;
using UnityEngine;
using UnityEngine.UI;

public class BlitLoadingWindow : MonoBehaviour
{
    [SerializeField]
    private DRAVATRO.LoadingWindow m_Loading;

    private bool m_Reverse = false;
    private Material m_BlitMaterial = null;
    private float m_CutoffValue = 0f;

    [SerializeField, Header("TransitionTextures")]
    private Texture2D m_IntroTexture;
    [SerializeField]
    private Texture2D m_OutroTexture;

    [Header("Time Parameters")]
    [SerializeField]
    private float m_IntroLengthInSeconds = 1f;
    [SerializeField]
    private float m_OutroLengthInSeconds = 0.75f;

    private void Awake()
    {
        m_Loading.OnIntroEnter += StartBlitAnimationIn;
        m_Loading.OnOutroEnter += StartBlitAnimationOut;

        // The material comes from the SimpleBlit on the object tagged "HudCamera", so that object
        // must exist when Awake runs.
        GameObject blitCamera = GameObject.FindGameObjectWithTag("HudCamera");
        m_BlitMaterial = blitCamera.GetComponent<SimpleBlit>().TransitionMaterial;
    }

    private void FixedUpdate()
    {
        if (!m_Reverse)
        {
            // The rate is 1/length per second. For example, a 1 s intro with a 0.02 s fixed step
            // adds 0.02 per step and reaches 1 after 50 steps.
            m_CutoffValue += Time.fixedDeltaTime * (1f/m_IntroLengthInSeconds);
            m_CutoffValue = Mathf.Clamp01(m_CutoffValue);
        }
        else
        {
            m_CutoffValue -= Time.fixedDeltaTime * (1f / m_OutroLengthInSeconds);
            m_CutoffValue = Mathf.Clamp01(m_CutoffValue);

            if (m_CutoffValue <= 0f)
            {
                KillWindow();
            }
        }

        m_BlitMaterial.SetFloat("_Cutoff", m_CutoffValue);
    }

    private void OnDestroy()
    {
        // Puts the cutoff back to 0 so the material does not keep the transition's last state
        // after this object is gone.
        m_BlitMaterial.SetFloat("_Cutoff", 0f);

        m_Loading.OnIntroEnter -= StartBlitAnimationIn;
        m_Loading.OnOutroEnter -= StartBlitAnimationOut;
    }

    private void StartBlitAnimationIn()
    {
        m_Reverse = false;
        m_BlitMaterial.mainTexture = m_IntroTexture;
    }

    private void StartBlitAnimationOut()
    {
        m_Reverse = true;
        m_BlitMaterial.mainTexture = m_OutroTexture;
    }

    private void KillWindow()
    {
        DRAVATRO.Singleton<DRAVATRO.WindowManager>.Instance.RemoveWindow(DRAVATRO.WindowID.ID.LoadingWindow, false);
    }

}
