/*
 * A tappable scene object, treated as a hidden object, that plays its animator, an optional target
 * animator and a trigger sound on tap. The tap then disables its own input and colliders and
 * raises OnHiddenObjectFound. While the game is in play and not tapped, it plays an idle sound on
 * a timer. After seven seconds without player input it also brightens its sprites' materials in
 * short pulses. Setup subscribes it to the other objects' bad-tap and found events, and those
 * events restart the inactivity count and restore the original colors. Start caches materials and
 * colors only while a minigame is playing, and both the blink and the color restore depend on that
 * cache.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using DRAVATRO;
using DRAVATRO.Audio;
using RenneVan;

[RequireComponent(typeof(Collider2D))]
[RequireComponent(typeof(FingerInput))]
public class AnimatedTrigger : HiddenObject
{
    /// <summary>
    /// Interval between idle sounds after the first one; the first waits out m_TimeBeforeSFX's
    /// starting value of 8 seconds.
    /// </summary>
    private const float TIME_TO_SFX = 15f;

    [HideInInspector]
    [SerializeField]
    private Animator m_TargetAnimator = null;

    [SerializeField]
    [HideInInspector]
    private string m_TriggerName = "Action";

    /// <summary>
    /// PlayOnEventSFX calls needed before the on-event sound plays. With 0 or 1 every allowed call
    /// plays it; with 3 the third call does. Blocked calls still count toward the total.
    /// </summary>
    [SerializeField]
    private int m_NbOfEventBeforePlay = 0;    

    /// <summary>
    /// Sound IDs are stored as AudioID_Global member names; for each of these fields, the NONE name
    /// means no sound.
    /// </summary>
    [Enum(typeof(AudioID_Global))]
    [SerializeField]
    private string m_IdleSound = AudioID_Global.NONE.ToString();
    
    [SerializeField]
    [Enum(typeof(AudioID_Global))]
    private string m_OnEventSound = AudioID_Global.NONE.ToString();

    [Enum(typeof(AudioID_Global))]
    [SerializeField]
    private string m_TriggerSound = AudioID_Global.NONE.ToString();

    /// <summary>
    /// After a tap that plays m_TriggerSound, this replaces m_TriggerSound, so later taps play the
    /// secondary sound instead.
    /// </summary>
    [Enum(typeof(AudioID_Global))]
    [SerializeField]
    private string m_SecondaryTriggerSound = AudioID_Global.NONE.ToString();

    [SerializeField]
    private Collider2D m_CharacterCollider = null;
    
    /// <summary>
    /// Counts down every frame. Update plays the idle sound once it is negative and resets it to
    /// TIME_TO_SFX; OnTap sets it back to 8.
    /// </summary>
    private float m_TimeBeforeSFX = 8f;

    [SerializeField]
    private List<SpriteRenderer> m_SpriteRenderers = new List<SpriteRenderer>();

    /// <summary>
    /// Original material colors, filled in Start in m_SpriteRenderers order. Dictionary.Add throws
    /// on a repeated key, so the list must not hold the same renderer twice. ResetRenderersColor
    /// pairs these entries with m_Materials by position.
    /// </summary>
    private Dictionary<SpriteRenderer, Color> m_ColorsByRenderers = new Dictionary<SpriteRenderer, Color>();
    
    private FingerInput m_Input;

    /// <summary>
    /// A pulse starts after more than 7 seconds without input and lasts 1 second. The blend changes
    /// by 5 per second, so going from 0 to 1 takes 0.2 seconds.
    /// </summary>
    private const float WAIT_BEFORE_BLINK = 7f;
    private const float BLINK_DURATION = 1f;
    private float m_BlinkSpeed = 5f;

    private int m_NbOfEvents = 0;
    /// <summary>
    /// Blend factor from the original color (0) to doubled white (1). It starts at 0 heading down,
    /// so the first pulse frame clamps it to 0 and turns it upward.
    /// </summary>
    private float m_CurrentColor = 0f;
    private bool m_BackToColor = false;
    private bool m_CanStartBlink = true;

    private List<Material> m_Materials = new List<Material>();

    private Coroutine m_BlinkCoroutine = null;
    /// <summary>
    /// Seconds of play since the last reset. Update zeroes it while IsAbleToPlaySFX is false, so
    /// menus and cutscenes do not count toward blinking.
    /// </summary>
    private float m_NoInputTimer = 0f;

    public Animator TargetAnimator
    {
        get { return m_TargetAnimator; }
        set { m_TargetAnimator = value; }
    }

    public string TriggerName
    {
        get { return m_TriggerName; }
        set { m_TriggerName = value; }
    }

    public string TriggerSound
    {
        get { return m_TriggerSound; }
        set { m_TriggerSound = value; }
    }

    public GameObject Character
    {
        get 
        {
            if(m_CharacterCollider != null)
            {
                return m_CharacterCollider.gameObject;
            }

            return null;            
        }       
    }

    /// <summary>
    /// Always returns a fresh table with a rate of 0 for each of the three difficulties;
    /// assignments are ignored.
    /// </summary>
    public override Dictionary<MysteryUtility.eMinigameDifficulty, float> ValidityRates
    {        
        get 
		{ 
			return new Dictionary<MysteryUtility.eMinigameDifficulty,  float>() 
			{
				{MysteryUtility.eMinigameDifficulty.EASY,   0f},
				{MysteryUtility.eMinigameDifficulty.MEDIUM, 0f},
				{MysteryUtility.eMinigameDifficulty.HARD,   0f},
			};
		}
        set {}
    }

    /// <summary>
    /// Replaces the base Start without calling it and subscribes OnTap to the FingerInput's
    /// Down_Evt. Reading .material gives each renderer its own material instance, so later color
    /// changes affect only that renderer.
    /// </summary>
    protected override void Start() 
    {
        FingerInput input = GetComponent<FingerInput>();
        input.Down_Evt += OnTap;
        
        m_Animator = GetComponentInChildren<Animator>();
        m_Input = GetComponent<FingerInput>();

        if(MysteryManager.IsPlayingMinigame)
        {
            foreach (SpriteRenderer childSprite in m_SpriteRenderers)
            {
                Material spriteMaterial = childSprite.material;
                m_Materials.Add(spriteMaterial);

                m_ColorsByRenderers.Add(childSprite, spriteMaterial.color);

            }
        }
    }

    /// <summary>
    /// Replaces the base Update without calling it. The blink coroutine is started only once, the
    /// first time play is possible, because m_CanStartBlink is never set back to true.
    /// </summary>
    protected override void Update() 
    {
        if(m_BlinkCoroutine == null && IsAbleToPlaySFX())
        {
            if(m_CanStartBlink)
            {
                m_CanStartBlink = false;
                m_BlinkCoroutine = StartCoroutine(WaitAndBlink());
            }
        }
        else if(!IsAbleToPlaySFX())
        {
            m_NoInputTimer = 0f;
        }

        // m_TimeBeforeSFX keeps counting while play is blocked, so an overdue idle sound plays on
        // the first frame play resumes.
        m_NoInputTimer += Time.deltaTime;
        m_TimeBeforeSFX -= Time.deltaTime;
        if (m_IdleSound != AudioID_Global.NONE.ToString() && m_TimeBeforeSFX < 0f && IsAbleToPlaySFX())
        {
            m_TimeBeforeSFX = TIME_TO_SFX;
            Singleton<AudioManager>.Instance.Play(m_IdleSound);
        }
    }

    /// <summary>
    /// Stops the blink and restores the cached colors so no material is left brightened.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        if(m_BlinkCoroutine != null)
        {
            StopCoroutine(m_BlinkCoroutine);
        }

        m_BlinkCoroutine = null;

        ResetRenderersColor();
    }

    /// <summary>
    /// Every listed object's bad tap or find restarts this object's inactivity count and restores
    /// its colors.
    /// </summary>
    public override void Setup(ref List<HiddenObject> i_Objects)
    {
        for (int i = 0; i < i_Objects.Count; i++)
        {            
            i_Objects[i].OnHiddenObjectBadTap += ResetTimer;
            i_Objects[i].OnHiddenObjectFound += ResetTimerFound;
        }
    }

    /// <summary>
    /// Clears the trigger sound on the first AnimatedTrigger of this GameObject. A later tap on
    /// that trigger then plays nothing and leaves m_TimeBeforeSFX alone.
    /// </summary>
    public void RemoveTriggerSFX()
    {
        AnimatedTrigger animatedTrigger = GetComponent<AnimatedTrigger>();
        animatedTrigger.TriggerSound = AudioID_Global.NONE.ToString();
    }

    /// <summary>
    /// The counter restarts at 0 only when the sound actually plays.
    /// </summary>
    public void PlayOnEventSFX()
    {
        m_NbOfEvents++;
        if (m_OnEventSound != AudioID_Global.NONE.ToString() && IsAbleToPlaySFX() && m_NbOfEvents >= m_NbOfEventBeforePlay)
        {
            m_NbOfEvents = 0;
            Singleton<AudioManager>.Instance.Play(m_OnEventSound);
        }
    }

    /// <summary>
    /// Stops the blink and restores colors before animating, so the sprites are not left mid-pulse.
    /// Sets both "Action" and m_TriggerName, which is the same trigger with the default name.
    /// </summary>
    protected override void OnTap(PointerEventData i_EventData) 
    {
        if(m_BlinkCoroutine != null)
        {
            StopCoroutine(m_BlinkCoroutine);
        }

        m_BlinkCoroutine = null;

        ResetRenderersColor();

        m_Animator.SetTrigger("Action");
        m_Animator.SetTrigger(m_TriggerName);
        
        // Disabling input and the collider limits the object to one tap until ActivateCollider
        // runs.
        m_Input.enabled = false;
        GetComponent<Collider2D>().enabled = false;

        if(m_IdleSound != AudioID_Global.NONE.ToString())
        {
            Singleton<AudioManager>.Instance.Stop(m_IdleSound);
        }
        if (m_OnEventSound != AudioID_Global.NONE.ToString())
        {
            Singleton<AudioManager>.Instance.Stop(m_OnEventSound);
        }
        // The idle sound timer restarts only when a trigger sound plays.
        if (m_TriggerSound != AudioID_Global.NONE.ToString())
        {
            Singleton<AudioManager>.Instance.Play(m_TriggerSound);
            m_TimeBeforeSFX = 8f;

            // The swap happens after playing, so the first tap still uses the original trigger
            // sound.
            if (m_SecondaryTriggerSound != AudioID_Global.NONE.ToString())
            {
                m_TriggerSound = m_SecondaryTriggerSound;
            }
        }


        // The target's first Collider2D (on itself or a child) and the character collider are
        // disabled only when a target animator is set.
        if (m_TargetAnimator != null)
        {
            m_TargetAnimator.SetTrigger(m_TriggerName);
            
            Collider2D childCollider = m_TargetAnimator.gameObject.GetComponentInChildren<Collider2D>();
            if(childCollider != null)
            {
                childCollider.enabled = false;
            }

            if(m_CharacterCollider != null)
            {
                m_CharacterCollider.enabled = false;
            }
        }

        if(OnHiddenObjectFound != null)
        {
            OnHiddenObjectFound(this);
        }
    }

    public void ResetTimer(HiddenObject i_Object)
    {
        m_NoInputTimer = 0f;
        ResetRenderersColor();
    }

    /// <summary>
    /// Performs the same reset as ResetTimer and always returns false.
    /// </summary>
    public bool ResetTimerFound(HiddenObject i_Object)
    {
        m_NoInputTimer = 0f;
        ResetRenderersColor();
        return false;
    }

    /// <summary>
    /// Does nothing outside a minigame, matching Start, which caches colors only then. Null or
    /// destroyed materials are skipped while the position count still advances.
    /// </summary>
    private void ResetRenderersColor()
    {
        if (MysteryManager.IsPlayingMinigame)
        {
            int count = 0;
            foreach (KeyValuePair<SpriteRenderer, Color> keyVal in m_ColorsByRenderers)
            {
                if (m_Materials.Count > count && m_Materials[count] != null)
                {
                    Material spriteMaterial = m_Materials[count];

                    if (spriteMaterial)
                    {
                        spriteMaterial.color = keyVal.Value;
                    }
                }
                count++;
            }
        }
    }

    /// <summary>
    /// True only when the window manager exists, no cutscene, result or countdown window is open,
    /// and the flow state is Playing.
    /// </summary>
    private bool IsAbleToPlaySFX()
    {
        return Singleton<WindowManager>.Exists() && 
                Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.CutsceneWindow) == null && 
                Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.ResultPopup) == null &&
                Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.CountdownWindow) == null &&
                Singleton<FlowManager>.Instance.CurrentPlayState == FlowManager.PlayState.Playing;
    }

    /// <summary>
    /// Runs until stopped by OnTap or OnDestroy. The blend and its direction carry over from one
    /// pulse to the next.
    /// </summary>
    IEnumerator WaitAndBlink()
    {
        float timer = 0f;
        while (true)
        {
            // Below the threshold it just waits a frame and checks again.
            if (m_NoInputTimer > WAIT_BEFORE_BLINK)
            {
                timer += Time.deltaTime;
                if (timer <= BLINK_DURATION)
                {
                    if (m_BackToColor)
                    {
                        m_CurrentColor += m_BlinkSpeed * Time.deltaTime;
                    }
                    else
                    {
                        m_CurrentColor -= m_BlinkSpeed * Time.deltaTime;
                    }

                    if (m_CurrentColor <= 0f && !m_BackToColor)
                    {
                        m_CurrentColor = 0f;
                        m_BackToColor = true;
                    }

                    if (m_CurrentColor >= 1f && m_BackToColor)
                    {
                        m_CurrentColor = 1f;
                        m_BackToColor = false;
                    }

                    for (int i = 0; i < m_SpriteRenderers.Count; i++)
                    {
                        if (m_Materials.Count > i && m_Materials[i] != null && m_SpriteRenderers[i] != null)
                        {
                            // The target color is Color.white * 2, so every channel is 2. For
                            // example, red (1,0,0,1) at a blend of 0.5 becomes (1.5,1,1,1.5). The
                            // m_Materials.Count check also skips the dictionary lookup when Start
                            // cached nothing.
                            m_Materials[i].color = Color.Lerp(m_ColorsByRenderers[m_SpriteRenderers[i]], Color.white * 2f, m_CurrentColor);
                        }
                    }

                    yield return null;
                }
                else
                {
                    // After a 1-second pulse, colors and both timers reset in the same frame, so
                    // the next pulse needs another 7 seconds without input.
                    ResetRenderersColor();
                    timer = 0f;
                    m_NoInputTimer = 0f;
                }
            }
            else
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Re-enables only the input and this object's collider, not the target or character colliders
    /// that OnTap disabled.
    /// </summary>
    private void ActivateCollider()
    {
        m_Input.enabled = true;
        GetComponent<Collider2D>().enabled = true;
    }
}
