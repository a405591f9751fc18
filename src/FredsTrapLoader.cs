/*
 * Loads a trap minigame level. LoadTrapObjects takes the level folder from the current mystery's
 * TrapMinigameData, loads the background sprite from that folder's bundle, and creates a
 * BlueprintObject for each listed prefab path. FadeBackground starts a per-frame darkening of the
 * background down to a gray floor.
 */
using System.Collections.Generic;
using UnityEngine;

public class FredsTrapLoader : ObjectLoader
{
	private const float FADE_OVER_SECONDS = 1.5f;
	private const float MAX_FADE_VALUE = 0.3f;

	[InspectorButton("OnClearReferences", ButtonWidth = 200)]
	[Header("Clear all scene references. Do this before building.")]
	public bool m_ClearSceneReferences;

	[Header("Loader Attributes")]
	[SerializeField] public SpriteRenderer m_Background;
	private bool m_IsFadingBackground = false;

	private List<BlueprintObject> m_TrapObjects = new List<BlueprintObject>();

	public List<BlueprintObject> TrapObjects
	{
		get { return m_TrapObjects; }
	}

	/// <summary>
	/// Empty when no mystery is active; otherwise the current minigame data is cast to
	/// TrapMinigameData.
	/// </summary>
	private string LevelName
	{
		get
		{
			return DRAVATRO.Singleton<MysteryManager>.Instance.CurrentMystery != null ?
				((TrapMinigameData)DRAVATRO.Singleton<MysteryManager>.Instance.CurrentMystery.CurrentMinigameData).Level :
				string.Empty;
		}
	}

	void Update()
	{
		if (m_IsFadingBackground)
		{
			// The red channel serves as the current gray level, dropping by 1/1.5 per second; from
			// 1 it reaches the 0.3 floor after 1.05 s and stays there.
			float alpha = m_Background.color.r - Time.deltaTime / FADE_OVER_SECONDS;
			alpha = Mathf.Max(alpha, MAX_FADE_VALUE);
			m_Background.color = new Color(alpha, alpha, alpha, 1f);
		}
	}

	public void LoadBackground()
	{
		string backgroundBundlePath = m_ObjectFolderPath + "/Background/BackgroundData";
		GameObject backgroundData = null;

		backgroundData = LoadFromBundle<GameObject>(backgroundBundlePath, ".prefab");

		if (backgroundData != null)
		{
			var hiddenObjectBackgroundData = backgroundData.GetComponent<HiddenObjectBackgroundData>();
			m_Background.sprite = hiddenObjectBackgroundData.m_BackgroundSprite.Load<Sprite>();
		}
	}

	public List<BlueprintObject> LoadTrapObjects()
	{
		// FetchAttributes must run first, since LoadBackground builds its path from the folder it
		// sets.
		FetchAttributes();
		LoadBackground();
		return CreateObjects<BlueprintObject>(ObjectNames);
	}

	public void FadeBackground()
	{
		m_IsFadingBackground = true;
	}

	protected override void FetchAttributes()
	{
		base.FetchAttributes();

		if (DRAVATRO.Singleton<MysteryManager>.Instance.CurrentMystery != null &&
			DRAVATRO.Singleton<MysteryManager>.Instance.CurrentMystery.CurrentMinigameData != null &&
			DRAVATRO.Singleton<MysteryManager>.Instance.CurrentMystery.CurrentMinigameData is TrapMinigameData)
		{
			var data = (TrapMinigameData)DRAVATRO.Singleton<MysteryManager>.Instance.CurrentMystery.CurrentMinigameData;
			ObjectFolderPath = "Assets/Prefabs/FredsTrap/Levels/" + data.Level;
		}
	}

	protected override void GetObjectNames()
	{
		if (MysteryManager.IsPlayingMinigame)
		{
			// Level entries are looked up by LevelName in the holder loaded from Resources.
			var holder = Resources.Load("HiddenObjects/HiddenObjectLevelDataHolder") as GameObject;
			var holderScript = holder.GetComponent<HiddenObjectLevelDataHolder>();
			holderScript.ShowLevelNames();

			var objectNamesHolder = holderScript.m_HiddenObjectLevelDatas[LevelName];

			List<string> objectList = new List<string>();

			for (int i = 0; i < objectNamesHolder.m_HiddenObjectsPaths.Count; i++)
			{
				// Paths are normalized to start with "Assets/Prefabs/" exactly once:
				// "Assets/Prefabs/X/Y" and "X/Y" both become "Assets/Prefabs/X/Y".
				objectList.Add("Assets/Prefabs/" + objectNamesHolder.m_HiddenObjectsPaths[i].Replace("Assets/Prefabs/", string.Empty));
			}

			m_ObjectNames = objectList;
		}
	}
}
