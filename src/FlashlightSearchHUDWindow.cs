/*
 * Runs the flashlight version of the hidden-object HUD. Each frame the base update runs first,
 * then the light is driven by the battery gauge's progress, and an edge check takes the place of
 * the base class's shadow villain. When the flashlight handle enters the zone near either edge,
 * one random roll per entry may spawn a villain prefab on that side with two scared character
 * clones and lock the handle. After 3.6 seconds the villain is sent out and destroyed, and the
 * handle is unlocked. SetLight must run before ShowScare, IsObjectVisible or any gauge state
 * change, because all of them read m_Light.
 */
using System;
using System.Collections;
using CutsceneSystem;
using DRAVATRO;
using DRAVATRO.Audio;
using RenneVan;
using TutorialSystem;
using UnityEngine;

public class FlashlightSearchHUDWindow : HiddenObjectHUDWindow
{
    [Header("Flashlight Attributes")]
    [SerializeField] private Transform m_SizeTransform;
    [SerializeField] private LightHandler m_FlashlightHandle;
    [SerializeField] private Timer m_BatteryGauge;
    /// <summary>
    /// Fraction of the handle's travel, measured from each edge, that counts as a scare zone; 0.1
    /// means the outer 10 percent on both sides.
    /// </summary>
    [SerializeField] [Range(0f, 1f)] private float m_VillainThreshold = 0.1f;
    [SerializeField] private FlashlightVillain m_VillainPrefab;

    private Light m_Light;
    /// <summary>
    /// Cleared when the handle leaves both edge zones, so each new entry into a zone gets exactly
    /// one roll.
    /// </summary>
    private bool m_VillainTried = false;
    /// <summary>
    /// Set only in TryShowScare and never cleared here, so TryShowScare shows at most one scare per
    /// window.
    /// </summary>
    private bool m_VillainHasBeenShown = false;

    private FlashlightVillain m_Villain = null;

    public Timer BatteryGauge
    {
        get { return m_BatteryGauge; }
    }

    public LightHandler FlashlightHandle
    {
        get { return m_FlashlightHandle; }
    }

    private void Start()
    {
        m_BatteryGauge.OnTimerStateChanged += OnGauge_StateChanged;
    }

    protected override void Update()
    {
        base.Update();
        
        UpdateFlashlight();
    }

    private void UpdateFlashlight()
    {
        m_FlashlightHandle.UpdateLight(BatteryGauge.Progress);
    }

    protected override void UpdateVillain()
    {
        CheckForVillain();
    }

    private void CheckForVillain()
    {
        // m_SizeTransform sits at half the width. Example: an x of 500 gives a width of 1000, so a
        // handle at x -450 maps to (-450 + 500) / 1000 = 0.05, inside the left zone for a
        // threshold of 0.1. A handle at x 460 maps to 0.96, inside the right zone.
        var _totalSize = m_SizeTransform.transform.localPosition.x * 2.0f;
        var _relativeLocalPosition = (m_FlashlightHandle.transform.localPosition.x + _totalSize / 2.0f) / _totalSize;

        bool _leftSide = _relativeLocalPosition <= m_VillainThreshold;
        bool _rightSide = _relativeLocalPosition >= 1.0f - m_VillainThreshold;

        if (_leftSide || _rightSide)
        {
            if (!m_VillainTried)
            {
                SideType _side = SideType.Left;
                if (_rightSide) _side = SideType.Right;

                TryShowScare(_side);
            }
        }
        else
        {
            m_VillainTried = false;
        }
        
        if (m_Villain != null)
        {
            // Counts raw Time.deltaTime rather than time scaled by FlowTime, so pausing does not
            // hold the villain on screen; ShowScare resets it to 0.
            m_VillainTimer += Time.deltaTime;
            if (m_VillainTimer >= 3.6f)
            {
                if(m_Villain.Character != null) 
                    m_Villain.Character.SetTrigger("HiddenObjectOUT");
                
                StartCoroutine(DelayDestroyVillain(m_Villain.gameObject));
                // Cleared at once so the exit trigger and the delayed destroy run only once while
                // the coroutine waits.
                m_Villain = null;
            }
        }
    }

    IEnumerator DelayDestroyVillain(GameObject villain)
    {
        yield return new WaitForSeconds(0.3f);
        Destroy(villain);
        // The handle is unlocked only after the villain is gone, releasing the lock set in
        // ShowScare.
        m_FlashlightHandle.m_HandleLock = false;
    }

    private void TryShowScare(SideType side)
    {
        float _random = UnityEngine.Random.Range(0.0f, 1.0f);
        if (_random < m_ShowVillainProbabilities && !m_VillainHasBeenShown)
        {
            ShowScare(side);
            m_VillainHasBeenShown = true;
        }

        m_VillainTried = true;
    }

