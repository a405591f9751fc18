/*
 * Loads the battery prefabs for the current flashlight level and returns them instantiated in
 * random order. FetchAttributes points the folder path at the level's Batteries folder. During a
 * minigame, GetObjectNames replaces the name list with the battery paths stored for the level in
 * the HiddenObjectLevelDataHolder resource. LoadBatteries loads those prefabs through the
 * ObjectLoader base, shuffles them and instantiates them.
 */
using UnityEngine;
using System.Collections.Generic;
using DRAVATRO;

public class BatteryLoader : ObjectLoader
{
    [SerializeField] private Shader m_HiddenObjectShader;

    [Header("Loader Attributes")]
    [SerializeField] private int m_NumberOfBatteriesToShow = 8;

    private List<Battery> m_Batteries = new List<Battery>();

    public int NumberOfObjectsToShow
    {
        get { return m_NumberOfBatteriesToShow; }
    }

    public List<Battery> Batteries
    {
        get
        {
            return m_Batteries;
        }
    }

    private string LevelName
    {
        get
        {
            // Empty when no mystery is running; otherwise the current minigame data is cast to
            // FlashlightSearchMinigameData to read its level.
            return MysteryManager.Instance.CurrentMystery != null ? ((FlashlightSearchMinigameData) MysteryManager.Instance.CurrentMystery.CurrentMinigameData).Level : string.Empty;
        }
    }

    private void LoadShaders()
    {
    }

    /// <summary>
    /// Load and setup all the objects from the source folder
    /// </summary>
    /// <returns></returns>
    public List<Battery> LoadBatteries()
    {
        FetchAttributes();
        foreach (var objectName in ObjectNames)
        {
            Debug.Log(objectName);
        }

        var loadedObjectList = this.LoadObjects<Battery>(ObjectNames, ".prefab");
        var randomObjectList = new List<Battery>();

        // Draws a random remaining prefab and removes it, repeating until the source list is
        // empty, which gives a random permutation. With A, B, C, the first draw might take index 1
        // (B) and leave A, C for the next draw.
        for (int i = 0; i < loadedObjectList.Count;)
        {
            if (i >= loadedObjectList.Count)
            {
                break;
            }

            var targetObjectIndex = Random.Range(0, loadedObjectList.Count);
            randomObjectList.Add(loadedObjectList[targetObjectIndex]);
            loadedObjectList.RemoveAt(targetObjectIndex);
        }

        return this.InstantiateObjects(randomObjectList);
    }

    protected override void FetchAttributes()
    {
        base.FetchAttributes();

        if (MysteryManager.Instance.CurrentMystery != null &&
            MysteryManager.Instance.CurrentMystery.CurrentMinigameData != null &&
            MysteryManager.Instance.CurrentMystery.CurrentMinigameData is FlashlightSearchMinigameData)
        {
            FlashlightSearchMinigameData minigameData = (FlashlightSearchMinigameData)MysteryManager.Instance.CurrentMystery.CurrentMinigameData;
            // Only applied when the current minigame data is flashlight search data; otherwise the
            // base folder path stands.
            ObjectFolderPath = "Assets/Prefabs/HiddenObjects/Levels/" + minigameData.Level + "/Batteries";
        }
    }

    protected override void GetObjectNames()
    {
        // Outside a minigame, m_ObjectNames is left as it was.
        if (MysteryManager.IsPlayingMinigame)
        {
            var toLoad = Resources.Load("HiddenObjects/HiddenObjectLevelDataHolder") as GameObject;
            var hiddenObjectLevelDataHolder = toLoad.GetComponent<HiddenObjectLevelDataHolder>();
            hiddenObjectLevelDataHolder.ShowLevelNames();
            var hiddenObjectLevelDataHolderDescription = hiddenObjectLevelDataHolder.m_HiddenObjectLevelDatas[LevelName];
            var loadedObjectList = new List<string>();

            // Removing every "Assets/Prefabs/" and then prefixing it once gives the same path
            // whether or not the stored path had the prefix. Both "HiddenObjects/B1.prefab" and
            // "Assets/Prefabs/HiddenObjects/B1.prefab" become
            // "Assets/Prefabs/HiddenObjects/B1.prefab".
            for (var i = 0; i < hiddenObjectLevelDataHolderDescription.m_BatteryPaths.Count; i++)
            {
                loadedObjectList.Add("Assets/Prefabs/" +
                                     hiddenObjectLevelDataHolderDescription.m_BatteryPaths[i]
                                         .Replace("Assets/Prefabs/", string.Empty));
            }

            m_ObjectNames = loadedObjectList;
        }
    }
}
