/*
 * Snack reward that is earned once, either by a tap or automatically after four seconds. Earning
 * shows +1, plays a sound, reports one through OnEarned and sets the animator's Right trigger. The
 * outro state calls OnEndLevel to shorten the remaining wait. Its found effect moves the score
 * label's canvas onto a pooled effect before destroying this object.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DRAVATRO;
using Audio = DRAVATRO.Audio;
using RenneVan;
using CostumeSystem;
using System.Collections.Generic;
using TMPro;

/// <summary>
/// Interaction script for the Timed Hidden Object Selbevel Snag
/// </summary>
public class SelbevelSnackHiddenObject : HiddenObject
{
    private const float TIME_BEFORE_AUTO_TAP = 4;

    [SerializeField]
    private Animator m_TextAnimator;

    [SerializeField]
    private ResourcesAsset m_TapFX;

    [SerializeField]
    private TextMeshProUGUI m_ScoreLabel;

    public CostumeData.CostumeCurrency m_CurrencyType;

    private float m_ElapsedTime = 0;

    private bool m_Earned;

    public System.Action<int> OnEarned;

    /// <summary>
    /// Always reports a zero rate for easy, medium and hard, in a new dictionary on each read;
    /// assignments are ignored.
    /// </summary>
    public override Dictionary<MysteryUtility.eMinigameDifficulty, float> ValidityRates
    {
        get
        {
            Dictionary<MysteryUtility.eMinigameDifficulty, float> validityRates = new Dictionary<MysteryUtility.eMinigameDifficulty, float>();
            validityRates.Add(MysteryUtility.eMinigameDifficulty.EASY, 0.0f);
            validityRates.Add(MysteryUtility.eMinigameDifficulty.MEDIUM, 0.0f);
            validityRates.Add(MysteryUtility.eMinigameDifficulty.HARD, 0.0f);

            return validityRates;
        }
        set
        {
            // Do nothing
        }
    }

    protected override void Start()
    {
        FingerInput input = GetComponent<FingerInput>();
        input.Down_Evt += OnTap;
        m_Animator = GetComponent<Animator>();
        transform.localScale = Vector3.one; // Force the scaling to make sure rotation is correct
    }

    protected override void Update()
    {
        m_ElapsedTime += Time.deltaTime;
        if (m_ElapsedTime > TIME_BEFORE_AUTO_TAP && !m_Earned)
        {
            Earn();
        }
    }

    public void OnEndLevel()
    {
        // Leaves half a second before the automatic earn: elapsed becomes 3.5, and Update earns
        // once it passes 4.
        m_ElapsedTime = TIME_BEFORE_AUTO_TAP - 0.5f;
    }

    protected override void OnTap(UnityEngine.EventSystems.PointerEventData i_EventData)
    {
        if (m_Earned)
        {
            return;
        }
        Earn();
    }

    protected override void SpawnObjectFoundVFX()
    {
        GameObject vfx = Singleton<PoolManager>.Instance.GetObjectForType(m_TapFX.GetName(), transform.position, Quaternion.identity, false);
        Canvas canvasHolder = m_TextAnimator.GetComponentInParent<Canvas>();
        // Reparenting the canvas under the effect object keeps the label alive after this object
        // is destroyed below.
        canvasHolder.transform.SetParent(vfx.transform);
        m_TextAnimator.SetTrigger("SnacksEarned");
        GameObject.Destroy(gameObject);
    }

    private void Earn()
    {
        m_ScoreLabel.text = "+1";
        // Setting m_Earned here stops both Update and OnTap from earning again.
        m_Earned = true;

        Singleton<Audio.AudioManager>.Instance.Play(AudioID_Global.mg_global_scoobysnack_collected, null);

        if (OnEarned != null)
        {
            OnEarned.Invoke(1);
        }

        m_Animator.SetTrigger("Right");
    }
}
