/*
 * Loads and spawns the falling ingredients for a sandwich-stacking minigame level. LoadIngredients
 * must run first: it takes level settings from the current mystery's minigame data when that data
 * is present, sets the background sprites from a bundled prefab, loads the ingredient prefabs and
 * moves those carrying an ObstacleIngredient component into a separate list. SpawnIngredient then
 * instantiates from the two lists, counting down an interval to decide when an obstacle appears,
 * and places each new piece above the stack. Update widens the horizontal drop range over time;
 * SpawnIngredient reads that range and clamps it.
 */
using DRAVATRO;
using System.Collections.Generic;
using UnityEngine;

public class SandwichTowerLoader : ObjectLoader
{
    
    [Header("Backgrounds")]
    [SerializeField] public SpriteRenderer m_Background;
    [SerializeField] public SpriteRenderer m_TilingBackground;
    [SerializeField] public SpriteRenderer m_AccessoryBackground;
    /// <summary>
    /// Counts every spawned ingredient for the loader's lifetime, so each new one gets a z slightly
    /// lower than the one before.
    /// </summary>
    int m_NumberOfLoadedIngredients;

    #region Loader Attributes
    [Header("Loader Attributes")]
    private float m_MaxDropZoneWidth = 3.5f;
    [SerializeField] private float m_TimeInSeconds = 30f;
    [SerializeField] private float m_DropZoneWidth = .5f;
    [SerializeField] private float m_DropZoneWidthIncreasePerMinute = 1f;
    public float TimeInSeconds { get { return m_TimeInSeconds; } }
    
    [SerializeField] private float m_TimeBetweenSpawns = 3f;
    public float TimeBetweenSpawns { get { return m_TimeBetweenSpawns; } }

    [SerializeField] private float m_SnapXDistance = 0.5f;
    public float SnapXDistance { get { return m_SnapXDistance; } }

    [SerializeField] private float m_CollapseVelocity = 0.5f;
    public float CollapseVelocity { get { return m_CollapseVelocity; } }
    #endregion

    #region Camera attributes
    [Header("Camera Attributes")]
    [SerializeField]
    [Tooltip("The camera will update each time this number of ingredients is stacked.")]
    [Range(1, 10)] int m_CameraIngredientsStep = 3;
    [SerializeField]
    [Tooltip("When an objective is completed, this factor multiplied with the number of ingredients determine the camera size.")]
    [Range(0.01f, 1)] float m_CameraSizeFactor = .5f;
    [SerializeField]
    [Tooltip("Maximum size of the camera.")]
    [Range(3.84f, 15)] float m_CameraMaxSize = 7;
    [SerializeField]
    [Tooltip("Spped of the moving camera.")]
    [Range(.1f, 10)] float m_CameraSpeed = 1;
    [SerializeField]
    [Tooltip("Factor that affects how much the camera moves up when an objective is completed.")]
    [Range(.5f, 5)] float m_CameraHeightFactor = 1;

    public int CameraIngredientsStep { get { return m_CameraIngredientsStep; } }
    public float CameraSizeFactor { get { return m_CameraSizeFactor; } }
    public float CameraMaxSize { get { return m_CameraMaxSize; } }
    public float CameraSpeed { get { return m_CameraSpeed; } }
    public float CameraHeightFactor { get { return m_CameraHeightFactor; } }
    #endregion

    [Header("Obstacle Attributes")]
    [SerializeField] private int m_ObstacleSpawnIntervalMin = 4;
    [SerializeField] private int m_ObstacleSpawnIntervalMax = 8;
    /// <summary>
    /// Number of spawns left before the next obstacle; integer Random.Range excludes the max, so a
    /// min of 4 and a max of 8 give 4 to 7.
    /// </summary>
    private int m_ObstacleSpawnInterval = 5;
    [SerializeField] private int m_NumberOfIngredientsDestroyedByObstacle = 3;
    

    public int ObstacleSpawnIntervalMin { get { return m_ObstacleSpawnIntervalMin; } }
    public int ObstacleSpawnIntervalMax { get { return m_ObstacleSpawnIntervalMax; } }
    public int NumberOfIngredientsDestroyedByObstacle {  get { return m_NumberOfIngredientsDestroyedByObstacle; } }

    List<Ingredient> m_GoodIngredients = new List<Ingredient>();
    List<Ingredient> m_BadIngredients = new List<Ingredient>();

    private void Update()
    {
        // Turns the per-minute rate into a per-frame step: at 1 per minute, 30 seconds add 0.5.
        // The width is not capped here, only clamped at spawn time.
        m_DropZoneWidth += m_DropZoneWidthIncreasePerMinute * Time.deltaTime * (1f / 60);
    }

