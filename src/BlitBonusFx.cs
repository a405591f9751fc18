/*
 * Animates a transition by ramping a "_MaskValue" float on the material of the Image found on this
 * object or its children. StartBlitAnimationIn swaps in the intro material and ramps the value
 * from 0 up to 1. StartBlitAnimationOut swaps in the outro material and ramps it from 1 down to 0.
 * FixedUpdate advances the ramp, and OnDestroy resets the value to 0.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class BlitBonusFx : MonoBehaviour
{

    private const float INTRO_LENGTH_IN_SECONDS = 0.3f;

    private const float OUTRO_LENGTH_IN_SECONDS = 0.3f;

    private Image m_BlitImage;

    private float m_CutoffValue;

    [SerializeField]
    [Header("TransitionTextures")]
    private Material m_IntroMaterial;

    [SerializeField]
    private Material m_OutroMaterial;

    /// <summary>
    /// Starts true, so until a Start call the value stays clamped at 0.
    /// </summary>
    private bool m_Reverse = true;

    private void Awake()
    {
        this.m_BlitImage = this.GetComponentInChildren<Image>();
    }

    private void FixedUpdate()
    {
        if (this.m_Reverse == false)
        {
            // Each step adds fixedDeltaTime / 0.3; with 0.02 s steps the value reaches 1 after 15
            // steps, which is 0.3 s.
            this.m_CutoffValue += Time.fixedDeltaTime / INTRO_LENGTH_IN_SECONDS;
            this.m_CutoffValue = Mathf.Clamp01(this.m_CutoffValue);
        }
        else
        {
            this.m_CutoffValue -= Time.fixedDeltaTime / OUTRO_LENGTH_IN_SECONDS;
            this.m_CutoffValue = Mathf.Clamp01(this.m_CutoffValue);
        }

        this.m_BlitImage.material.SetFloat("_MaskValue", this.m_CutoffValue);
    }

    private void OnDestroy()
    {
        this.m_BlitImage.material.SetFloat("_MaskValue", 0.0f);
    }

    public void StartBlitAnimationIn()
    {
        this.m_Reverse = false;
        this.m_BlitImage.material = this.m_IntroMaterial;
        this.m_CutoffValue = 0.0f;
        this.m_BlitImage.material.SetFloat("_MaskValue", this.m_CutoffValue);
    }

    public void StartBlitAnimationOut()
    {
        this.m_Reverse = true;
        this.m_BlitImage.material = this.m_OutroMaterial;
        this.m_CutoffValue = 1.0f;
        this.m_BlitImage.material.SetFloat("_MaskValue", this.m_CutoffValue);
    }
}
