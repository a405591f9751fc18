/*
 * Base ScriptableObject for minigame settings; subclasses override the scene ID and child layout
 * rect, which GetLayoutRect forwards.
 */
using UnityEngine;

[System.Serializable]
public class MinigameData : ScriptableObject
{
    public virtual float[] GetLayoutRect()
    {
        return GetChildLayoutRect();
    }

    public virtual DRAVATRO.SceneID.ID GetSceneID()
    {
        return DRAVATRO.SceneID.ID.None;
    }

    protected virtual float[] GetChildLayoutRect()
    {
        return new float[] {};
    }
}
