/*
 * Drives the mystery-selection screen, which shows one mystery at a time from MysteryManager's
 * ordered list and lets the player move between them with buttons or swipes. Start plays the menu
 * audio, subscribes to events and starts a cellphone cutscene. When that cutscene completes,
 * ReadyCustomSequence runs the unlock check, which may play a solve-and-advance sequence. All
 * panel widgets are rebuilt by UpdateMysteryPanel from the shared m_CurrentMysteryIndex. Play
 * either goes straight to PreloadBundles or first shows an update popup; accepting the preload
 * leads to DownloadBundles, which closes this window and passes bundle details to the loading
 * windows through their static fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CutsceneSystem;
using DRAVATRO;
using DRAVATRO.Audio;
using DRAVATRO.UI;
using RenneVan;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using ID = DRAVATRO.WindowID.ID;
using ApplicationSetting = DRAVATRO.ApplicationSetting;

public class MysterySelectorWindow : BaseWindow
{
	/// <summary>
	/// Seconds between idle voice lines. m_TimeUntilVO starts at the same value, so the first line
	/// plays 15 s after updates begin.
	/// </summary>
	private const float TIME_BETWEEN_VOS = 15f;

	[SerializeField]
	private SpriteRenderer m_Background;

	[SerializeField]
	private ResourcesAsset m_BackgroundSprite;

	[SerializeField]
	private TextMeshProUGUI m_MysteryTitleLabel;

	[SerializeField]
	private TextMeshProUGUI m_ViewsLabel;

	[SerializeField]
	private EventButton m_NextButton;

	[SerializeField]
	private EventButton m_PreviousButton;

	[SerializeField]
	private TextMeshProUGUI m_StarsLabel;

	[SerializeField]
	private TextMeshProUGUI m_DownloadNowLabel;

	[SerializeField]
	private Image m_StarImage;

	[SerializeField]
	private TextMeshProUGUI m_MoreToComeLabel;

	[SerializeField]
	private GameObject m_PlayButton;

	[SerializeField]
	private GameObject m_DownloadButton;

	[SerializeField]
	private Animator m_LockAnim;

	[SerializeField]
	private Image m_CellBG;

	[SerializeField]
	private GameObject m_PreviewMarker;

	[SerializeField]
	private Image m_MysterySolvedImg;

	[SerializeField]
	private Sprite m_MysterySolved_Check;

	[SerializeField]
	private Sprite m_MysterySolved_Uncheck;

	[SerializeField]
	private Sprite m_MoreToComeSprite;

	[SerializeField]
	private Animator m_CellphoneAnim;

	[SerializeField]
	private Material[] m_TitleMats;

	[SerializeField]
	private FingerInput m_SwipeCollider;

	[SerializeField]
	private EventButton m_BackButton;

	[SerializeField]
	private Animator m_ScreenSwipeFxAnimator;

	[SerializeField]
	private Animator m_BonanzaCoinIconAnimator;

	/// <summary>
	/// Assigned once in Start from MysteryManager.OrderedMysteries. Every index in this class
	/// points into this list.
	/// </summary>
	private List<Mystery> m_Mysteries;

	/// <summary>
	/// -1 means no mystery is chosen yet. Values 0 to Count-1 show a mystery, and Count shows the
	/// "more to come" panel, because NextMysterySequence can step one past the last entry.
	/// </summary>
	private int m_CurrentMysteryIndex = -1;

	/// <summary>
	/// Set when a swipe triggers navigation and cleared on pointer up, so one drag moves at most
	/// one mystery.
	/// </summary>
	private bool m_HasSwiped;

	private float m_TimeUntilVO = 15f;

	/// <summary>
	/// m_Mysteries must be assigned before PlayShowCellphoneCutscene, which scans it. When a
	/// mystery is still current, the panel jumps to it and that mystery is stopped. Otherwise
	/// NextMystery moves the index from -1 to 0 and shows the panel after the 0.25 s swipe delay.
	/// </summary>
	private void Start()
	{
		if (!Singleton<AudioManager>.Instance.IsPlaying(AudioID_Global.amb_hub_mystery_selector))
		{
			Singleton<AudioManager>.Instance.Play(AudioID_Global.amb_hub_mystery_selector, null);
		}
		if (!Singleton<AudioManager>.Instance.IsPlaying(AudioID_Global.mus_menu))
		{
			Singleton<AudioManager>.Instance.Play(AudioID_Global.mus_menu, null);
			// The location-selector track is stopped only when menu music was not already running.
			Singleton<AudioManager>.Instance.Stop(AudioID_Global.mus_locationselector);
		}
		Singleton<MysteryManager>.Instance.OnMysteryUnlocked += OnMystery_Unlocked;
		m_Mysteries = Singleton<MysteryManager>.Instance.OrderedMysteries;
		PlayShowCellphoneCutscene();
		m_NextButton.disabled = true;
		m_PreviousButton.disabled = true;
		if (Singleton<MysteryManager>.Instance.CurrentMystery != null)
		{
			GoToMystery(m_Mysteries.IndexOf(Singleton<MysteryManager>.Instance.CurrentMystery));
			Singleton<MysteryManager>.Instance.StopCurrentMystery();
		}
		else if (m_Mysteries.Count > 0)
		{
			NextMystery();
		}
		m_Background.sprite = m_BackgroundSprite.Load<Sprite>();
		m_Background.size = new Vector2(13.66f, 7.68f);
		Singleton<LocalizationManager>.Instance.OnLanguageChange += UpdateMysteryPanel;
		m_SwipeCollider.Swipe_Evt += OnPointer_Swipe;
		m_SwipeCollider.Up_Evt += OnPointer_Up;
		m_BackButton.gameObject.SetActive(value: false);
		Singleton<MysteryManager>.Instance.CheckForMysteryUnlock();
	}

	protected override void Update()
	{
		base.Update();
		m_TimeUntilVO -= Time.deltaTime;
		// On expiry the countdown resets to the full interval instead of adding it, so any time
		// that overshot zero is dropped.
		if (m_TimeUntilVO < 0f)
		{
			m_TimeUntilVO = TIME_BETWEEN_VOS;
			Singleton<VOManager>.Instance.Play(AudioID_Global.vo_daphne_mysteryselector_idle, VOManager.PlayMode.Ignorable);
		}
	}

	private void OnDestroy()
	{
		// Unsubscribes only from managers that still exist while this window is being destroyed.
		if (Singleton<MysteryManager>.Exists())
		{
			Singleton<MysteryManager>.Instance.OnMysteryUnlocked -= OnMystery_Unlocked;
		}
		if (Singleton<LocalizationManager>.Exists())
		{
			Singleton<LocalizationManager>.Instance.OnLanguageChange -= UpdateMysteryPanel;
		}
	}

	/// <summary>
	/// Rebuilds every widget from m_CurrentMysteryIndex. It is also subscribed to language changes,
	/// so localized strings are fetched again.
	/// </summary>
	private void UpdateMysteryPanel()
	{
		if (m_CurrentMysteryIndex < m_Mysteries.Count && m_CurrentMysteryIndex >= 0)
		{
			Mystery mystery = m_Mysteries[m_CurrentMysteryIndex];
			// Titles and cell backgrounds are keyed by 1-based position. For example, index 2 uses
			// "id_TITLE_3" and MysterySelectorCellBG_3.
			m_MysteryTitleLabel.text = Singleton<LocalizationManager>.Instance.GetString("id_TITLE_" + (m_CurrentMysteryIndex + 1));
			// Falls back to the first material when the index is past the array's end. With 3
			// materials, index 4 uses material 0.
			m_MysteryTitleLabel.fontMaterial = m_TitleMats[((m_CurrentMysteryIndex <= m_TitleMats.Length - 1) ? m_CurrentMysteryIndex : 0)];
			m_ViewsLabel.text = Singleton<LocalizationManager>.Instance.GetString("id_TITLE_Followers").Replace("{0}", mystery.AmountOfFollowers.ToString());
			m_CellBG.sprite = LoadSprite("Assets/Art/Textures/Menus/MysterySelectorCellBG_" + (m_CurrentMysteryIndex + 1));
			m_NextButton.disabled = m_CurrentMysteryIndex >= m_Mysteries.Count;
			m_PreviousButton.disabled = m_CurrentMysteryIndex == 0;
			// For an unlocked mystery, Play and Download are mutually exclusive. Both are hidden
			// when it is locked.
			m_PlayButton.SetActive(!m_Mysteries[m_CurrentMysteryIndex].Locked && !IsMysteryRequiresDownload(m_CurrentMysteryIndex));
			m_DownloadButton.SetActive(IsMysteryRequiresDownload(m_CurrentMysteryIndex) && !m_Mysteries[m_CurrentMysteryIndex].Locked);
			m_LockAnim.gameObject.SetActive(m_Mysteries[m_CurrentMysteryIndex].Locked);
			m_MysterySolvedImg.sprite = (m_Mysteries[m_CurrentMysteryIndex].Solved ? m_MysterySolved_Check : m_MysterySolved_Uncheck);
			m_StarsLabel.text = mystery.EarnedStars + "/" + mystery.TotalStars;
			m_StarsLabel.gameObject.SetActive(!IsMysteryRequiresDownload(m_CurrentMysteryIndex));
			m_DownloadNowLabel.gameObject.SetActive(IsMysteryRequiresDownload(m_CurrentMysteryIndex) && !m_Mysteries[m_CurrentMysteryIndex].Locked);
			m_StarImage.gameObject.SetActive(!IsMysteryRequiresDownload(m_CurrentMysteryIndex));
			m_MoreToComeLabel.gameObject.SetActive(value: false);
			m_BonanzaCoinIconAnimator.gameObject.SetActive(CostumeBonanzaManager.IsDuringBonanzaEvent() && !Singleton<MysteryManager>.Instance.GetMysteryInfo(mystery).m_IsShortMystery && !mystery.AllBonanzaCoinsCollected);
			m_MysterySolvedImg.gameObject.SetActive(!mystery.IsPreviewMystery && m_Mysteries[m_CurrentMysteryIndex].Downloaded);
			m_PreviewMarker.SetActive(mystery.IsPreviewMystery);
		}
		else
		{
			// Any index out of range, including Count after stepping past the last mystery, shows
			// the "more to come" state with only Previous enabled.
			m_MysteryTitleLabel.text = string.Empty;
			m_ViewsLabel.text = string.Empty;
			m_CellBG.sprite = m_MoreToComeSprite;
			m_NextButton.disabled = true;
			m_PreviousButton.disabled = false;
			m_StarsLabel.text = string.Empty;
			m_PlayButton.SetActive(value: false);
			m_DownloadButton.SetActive(value: false);
			m_LockAnim.gameObject.SetActive(value: false);
			m_MysterySolvedImg.gameObject.SetActive(value: false);
			m_StarImage.gameObject.SetActive(value: false);
			m_DownloadNowLabel.gameObject.SetActive(value: false);
			m_MoreToComeLabel.gameObject.SetActive(value: true);
			m_PreviewMarker.SetActive(value: false);
			m_BonanzaCoinIconAnimator.gameObject.SetActive(value: false);
		}
	}

	private void NextMystery()
	{
		StartCoroutine(NextMysterySequence());
	}

	private IEnumerator NextMysterySequence()
	{
		// The bounds check comes before the increment, so the index can reach Count but no higher.
		// Code up to the first yield runs inside StartCoroutine, so the index changes at once,
		// while the panel refreshes 0.25 s later.
		if (m_CurrentMysteryIndex < m_Mysteries.Count)
		{
			m_CurrentMysteryIndex++;
			m_ScreenSwipeFxAnimator.SetTrigger("Right");
			yield return new WaitForSeconds(0.25f);
			UpdateMysteryPanel();
		}
	}

	private void PreviousMystery()
	{
		StartCoroutine(PreviousMysterySequence());
	}

	private IEnumerator PreviousMysterySequence()
	{
		// Stops at 0. Unlike the forward direction, there is no out-of-range state below the list.
		if (m_CurrentMysteryIndex > 0)
		{
			m_CurrentMysteryIndex--;
			m_ScreenSwipeFxAnimator.SetTrigger("Left");
			yield return new WaitForSeconds(0.25f);
			UpdateMysteryPanel();
		}
	}

	private void GoToMystery(int i_Index)
	{
		// No bounds check is done. An index of -1, which IndexOf returns for an item not in the
		// list, falls into the "more to come" branch of UpdateMysteryPanel.
		m_CurrentMysteryIndex = i_Index;
		UpdateMysteryPanel();
	}

	private bool IsMysteryRequiresDownload(int i_MysteryIndex)
	{
		// Returns true unless the mystery is both downloaded and up to date. A downloaded but
		// outdated mystery counts as needing a download.
		return !(m_Mysteries[i_MysteryIndex].Downloaded && m_Mysteries[i_MysteryIndex].UpToDate);
	}

	public override bool OnBackButton()
	{
		// The hardware back key behaves like the on-screen back button and is always reported as
		// handled.
		OnClick_Back();
		return true;
	}

	protected override void WindowOpened()
	{
		base.WindowOpened();
		m_BackButton.gameObject.SetActive(value: false);
	}

	protected Sprite LoadSprite(string path)
	{
		// Callers pass the path without its extension, and ".png" is appended. The sprite is
		// loaded from the "generic" bundle.
		return Singleton<AssetbundleManager>.Instance.GetAssetBundle("generic").LoadAsset<Sprite>(path + ".png");
	}

	public void OnClick_Back()
	{
		// Ignored while the cutscene window is active.
		if (!Singleton<WindowManager>.Instance.ActiveWindows.Contains(ID.CutsceneWindow))
		{
			// LoadingWindow reads these static fields, so they must be set before the window is
			// added.
			LoadingWindow.m_ToRemove = ID.MysterySelectorWindow;
			LoadingWindow.m_NextWindow = ID.MysteryVanWindow;
			Singleton<WindowManager>.Instance.AddWindow(ID.LoadingWindow, null);
		}
	}

	public void OnClick_Settings()
	{
		Singleton<WindowManager>.Instance.AddWindow(ID.SettingsPopup, null);
	}

	public void OnClick_Play()
	{
		// An up-to-date mystery preloads at once. Otherwise CheckConnection gets two callbacks:
		// the first shows the update popup chained to PreloadBundles through callbackEnd, and the
		// second shows the popup with no follow-up.
		if (!m_Mysteries[m_CurrentMysteryIndex].Locked)
		{
			if (m_Mysteries[m_CurrentMysteryIndex].UpToDate)
			{
				PreloadBundles();
				return;
			}

			Singleton<AssetbundleManager>.Instance.CheckConnection(delegate
			{
				ShowUpdateRequiredPopup(PreloadBundles);
			}, delegate
			{
				ShowUpdateRequiredPopup(null);
			});
		}
		else
		{
			Singleton<AudioManager>.Instance.Play(AudioID_Global.ui_item_locked, null);
		}
	}

	private void ShowUpdateRequiredPopup(MessagePopup.m_CallbackEnd i_CallbackEnd)
	{
		// The popup is added and then fetched by ID. If that fetch gives null, the text and
		// callback are not set.
		Singleton<WindowManager>.Instance.AddWindow(ID.MessagePopup, null);
		MessagePopup messagePopup = (MessagePopup)Singleton<WindowManager>.Instance.GetWindow(ID.MessagePopup);
		if (messagePopup != null)
		{
			messagePopup.SetInfoPopup(Singleton<LocalizationManager>.Instance.GetString(LocID.id_DownloadError_Title), Singleton<LocalizationManager>.Instance.GetString(LocID.id_Additional_Updates));
			if (i_CallbackEnd != null)
			{
				messagePopup.callbackEnd += i_CallbackEnd;
			}
		}
	}

	private void PreloadBundles()
	{
		// The mystery must be selected first, because the bundle name is read back from
		// CurrentMystery. The main bundle is queued, plus its "_includeindemo" variant when that
		// bundle exists. CalculateDownloadSize is called last, after both callbacks are assigned.
		Singleton<MysteryManager>.Instance.SelectMystery(m_Mysteries[m_CurrentMysteryIndex].LinkedAsset.m_Name);
		string mysteryBundleName = Singleton<MysteryManager>.Instance.CurrentMystery.LinkedAsset.m_Bundle;
		Singleton<WindowManager>.Instance.AddWindow(ID.PreLoadingPopup, null);
		PreLoadingPopup preLoadingPopup = (PreLoadingPopup)Singleton<WindowManager>.Instance.GetWindow(ID.PreLoadingPopup);
		preLoadingPopup.m_NextBundlesToLoad.Add(mysteryBundleName);
		if (Singleton<AssetbundleManager>.Instance.CheckIfAssetBundleExists(mysteryBundleName + "_includeindemo"))
		{
			preLoadingPopup.m_NextBundlesToLoad.Add(mysteryBundleName + "_includeindemo");
		}
		preLoadingPopup.callback_Accept = DownloadBundles;
		preLoadingPopup.callback_Kill = GenericFunctions.ShowNoInternetPopup;
		preLoadingPopup.CalculateDownloadSize();
	}

	private void DownloadBundles()
	{
		// Closes this window, stops the hub ambience and selects the mystery again. The
		// LoadingWindow statics are set before IntroLoadingWindow is added. m_DownloadingBundles
		// is true when the mystery's bundle is not cached.
		Close(false);
		if (Singleton<AudioManager>.Exists())
		{
			Singleton<AudioManager>.Instance.Stop(AudioID_Global.amb_hub_mystery_selector);
		}
		Singleton<MysteryManager>.Instance.SelectMystery(m_Mysteries[m_CurrentMysteryIndex].LinkedAsset.m_Name);
		string mysteryBundleName = Singleton<MysteryManager>.Instance.CurrentMystery.LinkedAsset.m_Bundle;
		LoadingWindow.m_NextWindow = m_Mysteries[m_CurrentMysteryIndex].LinkedAsset.m_SelectorID;
		LoadingWindow.m_AddWindowBefore = false;
		LoadingWindow.m_NumberOfAssetBundlesToLoad = 2;
		LoadingWindow.m_NextBundlesToLoad.Add(mysteryBundleName);
		LoadingWindow.m_DownloadingBundles = !Singleton<AssetbundleManager>.Instance.IsAssetBundleCached(mysteryBundleName);
		Singleton<WindowManager>.Instance.AddWindow(ID.IntroLoadingWindow, null);
	}

	public void OnClick_Previous()
	{
		PreviousMystery();
	}

	public void OnClick_Next()
	{
		NextMystery();
	}

	private void OnMystery_Unlocked(Mystery i_Mystery)
	{
	}

	public void OnPointer_Swipe(UnityEngine.EventSystems.PointerEventData i_Data, FingerInput.SwipeType i_Direction)
	{
		// A left swipe goes to the next mystery and a right swipe to the previous one. Each
		// direction is blocked while the matching button is disabled.
		if (!m_HasSwiped)
		{
			if (i_Direction == FingerInput.SwipeType.Left && !m_NextButton.disabled)
			{
				NextMystery();
				m_HasSwiped = true;
			}
			else if (i_Direction == FingerInput.SwipeType.Right && !m_PreviousButton.disabled)
			{
				PreviousMystery();
				m_HasSwiped = true;
			}
		}
	}

	public void OnPointer_Up(UnityEngine.EventSystems.PointerEventData i_Data)
	{
		m_HasSwiped = false;
	}

	private void CheckMysteryUnlocks()
	{
		// Only the first recently unlocked mystery, the lowest index, gets the unlock sequence. If
		// none qualifies, the cellphone simply animates in.
		for (int i = 0; i < m_Mysteries.Count; i++)
		{
			if (IsMysteryRecentlyUnlocked(i))
			{
				StartCoroutine(StartMysteryUnlockSequence(i));
				return;
			}
		}
		m_CellphoneAnim.SetTrigger("IN");
	}

	private IEnumerator StartBonanzaScrollSequence()
	{
		// Starts on the last mystery and steps back to index 0, bouncing the coin icon at each
		// step. PreviousMystery lowers the index at once, so the loop condition sees the new
		// value. With 4 mysteries, the panel goes through indices 3, 2, 1 and 0 in three steps.
		m_CurrentMysteryIndex = m_Mysteries.Count - 1;
		UpdateMysteryPanel();
		yield return new WaitForSeconds(3.5f);
		m_BonanzaCoinIconAnimator.SetTrigger("Bounce");
		while (m_CurrentMysteryIndex > 0)
		{
			yield return new WaitForSeconds(0.75f);
			PreviousMystery();
			yield return new WaitForSeconds(0.5f);
			m_BonanzaCoinIconAnimator.SetTrigger("Bounce");
		}
	}

	private void PlayShowCellphoneCutscene()
	{
		// Uses the same IsMysteryRecentlyUnlocked test as CheckMysteryUnlocks to choose which
		// cutscene to play.
		bool hasRecentlyUnlockedMystery = false;
		for (int i = 0; i < m_Mysteries.Count; i++)
		{
			if (IsMysteryRecentlyUnlocked(i))
			{
				hasRecentlyUnlockedMystery = true;
			}
		}
		Singleton<WindowManager>.Instance.RemoveWindow(ID.MysteryVanWindow, i_Instant: true);
		// Removes the Cutscene layer from the main camera's culling mask. ReadyCustomSequence adds
		// it back when the cutscene completes.
		Camera.main.cullingMask &= ~(1 << LayerMask.NameToLayer("Cutscene"));
		Singleton<CutsceneManager>.Instance.StartCutsceneByName(hasRecentlyUnlockedMystery ? "MysteryUnlock" : "MysterySelector");
		Singleton<CutsceneManager>.Instance.OnCutsceneComplete += ReadyCustomSequence;
	}

	private void ReadyCustomSequence()
	{
		// Unsubscribes itself so it runs once per cutscene, then shows the back button and
		// restores the camera layer before checking unlocks.
		Singleton<AudioManager>.Instance.Play(AudioID_Global.ui_close_up_cellphone, null);
		m_BackButton.gameObject.SetActive(value: true);
		Singleton<CutsceneManager>.Instance.OnCutsceneComplete -= ReadyCustomSequence;
		Camera.main.cullingMask |= 1 << LayerMask.NameToLayer("Cutscene");
		CheckMysteryUnlocks();
	}

	private IEnumerator StartMysteryUnlockSequence(int i_MysteryIndex)
	{
		// Input stays disabled for the whole sequence. After a 1 s wait the mystery is solved, and
		// a later panel refresh shows the check mark.
		Singleton<WindowManager>.Instance.ActivateInput(i_Activate: false);
		yield return new WaitForEndOfFrame();
		m_CellphoneAnim.SetTrigger("IN");
		m_CurrentMysteryIndex = i_MysteryIndex;
		UpdateMysteryPanel();
		yield return new WaitForSeconds(1f);
		m_Mysteries[m_CurrentMysteryIndex].Solve();
		m_MysterySolvedImg.GetComponentInChildren<Animator>().SetTrigger("Solved");
		Singleton<AudioManager>.Instance.Play(AudioID_Global.ui_mystery_selector_mystery_completed, null);
		yield return new WaitForSeconds(0.5f);
		UpdateMysteryPanel();
		yield return new WaitForSeconds(0.5f);
		// When an unlock popup opens, input is enabled until that popup's state returns to None,
		// then disabled again.
		BaseWindow baseWindow = Singleton<MysteryManager>.Instance.CheckForMysteriesUnlockPopup();
		if (baseWindow != null)
		{
			yield return null;
			Singleton<WindowManager>.Instance.ActivateInput(i_Activate: true);
			while (baseWindow.CurrentState != BaseWindow.WindowState.None)
			{
				yield return null;
			}
			Singleton<WindowManager>.Instance.ActivateInput(i_Activate: false);
		}
		// Advancing happens only when the solved mystery is not the last in the list.
		if (m_CurrentMysteryIndex < m_Mysteries.Count - 1)
		{
			m_CellphoneAnim.SetTrigger("Flash");
			yield return new WaitForSeconds(0.25f);
			// When the solved mystery is the TalvivoIndex one, the panel stays where it is and
			// no lock animation plays.
			if (m_CurrentMysteryIndex != Singleton<MysteryManager>.Instance.TalvivoIndex)
			{
				// The step before TalvivoIndex gets an extra increment, so together with
				// NextMystery it jumps over TalvivoIndex. Example: with TalvivoIndex 5 and
				// current 4, the index becomes 5 here, then 6 after NextMystery.
				if (m_CurrentMysteryIndex == Singleton<MysteryManager>.Instance.TalvivoIndex - 1)
				{
					m_CurrentMysteryIndex++;
				}
				NextMystery();
				// NextMystery has already raised the index, so this checks the newly shown
				// mystery. The unlock animation waits for the swipe delay first.
				if (m_Mysteries[m_CurrentMysteryIndex].Locked)
				{
					yield return new WaitForSeconds(0.25f);
					m_PlayButton.SetActive(value: false);
					m_DownloadButton.SetActive(value: false);
					m_LockAnim.gameObject.SetActive(value: true);
					m_LockAnim.SetTrigger("OUT");
					Singleton<AudioManager>.Instance.Play(AudioID_Global.ui_mystery_selector_mystery_unlocked, null);
					yield return new WaitForSeconds(1f);
				}
				UpdateMysteryPanel();
			}
		}
		// The coin scroll runs only from the TalvivoIndex panel, during the event, and while the
		// progression flag is unset.
		if (m_CurrentMysteryIndex == Singleton<MysteryManager>.Instance.TalvivoIndex && CostumeBonanzaManager.IsDuringBonanzaEvent() && !Singleton<ProgressionManager>.Instance.BonanzaMysterySelectorScrolled)
		{
			StartCoroutine(StartBonanzaScrollSequence());
		}
		// Data is saved before input is enabled again.
		Singleton<SaveGameManager>.Instance.SaveAllData();
		Singleton<WindowManager>.Instance.ActivateInput(i_Activate: true);
		// The rating dialog is offered only when this session's flag is unset and the player is
		// not under 13.
		if (!Singleton<ProgressionManager>.Instance.AskedToRateThisSession && !Singleton<ProgressionManager>.Instance.IsUnder13)
		{
			Singleton<CoreFunctionalities>.Instance.ShowRateThisAppDialog(Singleton<LocalizationManager>.Instance.GetString(LocID.id_RateThisApp_Title), Singleton<LocalizationManager>.Instance.GetString(LocID.id_RateThisApp_Description), Singleton<LocalizationManager>.Instance.GetString(LocID.id_UIText_Yes), Singleton<LocalizationManager>.Instance.GetString(LocID.id_UIText_No), RateThisAppCallback);
		}
		Singleton<MysteryManager>.Instance.UnlockAllMysteries();
	}

	private bool IsMysteryRecentlyUnlocked(int i_Index)
	{
		// A mystery counts as recently unlocked when it is unlocked, unsolved, and its highest
		// finished location is the last one. With 4 locations, a highest finished location of 3
		// qualifies.
		return !m_Mysteries[i_Index].Locked && m_Mysteries[i_Index].GetHighestLocationDone() == m_Mysteries[i_Index].Locations.Count - 1 && !m_Mysteries[i_Index].Solved;
	}

	private void RateThisAppCallback(bool ab_Result)
	{
		// Answering yes opens the age gate. On success, a store page opens for the two Android
		// platform types; other platforms do nothing.
		if (ab_Result)
		{
			Singleton<WindowManager>.Instance.AddWindow(ID.AgeGatePopup, null);
			AgeGatePopup ageGatePopup = (AgeGatePopup)Singleton<WindowManager>.Instance.GetWindow(ID.AgeGatePopup);
			ageGatePopup.callback_Success += delegate
			{
				if (ApplicationSettings.GetPlatformType() == ApplicationSetting.PlatformType.Type_Android_Google)
				{
					Application.OpenURL("market://details?id=com.example.mysterygame");
				}
				else if (ApplicationSettings.GetPlatformType() == ApplicationSetting.PlatformType.Type_Android_Amazon)
				{
					Application.OpenURL("http://www.amazon.com/gp/mas/dl/android?asin=AMAZON_APP_ID_PLACEHOLDER");
				}
			};
		}
	}
}
