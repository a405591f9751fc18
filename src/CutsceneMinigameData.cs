/*
 * Minigame data that names a cutscene asset and an optional polaroid image, routes to the
 * CutscenePlayer scene and supplies a two-value child layout rect.
 */
using UnityEngine;

public class CutsceneMinigameData : MinigameData
{
    [SerializeField]
    [File("Assets\\Prefabs\\Cutscenes\\", "asset", false, "_")]
    public string m_CutsceneName;

    [SerializeField]
    [File("Assets\\Prefabs\\Mysteries\\Polaroids\\", "png", false, "¬")]
    public string m_PolaroidName = string.Empty;

    public override DRAVATRO.SceneID.ID GetSceneID()
    {
        return DRAVATRO.SceneID.ID.CutscenePlayer;
    }

    protected override float[] GetChildLayoutRect()
    {
        return new float[] { 0.1f, 0.1f };
    }
}