    /// <summary>
    /// This method loads ingredients in Game.
    /// </summary>
    public void LoadIngredients()
    {
        FetchAttributes();
        LoadBackground();

        m_GoodIngredients = LoadObjects<Ingredient>(ObjectNames, ".prefab");
        m_ObstacleSpawnInterval = Random.Range(m_ObstacleSpawnIntervalMin, m_ObstacleSpawnIntervalMax);

        // Walks backwards so RemoveAt does not shift indices that are still to be checked.
        for (int i = m_GoodIngredients.Count - 1; i >= 0; i--)
        {
            if(m_GoodIngredients[i].GetComponent<ObstacleIngredient>() != null)
            {
                m_BadIngredients.Add(m_GoodIngredients[i]);
                m_GoodIngredients.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// This method instantiates a new ingredient and moves it to falling position.
    /// </summary>
    /// <param name="i_NumberOfStackedIngredients">Index corresponding to the number of stacked ingredient on the table.</param>
    public Ingredient SpawnIngredient(int i_NumberOfStackedIngredients)
    {
        Ingredient ingredient; 
        // Incremented before placement, so the first spawned ingredient is already offset by 0.01
        // on z.
        m_NumberOfLoadedIngredients++;

        //Spawn pot
        if(--m_ObstacleSpawnInterval == 0)
        {
            // Reached when the countdown hits zero; with an interval of 5, four normal ingredients
            // come first and the fifth call spawns an obstacle. At least one obstacle prefab must
            // be loaded, or the indexing fails.
            int randomIndex = Random.Range(0, m_BadIngredients.Count);
            ingredient = Instantiate(m_BadIngredients[randomIndex]);
            // Restarts the countdown with a fresh random interval.
            m_ObstacleSpawnInterval = Random.Range(m_ObstacleSpawnIntervalMin, m_ObstacleSpawnIntervalMax);
        }

        //Spawn real ingredient
        else
        {
            int randomIndex = Random.Range(0, m_GoodIngredients.Count);
            ingredient = Instantiate(m_GoodIngredients[randomIndex]);
        }

        var randomX = Random.Range(-m_DropZoneWidth, m_DropZoneWidth);
        // The clamp is not symmetric: the left limit is -3.5 and the right is 2.3. With a width of
        // 3, a roll of 2.8 becomes 2.3.
        randomX = Mathf.Clamp(randomX, -m_MaxDropZoneWidth, m_MaxDropZoneWidth - 1.2f);
        // Each spawn sits 0.01 lower on z than the one before, relative to the prefab's own z; the
        // tenth is 0.1 below it.
        var newZ = ingredient.transform.localPosition.z - m_NumberOfLoadedIngredients * 0.01f;
        
        // The spawn height starts at 4 and rises by one ingredient thickness for each stacked
        // piece, so pieces always drop from above the tower.
        ingredient.transform.position = new Vector3(randomX, 4f + SandwichTowerManager.INGREDIENT_THICKNESS * i_NumberOfStackedIngredients, newZ);
        return ingredient;
    }

    public void LoadBackground()
    {
        // Built from the folder path, which FetchAttributes may set to a level folder, so the call
        // order in LoadIngredients matters.
        string backgroundDataObject = m_ObjectFolderPath + "/Background/BackgroundData";

        GameObject go = null;
        go = LoadFromBundle<GameObject>(backgroundDataObject, ".prefab");
        // If the prefab is not found, the sprites already on the renderers are left as they are.
        if (go != null)
        {
            SandwichTowerBackgroundData backgroundData = go.GetComponent<SandwichTowerBackgroundData>();
            m_Background.sprite = backgroundData.m_BackgroundSprite.Load<Sprite>();
            m_TilingBackground.sprite = backgroundData.m_TilingBackgroundSprite.Load<Sprite>();
            m_AccessoryBackground.sprite = backgroundData.m_AccessoryTilingBackgroundSprite.Load<Sprite>();
        }
    }

    protected override void FetchAttributes()
    {
        base.FetchAttributes();

        // Only data of the sandwich type overrides the settings; otherwise the serialized
        // inspector values stay in use.
        if (Singleton<MysteryManager>.Instance.CurrentMystery != null
            && Singleton<MysteryManager>.Instance.CurrentMystery.CurrentMinigameData != null
            && Singleton<MysteryManager>.Instance.CurrentMystery.CurrentMinigameData is SandwichTowerMinigameData)
        {
            var data = (SandwichTowerMinigameData)Singleton<MysteryManager>.Instance.CurrentMystery.CurrentMinigameData;

            ObjectFolderPath = "Assets/Prefabs/SandwichTower/Levels/" + data.Level;
            m_TimeInSeconds = data.Time;
            m_TimeBetweenSpawns = data.TimeBetweenSpawns;
            m_SnapXDistance = data.SnapXDistance;
            m_CollapseVelocity = data.CollapseVelocity;
            m_ObstacleSpawnIntervalMin = data.ObstacleSpawnIntervalMin;
            m_ObstacleSpawnIntervalMax = data.ObstacleSpawnIntervalMax;
            m_NumberOfIngredientsDestroyedByObstacle = data.NumberOfIngredientsDestroyedByObstacle;

            // Resets the width to the level's base value, which Update then grows from.
            m_DropZoneWidth = data.DropZoneWidth;
            m_DropZoneWidthIncreasePerMinute = data.DropZoneWidthIncreasePerMinute;
        }
    }
}
