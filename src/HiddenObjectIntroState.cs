/*
 * Intro state runs a chain of callbacks instead of per-frame work. Once the loading window is
 * done, it plays the minigame-begins cutscene and then the HUD bonus effect sequence. Only then
 * does it set window input, switch to the play state and show the characters.
 */
using UnityEngine;
using DRAVATRO;
using RenneVan;

/// <summary>
/// Class containing methods used for executing actions in the Intro state.
/// </summary>
public class HiddenObjectIntroState : HiddenObjectGameState
{
    private HiddenObjectManager m_HiddenObjectManager;
    
    public override void OnEnter(HiddenObjectManager i_HiddenObjectManager)
    {
        m_HiddenObjectManager = i_HiddenObjectManager;
        LoadingWindow.WaitForLoad(StartCutscene);
    }

    public override void OnExecute()
    {
    }

    public override void OnExit()
    {
    }

    private void StartCutscene()
    {
        m_HiddenObjectManager.TriggerCutscene(CutsceneTriggerType.MinigameBegins, OnCutsceneCompleted);
    }

    private void OnCutsceneCompleted()
    {
        // Unhooks itself from the cutscene manager's completion event so that a later cutscene
        // does not rerun this chain.
        Singleton<CutsceneSystem.CutsceneManager>.Instance.OnCutsceneComplete -= OnCutsceneCompleted;
        m_HiddenObjectManager.HUD.StartBonusFxSequence(OnBonusSequenceDone);
    }

    private void OnBonusSequenceDone()
    {
        Singleton<WindowManager>.Instance.ActivateInput(false);
        m_HiddenObjectManager.ChangeState(new HiddenObjectPlayState());
        m_HiddenObjectManager.ShowCharacters();
    }
}
