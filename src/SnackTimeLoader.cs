/*
 * Loads one snack-time level's settings, background sprite and snack prefabs, and returns the
 * instantiated snacks. LoadSnacks calls FetchAttributes first, which overwrites the inspector
 * defaults with the current mystery's minigame data and sets the object folder that the later
 * loads read from. GetObjectNames builds the prefab path list from a level data holder indexed by
 * level name, only while a minigame is playing. The public properties expose the settings, with
 * belt speed, acceleration and snack spacing divided by 100.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SnackTimeLoader : ObjectLoader
{
	[SerializeField] private SpriteRenderer m_Background;

	[Header ("Loader Attributes")]
	[SerializeField] private float m_ConveyorBeltSpeed = 50.0f;
	[SerializeField] private float m_ConveyorBeltAccelerationPerMinute = 30.0f;

	[SerializeField] private float m_DistanceBetweenSnacks = 100.0f;
	[SerializeField] private float m_TimeInSeconds = 30.0f;
	[SerializeField] private float m_DragDistanceToRemove = 1.0f;
	[SerializeField] private int m_NumberOfSnacksToEat = 20;
	[SerializeField] private int m_NumberOfGoodSnacks = 14;

	[Range(0.0f, 1.0f)]
	[SerializeField] private float m_BoxedGoodSnacksRatio = 0.5f;

	[SerializeField] private int m_NumberOfBadSnacks = 6;

	[SerializeField, Range(0.0f, 1.0f)]
	private float m_BoxedBadSnacksRatio = 0.5f;

	[SerializeField] private int m_NumberOfMissesAllowed = 3;
	[SerializeField] private float m_SecondsLossPerBadSnack = 1.0f;

	/// <summary>
	/// A stored value of 50 is returned as 0.5.
	/// </summary>
	public float ConveyorBeltSpeed { get { return m_ConveyorBeltSpeed / 100.0f; } }
	public float ConveyorBeltAccelerationPerMinute { get { return m_ConveyorBeltAccelerationPerMinute / 100.0f; } }
	public float DistanceBetweenSnacks { get { return m_DistanceBetweenSnacks / 100.0f; } }
	public float TimeInSeconds { get { return m_TimeInSeconds; } }
	public float DragDistanceToRemove { get { return m_DragDistanceToRemove; } }
	public int NumberOfSnacksToEat { get { return m_NumberOfSnacksToEat; } }
	public int NumberOfGoodSnacks { get { return m_NumberOfGoodSnacks; } }
	public float BoxedGoodSnacksRatio { get { return m_BoxedGoodSnacksRatio; } }
	public int NumberOfBadSnacks { get { return m_NumberOfBadSnacks; } }
	public float BoxedBadSnacksRatio { get { return m_BoxedBadSnacksRatio; } }
	public int NumberOfMissesAllowed { get { return m_NumberOfMissesAllowed; } }
	public float SecondsLossPerBadSnack { get { return m_SecondsLossPerBadSnack; } }

    private string LevelName
    {
        get
        {
            // Returns the empty string when there is no current mystery. The cast throws if the
            // minigame data is of another type.
            if (DRAVATRO.Singleton<MysteryManager>.Instance.CurrentMystery != null)
                return ((SnackTimeMinigameData)DRAVATRO.Singleton<MysteryManager>.Instance.CurrentMystery.CurrentMinigameData).Level;
            return string.Empty;
		}
	}

	public List<Snack> LoadSnacks()
	{
		// This must run first, because it sets the folder path that the background and prefab
		// loads use.
		FetchAttributes();

		LoadBackground();

		//Loadin the snacks
		List<Snack> loadedObjects = LoadObjects<Snack>(ObjectNames, ".prefab");

		//Instantiating the snacks
		return InstantiateObjects<Snack>(loadedObjects);
	}

	public void LoadBackground()
	{
		// Looks for the background prefab at a fixed subpath of the level folder. If it is
		// missing, the sprite stays unchanged.
		string backgroundDataPath = m_ObjectFolderPath + "/Background/BackgroundData";
		GameObject backgroundDataPrefab = null;
		backgroundDataPrefab = LoadFromBundle<GameObject>(backgroundDataPath, ".prefab");

		if (backgroundDataPrefab != null)
		{
			// Assumes the background prefab carries a HiddenObjectBackgroundData component.
			HiddenObjectBackgroundData backgroundData = backgroundDataPrefab.GetComponent<HiddenObjectBackgroundData>();
			m_Background.sprite = backgroundData.m_BackgroundSprite.Load<Sprite>();
		}
	}

	override protected void FetchAttributes()
	{
		// The base call runs first so the minigame data below overrides whatever it sets.
		base.FetchAttributes();

		// All three checks guard the cast. Without matching data, the inspector values stay in
		// use. The good and bad snack counts and the misses allowed are never taken from the data.
		if (DRAVATRO.Singleton<MysteryManager>.Instance.CurrentMystery != null && DRAVATRO.Singleton<MysteryManager>.Instance.CurrentMystery.CurrentMinigameData != null &&
			DRAVATRO.Singleton<MysteryManager>.Instance.CurrentMystery.CurrentMinigameData is SnackTimeMinigameData)
		{
			SnackTimeMinigameData snackTimeMinigameData = (SnackTimeMinigameData)DRAVATRO.Singleton<MysteryManager>.Instance.CurrentMystery.CurrentMinigameData;
			ObjectFolderPath = "Assets/Prefabs/SnackTime/Levels/" + snackTimeMinigameData.Level;

			m_ConveyorBeltSpeed = snackTimeMinigameData.ConveyorBeltSpeed;
			m_ConveyorBeltAccelerationPerMinute = snackTimeMinigameData.ConveyorBeltAcceleration;
			m_TimeInSeconds = snackTimeMinigameData.NumberOfSecondsOnTimer;
			m_DragDistanceToRemove = snackTimeMinigameData.DragDistanceToRemove;
			m_DistanceBetweenSnacks = snackTimeMinigameData.DistanceBetweenSnacks;
			m_NumberOfSnacksToEat = snackTimeMinigameData.NumberOfSnacksToEat;
			m_SecondsLossPerBadSnack = snackTimeMinigameData.SecondsLossPerBadSnack;

			// Both boxed ratios are forced to zero when the data disables boxes or the
			// dangerous-item tutorial isn't completed yet.
			if (snackTimeMinigameData.NoBoxes || !DRAVATRO.Singleton<TutorialSystem.TutorialManager>.Instance.IsTutorialCompleted(TutorialSystem.TutorialType.SnackTimeDangerousItem))
			{
				m_BoxedBadSnacksRatio = 0.0f;
				m_BoxedGoodSnacksRatio = 0.0f;
			}
		}
	}

	override protected void GetObjectNames()
	{
		if (MysteryManager.IsPlayingMinigame)
		{
			GameObject levelDataHolderPrefab = Resources.Load("HiddenObjects/HiddenObjectLevelDataHolder") as GameObject;
			HiddenObjectLevelDataHolder levelDataHolder = levelDataHolderPrefab.GetComponent<HiddenObjectLevelDataHolder>();
			levelDataHolder.ShowLevelNames();
			HiddenObjectLevelDataHolder.HiddenObjectLevelData levelData = levelDataHolder.m_HiddenObjectLevelDatas[LevelName];
			List<string> fetchedObjectNames = new List<string>();

			for (int i = 0; i < levelData.m_HiddenObjectsPaths.Count; i++)
			{
				// Removing every "Assets/Prefabs/" and then prepending it once normalises both
				// forms, so "Assets/Prefabs/X" and "X" both become "Assets/Prefabs/X".
				fetchedObjectNames.Add("Assets/Prefabs/" + levelData.m_HiddenObjectsPaths[i].Replace("Assets/Prefabs/", string.Empty));
			}

			// The list is replaced only while a minigame is playing. Otherwise the existing names
			// are kept.
			m_ObjectNames = fetchedObjectNames;
		}
	}
}