    public void SetLight(Light i_Light)
    {
        m_FlashlightHandle.m_Light = i_Light;
        m_Light = i_Light;
    }

    public void ShowLight(bool i_Show = true)
    {
        m_FlashlightHandle.gameObject.SetActive(i_Show);
    }

    public void ShowScare(SideType i_Side)
    {
        if (m_Villain == null)
        {
            string _currentVillainName = "None";
            if (MysteryManager.Instance.CurrentMystery != null)
            {
                _currentVillainName = MysteryManager.Instance.CurrentMystery.Data.m_Villain;
            }

            m_Villain = Instantiate(m_VillainPrefab, transform);
            m_Villain.Init(CutsceneManager.Instance.Resources.GetCharacter(_currentVillainName));

            var _totalSize = m_SizeTransform.transform.localPosition.x * 2.0f;
            var _relativeLocalPosition = (m_FlashlightHandle.transform.localPosition.x + _totalSize / 2.0f) / _totalSize;

            var _pourcentageOut = _relativeLocalPosition;
            // Turns the position into distance from the nearest edge, so on the right side 0.96
            // becomes 0.04.
            if (_relativeLocalPosition > m_VillainThreshold) _pourcentageOut = 1.0f - _pourcentageOut;

            // Measures how deep the handle is inside the zone. Width 1000, threshold 0.1 and
            // distance 0.05 give an offset of 50, so the villain's local x is (500 + 50) times the
            // integer value of the side, at depth 200.
            var _xOffset = _totalSize * (m_VillainThreshold - _pourcentageOut);

            m_Villain.transform.localPosition = new Vector3((m_SizeTransform.localPosition.x + _xOffset) * (int)i_Side, 0.0f, 200.0f);

            // Keeps the villain's world x and z but takes the light's height.
            var _positionOut = new Vector3(m_Villain.transform.position.x, m_Light.transform.position.y,
                m_Villain.transform.position.z);

            m_VillainTimer = 0.0f;
            m_Villain.transform.position = new Vector3(1000.0f, 0.0f, 0.0f);

            // The clones are created while the villain is parked at x 1000; the villain moves to
            // _positionOut only afterwards.
            ShowCharacters(_positionOut, m_Villain.Character.transform.parent);

            m_FlashlightHandle.m_HandleLock = true;
            m_Villain.transform.position = _positionOut;
            m_Villain.Show(i_Side);
        }
    }

    private void ShowCharacters(Vector3 i_CharactersPosition, Transform i_Parent)
    {
        var _selbevelClone =
            CutsceneManager.Instance.Resources.GetCharacter("SelbevelDoo");
        var _shaggyClone =
            CutsceneManager.Instance.Resources.GetCharacter("Shaggy");

        _selbevelClone = Instantiate(_selbevelClone, i_Parent);
        _shaggyClone = Instantiate(_shaggyClone, i_Parent);

        _selbevelClone.transform.position = i_CharactersPosition;
        _shaggyClone.transform.position = i_CharactersPosition;

        // Both clones stand at the same point and play the same trigger.
        _selbevelClone.SetTrigger("Flashlight.Scared");
        _shaggyClone.SetTrigger("Flashlight.Scared");
    }

    /// <summary>
    /// Left empty, so the base class never rolls for or prepares its shadow villain in this window.
    /// </summary>
    protected override void InitVillainProperties()
    {
    }

    public override bool IsObjectVisible(GameObject i_Object)
    {
        // Casting to Vector2 drops z, so only distance in the x-y plane counts. Example: a spot
        // angle of 60 gives a radius of 15 units.
        Vector2 _start = m_Light.transform.position;
        Vector2 _end = i_Object.transform.position;

        float _dist = Vector2.Distance(_start, _end);

        float _lightSize = (m_Light.spotAngle / 4.0f);

        // While the battery tutorial plays, every object counts as visible.
        if (_dist < _lightSize ||
            TutorialManager.Instance.IsTutorialPlaying(TutorialType.FlashLightBattery))
        {
            return true;
        }

        return false;
    }

    #region Signals

    public void OnGauge_Refill()
    {
    }

    public void OnGauge_StateChanged(Timer.State i_State)
    {
        // High stops the low-battery sound and returns the light to IDLE; every other state plays
        // the sound and triggers LowBattery.
        switch (i_State)
        {
            case Timer.State.High:
                AudioManager.Instance.Stop(AudioID_Global.mg_flashlight_battery_low);
                m_Light.GetComponent<Animator>().SetTrigger("IDLE");
                break;
            default:
                AudioManager.Instance.Play(AudioID_Global.mg_flashlight_battery_low);
                m_Light.GetComponent<Animator>().SetTrigger("LowBattery");
                break;
        }
    }

    #endregion
}
