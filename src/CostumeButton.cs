/*
 * Sets whether the costume button can be pressed and whether its reflection effect plays, based on
 * tutorial progress, unlocked costumes and the first mystery. Awake caches the components, and
 * Start applies the state once. Other code can call UpdateButton again when any of these
 * conditions change.
 */
using UnityEngine;
using DRAVATRO.UI;
using DRAVATRO;
using CostumeSystem;

public class CostumeButton : MonoBehaviour
{
    //
    // Member variables
    //

    private EventButton m_CostumeButton = null;
    private Animator m_ReflectFX = null;


    private void Awake()
    {
        m_CostumeButton = GetComponent<EventButton>();
        m_ReflectFX = GetComponentInChildren<Animator>();
    }


    private void Start()
    {
        UpdateButton();
    }


    //
    // Public Methods
    //

    public void UpdateButton()
    {
        // In demo mode the button and effect keep whatever state they already have.
        if (!Singleton<ApplicationManager>.Instance.m_Demo)
        {
            // The button is disabled only while all three hold: the costume tutorial is not done,
            // no costume is unlocked, and the first ordered mystery is unsolved.
            m_CostumeButton.disabled = !Singleton<TutorialSystem.TutorialManager>.Instance.IsTutorialCompleted(TutorialSystem.TutorialType.ToCostume) &&
                                       Singleton<CostumeManager>.Instance.GetUnlockedCostumes().Count == 0 &&
                                       !Singleton<MysteryManager>.Instance.OrderedMysteries[0].Solved;

            // The effect shows once the costume tutorial is done or any costume is unlocked.
            // Solving the mystery alone enables the button without the effect.
            m_ReflectFX.gameObject.SetActive(Singleton<TutorialSystem.TutorialManager>.Instance.IsTutorialCompleted(TutorialSystem.TutorialType.ToCostume) ||
                                             Singleton<CostumeManager>.Instance.GetUnlockedCostumes().Count > 0);
        }
    }
}
