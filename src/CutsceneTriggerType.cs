/// <summary>
/// Moments of a minigame that can start a cutscene. Mystery data names them as strings (see
/// CutsceneTriggerEvent.m_Trigger), so members must not be renamed.
/// </summary>
public enum CutsceneTriggerType
{
    MinigameBegins,
    MinigameEnds,
    ClueFound,
    MidGame
}
