/*
 * Chooses which hidden-object prefabs of the current level to instantiate. LoadHiddenObjects reads
 * level, counts and difficulty from the current hidden-objects or flashlight-search minigame data,
 * loads the background and the named prefabs, and shuffles them. PrepareObjects takes the
 * guaranteed ones and sums the appearance rates of the rest, which are then drawn by weight until
 * the show count is met or a pass picks nothing. ClampLoadValues keeps the find count at most the
 * show count and the show count at most what is available.
 */
using System.Collections.Generic;
using UnityEngine;

public class HiddenObjectLoader : ObjectLoader
{
    #region Constants
    #endregion

    #region Editorfields
    [SerializeField][Header("Loader Attributes")]
    public SpriteRenderer m_Background;
    #endregion

    #region DataFields
    [SerializeField]
    private Shader m_HiddenObjectShader;
    private MysteryUtility.eMinigameDifficulty m_CurrentDifficultyLevel;
    /// <summary>
    /// Serialized defaults apply only when no matching minigame data is present; FetchAttributes
    /// overwrites both and ClampLoadValues may lower them.
    /// </summary>
    [SerializeField]
    private int m_NumberOfObjectsToShow = 8;
    [SerializeField]
    private int m_NumberOfObjectsToFind = 6;
	 #endregion

	 #region Properties
	 private List<HiddenObject> m_HiddenObjects = new List<HiddenObject>();

    public int NumberOfObjectsToShow { get { return m_NumberOfObjectsToShow; }}
    public int NumberOfObjectsToFind { get { return m_NumberOfObjectsToFind; }}
    public List<HiddenObject> HiddenObjects { get { return m_HiddenObjects; } }
    public Shader HiddenObjectShader { get { return m_HiddenObjectShader; } }

    // Not the cleanest way to do it but it works for now.
    private string LevelName
    {
        // Level of whichever of the two minigame data types is current, or an empty string for any
        // other.
        get
        {
            if (MysteryManager.Instance.CurrentMystery.CurrentMinigameData is HiddenObjectsMinigameData)
            {
                return ((HiddenObjectsMinigameData)MysteryManager.Instance.CurrentMystery.CurrentMinigameData).Level;
            }
            else if (MysteryManager.Instance.CurrentMystery.CurrentMinigameData is FlashlightSearchMinigameData)
            {
                return ((FlashlightSearchMinigameData)MysteryManager.Instance.CurrentMystery.CurrentMinigameData).Level;
            }
            return string.Empty;
        }
    }
    #endregion

    #region Methods
    #region PublicMethods
    public void LoadBackground()
    {
        // Looks for a BackgroundData prefab under the level folder; when none loads, the
        // background sprite stays as it was.
        string directory = m_ObjectFolderPath + "/Background/BackgroundData";
        GameObject go = null;

        go = this.LoadFromBundle<GameObject>(directory, ".prefab");
        if(go != null)
        {
            HiddenObjectBackgroundData bacgroundData = go.GetComponent<HiddenObjectBackgroundData>();
            m_Background.sprite = bacgroundData.m_BackgroundSprite.Load<Sprite>();
        }
    }

    public List<HiddenObject> LoadHiddenObjects(MysteryUtility.eMinigameDifficulty i_DifficultyLevel)
    {
        FetchAttributes();
        LoadBackground();
        List<HiddenObject> tempObjects = this.LoadObjects<HiddenObject>(ObjectNames, ".prefab");
        
        GenericFunctions.Shuffle(tempObjects);
        List<HiddenObject> newObjectList = new List<HiddenObject>();
        float appearanceMaxValue = 0;
        ClampLoadValues(tempObjects.Count);
        newObjectList = PrepareObjects(ref tempObjects, ref appearanceMaxValue);
        while (newObjectList.Count < m_NumberOfObjectsToShow)
        {
            // Weighted draw: rates 30, 50, 20 at indices 0 to 2 give a total of 100; a roll of 60
            // drops to 40 at index 2 and to -10 at index 1, which is picked, leaving a total of
            // 50.
            float randValue = Random.Range(0, appearanceMaxValue);
            bool objectFoundInIteration = false;
            for (int i = tempObjects.Count - 1; i >= 0; i--)
            {
                randValue -= tempObjects[i].AppearanceRates[m_CurrentDifficultyLevel];
                if (randValue < 0)
                {
                    newObjectList.Add(tempObjects[i]);
                    appearanceMaxValue -= tempObjects[i].AppearanceRates[m_CurrentDifficultyLevel];
                    tempObjects.RemoveAt(i);
                    // With non-negative rates, resetting to the remaining total keeps the rest of
                    // the pass from going below zero, so each pass adds at most one object; in the
                    // example index 0 leaves 20.
                    randValue = appearanceMaxValue;
                    objectFoundInIteration = true;
                }
            }
            // A pass with no pick, such as when every remaining rate is 0, ends the draw with the
            // counts clamped to what was chosen.
            if (!objectFoundInIteration)
            {
                // Temp fix, if there is not enough item with AppearanceRates under 100 this loop will search until infinity to get enough items
                ClampLoadValues(newObjectList.Count);
                return this.InstantiateObjects<HiddenObject>(newObjectList);
            }
        }
        return this.InstantiateObjects<HiddenObject>(newObjectList);
    }
    public void ClampLoadValues(int i_MaxItems)
    {
        // Example: show 8 and find 6 with 5 items available become 5 and 5.
        if (m_NumberOfObjectsToShow > i_MaxItems)
        {
            m_NumberOfObjectsToShow = i_MaxItems;
        }
        if (m_NumberOfObjectsToFind > m_NumberOfObjectsToShow)
        {
            m_NumberOfObjectsToFind = m_NumberOfObjectsToShow;
        }
    }
    #endregion

