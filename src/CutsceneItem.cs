using DRAVATRO;

/// <summary>
/// Class to animate an item
/// </summary>
public class CutsceneItem : CutsceneAnimatedElement
{
    /// <summary>
    /// Hidden from the inspector, so the name is set from code rather than in the editor.
    /// </summary>
    [UnityEngine.HideInInspector]
    public string ItemName = string.Empty;
}