    #region ProtectedMethods
    protected override void FetchAttributes()
	{
        base.FetchAttributes();
        // With no current mystery, no minigame data or another data type, this override changes
        // nothing beyond the base call.
        if (MysteryManager.Instance.CurrentMystery != null && MysteryManager.Instance.CurrentMystery.CurrentMinigameData != null)
        {
            if (MysteryManager.Instance.CurrentMystery.CurrentMinigameData is HiddenObjectsMinigameData)
            {
                HiddenObjectsMinigameData hiddenData = (HiddenObjectsMinigameData)MysteryManager.Instance.CurrentMystery.CurrentMinigameData;
                ObjectFolderPath = "Assets/Prefabs/HiddenObjects/Levels/" + hiddenData.Level;
                m_NumberOfObjectsToShow = hiddenData.NumberOfHiddenObjectsToShow;
                m_NumberOfObjectsToFind = hiddenData.NumberOfHiddenObjectsToFind;
                m_CurrentDifficultyLevel = hiddenData.Difficulty;
            }
            else if (MysteryManager.Instance.CurrentMystery.CurrentMinigameData is FlashlightSearchMinigameData)
            {
                FlashlightSearchMinigameData flashlightSearchData = (FlashlightSearchMinigameData)MysteryManager.Instance.CurrentMystery.CurrentMinigameData;
                ObjectFolderPath = "Assets/Prefabs/HiddenObjects/Levels/" + flashlightSearchData.Level;
                m_NumberOfObjectsToShow = flashlightSearchData.NumberOfHiddenObjectsToShow;
                m_NumberOfObjectsToFind = flashlightSearchData.NumberOfHiddenObjectsToFind;
                m_CurrentDifficultyLevel = flashlightSearchData.Difficulty;
            }
        }
    }

    protected virtual List<HiddenObject> PrepareObjects(ref List<HiddenObject> i_LoadedObjects, ref float i_AppearanceMaxValue)
    {
        List<HiddenObject> prepared = new List<HiddenObject>();
        // Walks backwards so RemoveAt does not shift entries not yet visited.
        for (int index = i_LoadedObjects.Count - 1; index >= 0; index--)
        {
            HiddenObject loaded = i_LoadedObjects[index];
            // Clues are dropped while a minigame is played at an already completed location.
            if (loaded is ClueHiddenObject && MysteryManager.IsPlayingMinigame && MysteryManager.Instance.CurrentMystery.CurrentLocation.m_Completed)
            {
                i_LoadedObjects.RemoveAt(index);
            }
            else if ((loaded.AppearanceRates[m_CurrentDifficultyLevel] == 100) && prepared.Count < m_NumberOfObjectsToShow || loaded is ClueHiddenObject || loaded is HiddenObjectDecor)
            {
                // Kept when (rate exactly 100 and room left) or clue or decor: clues and decors
                // are kept even past the show count, yet they use up the room left for rate-100
                // objects.
                prepared.Add(loaded);
                i_LoadedObjects.RemoveAt(index);
            }
            else
            {
                // Everything else stays in the list and its rate joins the total the weighted draw
                // rolls against.
                i_AppearanceMaxValue += loaded.AppearanceRates[m_CurrentDifficultyLevel];
            }
        }
        return prepared;
    }

    protected override void GetObjectNames()
    {
        // Outside a minigame m_ObjectNames is left unchanged.
        if (MysteryManager.IsPlayingMinigame)
        {
            GameObject resource = Resources.Load("HiddenObjects/HiddenObjectLevelDataHolder") as GameObject;
            HiddenObjectLevelDataHolder levelDataHolder = resource.GetComponent<HiddenObjectLevelDataHolder>();
            levelDataHolder.ShowLevelNames();
            HiddenObjectLevelDataHolder.HiddenObjectLevelData levelData = levelDataHolder.m_HiddenObjectLevelDatas[LevelName];
            List<string> levelObjectNames = new List<string>();
            for (int levelIndex = 0; levelIndex < levelData.m_HiddenObjectsPaths.Count; levelIndex++)
            {
                // Replace removes every "Assets/Prefabs/" before one is prepended, so each path
                // ends with exactly one, e.g. HiddenObjects/Lamp.prefab becomes
                // Assets/Prefabs/HiddenObjects/Lamp.prefab.
                levelObjectNames.Add("Assets/Prefabs/" + levelData.m_HiddenObjectsPaths[levelIndex].Replace("Assets/Prefabs/", string.Empty));
            }
            m_ObjectNames = levelObjectNames;
        }
    }
    #endregion
    #endregion
}
