/*
 * Runs the costume screen. Start creates a panel for each costume that should be shown, sizes the
 * scrolling content to fit them, and hooks character registration so that worn costumes can be
 * tapped. Dragging a panel's costume object hands it to the characters panel, which decides
 * whether it gets equipped; a successful equip registers tap input on the worn piece and advances
 * tutorial states. As an ITutoriable, the window fills in each tutorial state's text, delays and
 * highlighted items. Callbacks on the tutorial window's OnResume complete specific state numbers.
 * The golden tutorial always works on m_Costumes[1], so the costume list needs at least two
 * entries.
 */
using CostumeSystem;
using RenneVan;
using DRAVATRO.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using TutorialSystem;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DRAVATRO
{
	public class CostumeWindow : BaseWindow, ITutoriable
	{
		/// <summary>
		/// Window to return to on back; while it stays None, OnClick_Back opens nothing and the
		/// screen stays open.
		/// </summary>
		public static WindowID.ID PREVIOUS_WINDOW = WindowID.ID.None;

		/// <summary>
		/// Used both as the delay of several tutorial states and as the wait in
		/// WaitAndReEnableInput, so resume handlers are hooked when that delay ends.
		/// </summary>
		const float TUTORIAL_DELAY = 1f;

		[SerializeField]
		EventButton m_BackButton;
		[SerializeField]
		RectTransform m_ContentTransform;
		[SerializeField]
		RectTransform m_CostumesTransform;
		[SerializeField]
		CostumeCharacterPanel m_CharactersPanel;
		[SerializeField]
		GameObject[] m_StatsPanels;
		[SerializeField]
		ResourcesAsset m_CostumePanelPrefab;
		[SerializeField]
		TextMeshProUGUI m_SelbevelSnackCount;
		[SerializeField]
		TextMeshProUGUI m_BonanzaCoinsCount;

		/// <summary>
		/// Holds only the panels actually created; filtered bonanza costumes are skipped, so
		/// indices here need not match m_Costumes.
		/// </summary>
		List<CostumePanel> m_CostumePanels = new List<CostumePanel>();
		List<Costume> m_Costumes;
		/// <summary>
		/// Set in tutorial state 1 and used for the drag or swipe animation in a later state;
		/// cleared in OnTutorial_Ended.
		/// </summary>
		CostumeData m_TutorialCostumeData;

		const float TIME_BETWEEN_VOS = 20f;
		/// <summary>
		/// Starting at zero makes the first frame with a positive deltaTime already trigger a voice
		/// line.
		/// </summary>
		float m_TimeUntilVO = 0f;

		/// <summary>
		/// Starts at golden state 6; OnShowStatsClicked completes this state and then increments
		/// it, giving 6, 7 and 8 in turn. It is never reset.
		/// </summary>
		int m_TutoIndex = 6;

		/// <summary>
		/// Snapshot taken in Start: whether the snack balance covered the base price of
		/// m_Costumes[1] when the window opened.
		/// </summary>
		bool m_CanStartGoldenTuto;

		void Start()
		{
			DRAVATRO.Singleton<SaveGameManager>.Instance.SaveAllData();

			// Menu music starts, and location-selector music stops, only if menu music isn't
			// already playing, so reopening the screen doesn't restart the track.
			if (!DRAVATRO.Singleton<Audio.AudioManager>.Instance.IsPlaying(AudioID_Global.mus_menu))
			{
				DRAVATRO.Singleton<Audio.AudioManager>.Instance.Play(AudioID_Global.mus_menu, null);
				DRAVATRO.Singleton<Audio.AudioManager>.Instance.Stop(AudioID_Global.mus_locationselector);
			}

			m_Costumes = Singleton<CostumeManager>.Instance.GetAllCostumes();
			for (int i = 0; i < m_Costumes.Count; i++)
			{
				CreateCostumePanel(m_Costumes[i]);
			}

			// Purchase handlers are attached after every panel exists, so any purchase refreshes
			// all panels through OnCostumeBought.
			foreach (CostumePanel panel in m_CostumePanels)
			{
				panel.OnCostumeBought += OnCostumeBought;
			}

			// The prefab is loaded only to read the width of one panel. Content width is that
			// width times the panel count plus two. Example: a 200-wide panel with 5 panels gives
			// 200 × 7 = 1400.
			float panelWidth = m_CostumePanelPrefab.Load<GameObject>().GetComponent<CostumePanel>().RectTransform.rect.width;
			float width = panelWidth * (m_CostumePanels.Count + 2);
			m_ContentTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);

			InitCharacters();

			m_SelbevelSnackCount.text = Singleton<ProgressionManager>.Instance.SelbevelSnacks.ToString();

			m_CanStartGoldenTuto = Singleton<ProgressionManager>.Instance.SelbevelSnacks >= m_Costumes[1].Data.m_BasePrice;
			// The golden tutorial starts here only if the player can afford it, both earlier
			// costume tutorials are done, and it isn't already done.
			if (m_CanStartGoldenTuto &&
				Singleton<TutorialManager>.Instance.IsTutorialCompleted(TutorialType.ToCostume) && 
				Singleton<TutorialManager>.Instance.IsTutorialCompleted(TutorialType.EquipCostume) &&
				!Singleton<TutorialManager>.Instance.IsTutorialCompleted(TutorialType.EquipGoldenCostume))
			{
				Singleton<TutorialManager>.Instance.TryStartTutorial( this, TutorialType.EquipGoldenCostume );
			}
			// The second bonanza part is offered whenever the first is completed; TryStartTutorial
			// decides whether it actually runs.
			if( Singleton<TutorialManager>.Instance.IsTutorialCompleted( TutorialType.BonanzaFirstPart ) )
			{
				Singleton<TutorialManager>.Instance.TryStartTutorial( this, TutorialType.BonanzaSecondPart );
			}
		}

		protected override void Update()
		{
			base.Update();

			// When the countdown drops below zero it resets to 20 s even if no line plays. A voice
			// line plays only while fewer than two windows are active.
			m_TimeUntilVO -= Time.deltaTime;
			if( m_TimeUntilVO < 0f )
			{
				m_TimeUntilVO = TIME_BETWEEN_VOS;
				if( WindowManager.Instance.ActiveWindows.Count < 2 )
				{
					VOManager.Instance.Play( GetVOToPlay(), VOManager.PlayMode.Ignorable );
				}
			}
		}

		public override bool OnBackButton()
		{
			// Always reports the back press as handled, even when OnClick_Back stays on this
			// screen.
			OnClick_Back();
			return true;
		}

		/// <summary>
		/// Both characters dressed picks "many" or "one" at random; only Selbevel dressed gives
		/// "one"; only Shaggy dressed gives "many"; neither gives the idle line.
		/// </summary>
		AudioID_Global GetVOToPlay()
		{
			AudioID_Global state = AudioID_Global.vo_various_costume_idle;
			// Only Selbevel and Shaggy are counted; costumes on the other characters don't affect
			// the choice.
			int selbevelCount = m_CharactersPanel.SelbevelCharacter.GetEquipmentList().Count;
			int shaggyCount = m_CharactersPanel.ShaggyCharacter.GetEquipmentList().Count;
			if( selbevelCount > 0 || shaggyCount > 0 )
			{
				if( selbevelCount > 0 && shaggyCount > 0 )
				{
					// The integer Random.Range(0, 2) returns 0 or 1, so each line has an even
					// chance.
					state = (UnityEngine.Random.Range( 0, 2 ) > 0) ? AudioID_Global.vo_various_costume_many : AudioID_Global.vo_various_costume_one;
				}
				else
				{
					state = (selbevelCount > 0) ? AudioID_Global.vo_various_costume_one : AudioID_Global.vo_various_costume_many;
				}
			}

			return state;
		}

		private void CreateCostumePanel(Costume i_Costume)
		{
			// An unbought costume paid in bonanza coins gets no panel unless a bonanza event is
			// running and the costume is available in it; bought ones always get a panel.
			if (i_Costume.Data.m_CostumeCurrency == CostumeData.CostumeCurrency.BonanzaCoins && !i_Costume.Bought)
			{
				if (!CostumeBonanzaManager.IsDuringBonanzaEvent() || !i_Costume.Data.m_IsAvailableDuringThisBonanza)
				{
					return;
				}
			}

			// The panel is parented to the costume strip, then its local position, rotation and
			// scale are reset, so it starts at the strip's origin at unit scale.
			CostumePanel panel = m_CostumePanelPrefab.Instantiate<GameObject>(m_CostumesTransform, true).GetComponent<CostumePanel>();
			panel.transform.localPosition = Vector3.zero;
			panel.transform.localEulerAngles = Vector3.zero;
			panel.transform.localScale = Vector3.one;
			panel.Init(i_Costume, this);
			panel.OnCostumeDragging += OnCostume_Dragging;
			panel.OnCostumeDragged += OnCostume_Dragged;
			m_CostumePanels.Add(panel);
		}

		private void InitCharacters()
		{
			m_CharactersPanel.Init();
			m_CharactersPanel.SelbevelCharacter.AddOnRegisteredCallback(OnCharacter_Registered);
			m_CharactersPanel.ShaggyCharacter.AddOnRegisteredCallback(OnCharacter_Registered);
			m_CharactersPanel.DaphneCharacter.AddOnRegisteredCallback(OnCharacter_Registered);
			m_CharactersPanel.FredCharacter.AddOnRegisteredCallback(OnCharacter_Registered);
			m_CharactersPanel.VelmaCharacter.AddOnRegisteredCallback(OnCharacter_Registered);
		}

		/// <summary>
		/// Matches on the costume name from the panel's Costume.Data; returns null when no created
		/// panel has that costume, for example a filtered bonanza costume.
		/// </summary>
		CostumePanel GetPanelWithCostume(CostumeData i_Costume)
		{
			for (int i = 0; i < m_CostumePanels.Count; i++)
			{
				if (m_CostumePanels[i].Costume.Data.m_CostumeName == i_Costume.m_CostumeName)
				{
					return m_CostumePanels[i];
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the first panel, in creation order, whose costume reports itself unlocked, or
		/// null if none does.
		/// </summary>
		CostumePanel GetFirstUnlockedCostume()
		{
			for (int i = 0; i < m_CostumePanels.Count; i++)
			{
				if (m_CostumePanels[i].Costume.IsUnlocked())
				{
					return m_CostumePanels[i];
				}
			}

			return null;
		}

		/// <summary>
		/// Unlike GetPanelWithCostume, this matches on the name stored on the panel's
		/// CostumeObject.
		/// </summary>
		CostumePanel GetCostumeByName(string i_Name)
		{
			for (int i = 0; i < m_CostumePanels.Count; i++)
			{
				if (m_CostumePanels[i].CostumeObject.m_CostumeName == i_Name)
				{
					return m_CostumePanels[i];
				}
			}

			return null;
		}

		/// <summary>
		/// Finds the tappable input for a worn costume and subscribes OnCostumeEquipped_Click to
		/// its Down_Evt.
		/// </summary>
		private void RegisterEquippedCostumeInput(CostumeCharacter i_Character, CostumeData i_Data)
		{
			FingerInput input = null;

			// With a costume bone, the FingerInput under it is moved to the centre of the bone's
			// mesh bounds and sized to 0.5 × 0.5. Without a bone, the costume data's own m_Input
			// is used.
			Transform bone = i_Character.GetCostumeBone(i_Data);
			SkinnedMeshRenderer renderer = bone != null ? bone.GetComponent<SkinnedMeshRenderer>() : null;
			if (bone != null)
			{
				FingerInput newInput = bone.GetComponentInChildren<FingerInput>();
				if (newInput != null)
				{
					input = newInput;
					input.transform.position = renderer.bounds.center;
					input.GetComponent<RectTransform>().sizeDelta = new Vector2(0.5f, 0.5f);
				}
			}
			else
			{
				input = i_Data.m_Input;
			}

			if (input != null)
			{
				// Rotation is zeroed before subscribing, so the input is axis-aligned whichever
				// way it was found.
				input.transform.eulerAngles = Vector3.zero;
				input.Down_Evt += OnCostumeEquipped_Click;
			}
		}

		private void OnCostumeBought()
		{
			// Every panel is refreshed, not only the one bought, because all panels show state
			// read from the same progression data.
			foreach (CostumePanel panel in m_CostumePanels)
			{
				panel.UpdatePanel();
			}
		}

		private void OnCharacter_Registered(CostumeCharacter i_Character)
		{
			// Runs when a character registers: each costume it is already wearing gets tap input.
			var inventory = i_Character.GetEquipmentList();
			for (int i = 0; i < inventory.Count; i++)
			{
				RegisterEquippedCostumeInput(i_Character, inventory[i]);
			}
		}

		private void OnCostumeEquipped_Click(PointerEventData i_Data)
		{
			// The tapped object's parent name, with the "objFashion_" prefix removed, is looked up
			// as a costume name. Example: "objFashion_Hat" becomes "Hat". If no costume matches,
			// the CostumeData on the hit object or its ancestors is used instead.
			string rawName = i_Data.pointerCurrentRaycast.gameObject.transform.parent.gameObject.name.Replace("objFashion_", string.Empty);
			CostumeData costumeData = Singleton<CostumeManager>.Instance.GetCostumeDataByName( rawName );

			CostumeData parentCostume;
			if (costumeData != null)
			{
				parentCostume = costumeData;
			}
			else
			{
				parentCostume = i_Data.pointerCurrentRaycast.gameObject.GetComponentInParent<CostumeData>();
			}

			var panel = GetPanelWithCostume(parentCostume);
			if (panel != null)
			{
				// The panel's costume object is moved onto the tapped worn piece and the press is
				// forwarded, so the press is handled by that panel as if its own costume object
				// had been pressed there.
				panel.CostumeObject.transform.position = i_Data.pointerCurrentRaycast.gameObject.transform.position;
				panel.OnDown_Costume(i_Data);
			}
		}

		public void UpdatePanels()
		{
			foreach (CostumePanel panel in m_CostumePanels)
			{
				panel.UpdatePanel();
			}
		}

		/// <summary>
		/// Characters are checked in a fixed order (Selbevel, Shaggy, Daphne, Fred, Velma); the
		/// first one wearing the costume is returned, otherwise null.
		/// </summary>
		CostumeCharacter GetCharacterEquippedWithCostume(CostumeData i_CostumeData)
		{
			if (m_CharactersPanel.SelbevelCharacter.GetEquipmentList().Contains(i_CostumeData))
			{
				return m_CharactersPanel.SelbevelCharacter;
			}
			else if (m_CharactersPanel.ShaggyCharacter.GetEquipmentList().Contains(i_CostumeData))
			{
				return m_CharactersPanel.ShaggyCharacter;
			}
			else if (m_CharactersPanel.DaphneCharacter.GetEquipmentList().Contains(i_CostumeData))
			{
				return m_CharactersPanel.DaphneCharacter;
			}
			else if (m_CharactersPanel.FredCharacter.GetEquipmentList().Contains(i_CostumeData))
			{
				return m_CharactersPanel.FredCharacter;
			}
			else if (m_CharactersPanel.VelmaCharacter.GetEquipmentList().Contains(i_CostumeData))
			{
				return m_CharactersPanel.VelmaCharacter;
			}
			return null;
		}

		public void OnClick_Back()
		{
			// Completing golden state 9, the step that highlights the back button, comes first;
			// only after that can the check below let the player leave.
			Singleton<TutorialManager>.Instance.TryCompleteState( TutorialType.EquipGoldenCostume, 9 );

			if( Singleton<TutorialManager>.Instance.IsAnyTutorialPlaying() )
			{
				return;
			}
			
			if( PREVIOUS_WINDOW != WindowID.ID.None )
			{
				// The next window and the window to remove are static fields on LoadingWindow, so
				// they must be set before the loading window is added.
				LoadingWindow.m_NextWindow = PREVIOUS_WINDOW;
				LoadingWindow.m_ToRemove = WindowID.ID.CostumeWindow;
				DRAVATRO.Singleton<WindowManager>.Instance.AddWindow( WindowID.ID.LoadingWindow );
			}
		}

		private void OnCostume_Dragging(CostumePanel i_CostumePanel)
		{
			// The costume object is moved under the window while the characters panel checks the
			// drag, then returned under the panel icon; world position is kept both times.
			var costumeData = i_CostumePanel.CostumeObject;
			costumeData.transform.SetParent(this.transform, true);
			m_CharactersPanel.OnDragging(i_CostumePanel);
			costumeData.transform.SetParent(i_CostumePanel.IconTransform, true);
		}

		private void OnCostume_Dragged(CostumePanel i_CostumePanel)
		{
			var costumeData = i_CostumePanel.CostumeObject;
			costumeData.transform.SetParent(this.transform, true);
			// The characters panel returns the newly worn costume's data, or null when the drop
			// equipped nothing.
			var newCostume = m_CharactersPanel.OnDragged(i_CostumePanel);
			if (newCostume != null)
			{
				// A successful equip makes the worn piece tappable, plays the wear sound and
				// completes the drag steps of both costume tutorials.
				RegisterEquippedCostumeInput(GetCharacterEquippedWithCostume(newCostume), newCostume);
				Singleton<Audio.AudioManager>.Instance.Play(AudioID_Global.ui_costume_wear, null);
				OnNewCostumeTutorialEnd();
			}

			// The costume object always snaps back to the panel icon's origin, whether or not it
			// was equipped.
			costumeData.transform.SetParent(i_CostumePanel.IconTransform, true);
			costumeData.transform.localPosition = new Vector3(0f, 0f, 0f);
			
			// While the basic tutorial runs, or the golden one is at its swipe state 5, the
			// costume object is instead parented under the tutorial window's interactive object
			// transform.
			if (Singleton<TutorialManager>.Instance.IsTutorialPlaying(TutorialType.EquipCostume) || 
				(Singleton<TutorialManager>.Instance.IsTutorialPlaying(TutorialType.EquipGoldenCostume) && Singleton<TutorialManager>.Instance.CurrentTutorial.CurrentState == 5) )
			{
				TutorialWindow window = (TutorialWindow)Singleton<WindowManager>.Instance.GetWindow( WindowID.ID.TutorialWindow );
				if (window != null)
				{
					costumeData.transform.SetParent( window.InteractiveObjectTransform );
				}
			}
		}

		public override void OnFadeInComplete()
		{
			base.OnFadeInComplete();
			// The basic costume tutorial starts after the fade-in rather than in Start, and only
			// while the progression flag is set and the tutorial is unfinished.
			if (Singleton<ProgressionManager>.Instance.CostumeTutorial && !Singleton<TutorialManager>.Instance.IsTutorialCompleted(TutorialType.EquipCostume))
			{
				Singleton<TutorialManager>.Instance.TryStartTutorial(this, TutorialType.EquipCostume);
			}
		}

		/// <summary>
		/// Refreshes both currency labels; Start sets only the snack label.
		/// </summary>
		public void UpdateSelbevelSnacks()
		{
			m_SelbevelSnackCount.text = Singleton<ProgressionManager>.Instance.SelbevelSnacks.ToString();
			m_BonanzaCoinsCount.text = Singleton<ProgressionManager>.Instance.BonanzaCoins.ToString();
		}

		/// <summary>
		/// Shows or hides all five characters and every panel's costume object; the tutorials hide
		/// them while the buy popup is highlighted.
		/// </summary>
		private void ToggleVisual(bool i_Toggle)
		{
			m_CharactersPanel.SelbevelTransform.gameObject.SetActive(i_Toggle);
			m_CharactersPanel.ShaggyTransform.gameObject.SetActive(i_Toggle);
			m_CharactersPanel.DaphneTransform.gameObject.SetActive(i_Toggle);
			m_CharactersPanel.FredTransform.gameObject.SetActive(i_Toggle);
			m_CharactersPanel.VelmaTransform.gameObject.SetActive(i_Toggle);
			foreach (CostumePanel panel in m_CostumePanels)
			{
				panel.CostumeObject.gameObject.SetActive(i_Toggle);
			}
		}

		public void OnTutorial_Started(TutorialType i_Type)
		{
			// The back button stays disabled through every tutorial state; it is re-enabled only
			// in golden state 9 and in OnTutorial_Ended.
			m_BackButton.disabled = true;
		}

		public void OnTutorial_NextState(TutorialType i_Type, TutorialState i_State)
		{
			m_BackButton.disabled = true;

			// Basic flow: 0 intro text, 1 highlight the first unlocked costume and its price, 2
			// highlight the popup's buy button, 3 explanation text, 4 drag-to-equip final step.
			if (i_Type == TutorialType.EquipCostume)
			{
				switch (i_State.State)
				{
					case 0:
						i_State.m_Text = LocID.id_Tutorial_Costume_2.ToString();
						i_State.m_NextButton = true;
						i_State.m_Delay = 0.5f;
						i_State.m_DarkenDuringDelay = false;
						TutorialWindow window = (TutorialWindow)WindowManager.Instance.GetWindow(WindowID.ID.TutorialWindow);
						if (window != null)
						{
							Vector3 localPosition = window.Fade.transform.localPosition;
							// Sets the fade overlay's local z to -500 and keeps its x and y.
							window.Fade.transform.localPosition = new Vector3( localPosition.x, localPosition.y, -500 );
							window.OnResume += OnTutorial_Resume;
						}
						break;

					case 1:
						window = (TutorialWindow)WindowManager.Instance.GetWindow(WindowID.ID.TutorialWindow);
						if (window != null)
						{
							// OnResume is unhooked once state 0 has passed; WaitAndReEnableInput
							// hooks it again for state 3.
							window.OnResume -= OnTutorial_Resume;
						}

						m_TutorialCostumeData = GetFirstUnlockedCostume().CostumeObject;
						CostumePanel panel = GetCostumeByName(m_TutorialCostumeData.m_CostumeName);
						var costPanelItem = new TutorialInteractiveItem(panel.CostPanelObject);
						var callback = new TutorialInteractiveItem(panel.CostumeObject.m_Visual);
						callback.m_Convert = true;
						i_State.m_InteractiveItems.Add(callback);
						i_State.m_InteractiveItems.Add(costPanelItem);

						costPanelItem.m_HandYOffset = 0.25f;
						costPanelItem.m_AnimationTrigger = "Pointing";
						break;

					case 2:
						i_State.m_Fading = true;
						i_State.m_Delay = 0.0f;
						BuyCostumePopup buyPopup = (BuyCostumePopup)WindowManager.Instance.GetWindow(WindowID.ID.BuyCostumePopup);
						if (buyPopup != null)
						{
							var item = new TutorialInteractiveItem(buyPopup.BuyButton);
							i_State.m_InteractiveItems.Add(item);
							// A horizontal hand scale of -1 mirrors the pointing hand.
							item.m_HandXScale = -1;
							item.m_HandXOffset = 0.5f;
							item.m_AnimationTrigger = "ReverseTap";

							ToggleVisual(false);
						}

						break;

					case 3:
						ToggleVisual(true);
						// Input is disabled for the state's delay, and the coroutine hooks
						// OnResume after that same delay.
						StartCoroutine(WaitAndReEnableInput());
						i_State.m_Delay = TUTORIAL_DELAY;
						i_State.m_DarkenDuringDelay = false;
						i_State.m_DisableInputDuringDelay = true;
						i_State.m_Text = LocID.id_Tutorial_Costume_3.ToString();
						i_State.m_NextButton = true;
						break;

					case 4:
						StopCoroutine(WaitAndReEnableInput());
						i_State.m_FinalState = true;
						m_CharactersPanel.ForceSelbevelGlowFX();
						var animItem = new TutorialInteractiveItem(m_TutorialCostumeData.gameObject);
						i_State.m_InteractiveItems.Add(animItem);
						animItem.m_AnimationTrigger = "DragCostume";
						i_State.m_Fading = false;
						animItem.m_Convert = true;

						TutorialWindow tutoWin = (TutorialWindow)WindowManager.Instance.GetWindow(WindowID.ID.TutorialWindow);
						if (tutoWin != null)
						{
							tutoWin.OnResume -= OnTutorial_Resume;
						}

						// The golden tutorial chains straight after the basic one only if the
						// player could afford it when the window opened and still can after the
						// basic one's purchase; its buy step can't be completed otherwise.
						if (m_CanStartGoldenTuto && Singleton<CostumeManager>.Instance.CanBuyCostume(m_Costumes[1]))
						{
							Singleton<TutorialManager>.Instance.TryStartTutorial(this, TutorialType.EquipGoldenCostume);
						}
						break;

					default:
						break;
				}
			}
			else if (i_Type == TutorialType.EquipGoldenCostume)
			{
				// Golden flow: 0 intro, 1 highlight m_Costumes[1] and its price, 2 hide visuals, 3
				// buy button, 4 explanation, 5 swipe to equip, 6-8 point at stat panels, 9 tap
				// back.
				switch (i_State.State)
				{
					case 0:
						i_State.m_DisableInputDuringDelay = true;
						i_State.m_Delay = TUTORIAL_DELAY;
						i_State.m_DarkenDuringDelay = false;
						m_BackButton.disabled = true;
						TutorialWindow window = (TutorialWindow)WindowManager.Instance.GetWindow(WindowID.ID.TutorialWindow);
						if (window != null)
						{
							Vector3 localPosition = window.Fade.transform.localPosition;
							window.Fade.transform.localPosition = new Vector3( localPosition.x, localPosition.y, -500 );
							window.OnResume += OnTutorial_Resume;
						}
						i_State.m_Text = LocID.id_Tutorial_Costume_4.ToString();
						i_State.m_NextButton = true;
						break;

					case 1:
						var panel = GetCostumeByName(m_Costumes[1].Data.m_CostumeName);
						var costPanelItem = new TutorialInteractiveItem(panel.CostPanelObject.gameObject);
						var callback = new TutorialInteractiveItem(panel.CostumeObject.m_Visual);
						costPanelItem.m_AnimationTrigger = "Pointing";
						i_State.m_InteractiveItems.Add(costPanelItem);
						i_State.m_InteractiveItems.Add(callback);
						m_TutorialCostumeData = panel.CostumeObject;
						break;

					case 2:
						panel = GetCostumeByName(m_Costumes[1].Data.m_CostumeName);
						ToggleVisual(false);
						break;

					case 3:
						BuyCostumePopup buyPopup = (BuyCostumePopup)WindowManager.Instance.GetWindow(WindowID.ID.BuyCostumePopup);
						if (buyPopup != null)
						{
							buyPopup.Init(m_Costumes[1]);
							// Confirming the purchase completes state 3 through
							// OnTutorialButtonTap.
							buyPopup.OnConfirm_Buy += OnTutorialButtonTap;
							var item = new TutorialInteractiveItem(buyPopup.BuyButton);
							i_State.m_InteractiveItems.Add(item);
							item.m_AnimationTrigger = "Pointing";
						}

						break;

					case 4:
						ToggleVisual(true);
						i_State.m_Delay = TUTORIAL_DELAY;
						i_State.m_DisableInputDuringDelay = true;
						StartCoroutine(WaitAndReEnableInput());
						i_State.m_DarkenDuringDelay = false;
						i_State.m_Text = LocID.id_Tutorial_Costume_Golden.ToString();
						i_State.m_NextButton = true;
						break;

					case 5:
						// State 5 is completed by OnNewCostumeTutorialEnd when the costume gets
						// equipped.
						m_CharactersPanel.ForceShaggyGlowFX();
						var animItem = new TutorialInteractiveItem(m_TutorialCostumeData.gameObject);
						i_State.m_InteractiveItems.Add(animItem);
						animItem.m_AnimationTrigger = "SwipeSnack";
						animItem.m_HandXOffset = -0.75f;
						i_State.m_Fading = false;
						animItem.m_Convert = true;
						TutorialWindow tutoWin = (TutorialWindow)WindowManager.Instance.GetWindow(WindowID.ID.TutorialWindow);
						if (tutoWin != null)
						{
							tutoWin.OnResume -= OnTutorial_Resume;
						}

						break;

					case 6:
						i_State.m_Delay = 0.5f;
						i_State.m_KeepText = true;
						i_State.m_Text = LocID.id_Tutorial_Costume_Golden2.ToString();
						animItem = new TutorialInteractiveItem(m_StatsPanels[0]);
						animItem.m_FingerType = TutorialInteractiveItem.FingerType.Arrow;
						animItem.m_AnimationTrigger = "Point";
						i_State.m_InteractiveItems.Add(animItem);
						i_State.m_NextButton = true;
						tutoWin = (TutorialWindow)WindowManager.Instance.GetWindow(WindowID.ID.TutorialWindow);
						if (tutoWin)
						{
							// Hooked once for states 6 to 8; each resume completes the state given
							// by m_TutoIndex and moves it on.
							tutoWin.OnResume += OnShowStatsClicked;
						}
						break;

					case 7:
						i_State.m_KeepText = true;
						i_State.m_Text = LocID.id_Tutorial_Costume_Golden2.ToString();
						var animItem2 = new TutorialInteractiveItem(m_StatsPanels[1]);
						animItem2.m_FingerType = TutorialInteractiveItem.FingerType.Arrow;
						i_State.m_InteractiveItems.Add(animItem2);
						i_State.m_NextButton = true;

						animItem2.m_AnimationTrigger = "Point";
						break;

					case 8:
						i_State.m_KeepText = true;
						i_State.m_Text = LocID.id_Tutorial_Costume_Golden2.ToString();
						var animItem3 = new TutorialInteractiveItem(m_StatsPanels[2]);
						animItem3.m_FingerType = TutorialInteractiveItem.FingerType.Arrow;
						animItem3.m_AnimationTrigger = "Point";
						i_State.m_InteractiveItems.Add(animItem3);
						i_State.m_NextButton = true;
						break;

					case 9:
						m_BackButton.disabled = false;
						var backButton = new TutorialInteractiveItem(m_BackButton.gameObject);
						backButton.m_AnimationTrigger = "Tap";
						i_State.m_InteractiveItems.Add(backButton);
						i_State.m_FinalState = true;
						break;

					default:
						break;
				}
			}
			else if (i_Type == TutorialType.BonanzaSecondPart)
			{
				// Bonanza flow: state 0 is completed by a click anywhere after the scroll helper
				// is retargeted; state 1 completes on resume and is final.
				if( i_State.State == 0 )
				{
					TutorialWindow window = (TutorialWindow)WindowManager.Instance.GetWindow( WindowID.ID.TutorialWindow );
					window.OnResume += OnTutorialClickAnywhere;

					ScrollRectHelper helper = GetComponentInChildren<ScrollRectHelper>();
					helper.m_NormalizedTarget = 0.98f;
					// The helper's reposition speed is multiplied by 3.
					helper.m_ScrollRepositionSpeed *= 3;

					i_State.m_Text = LocID.id_Bonanza_Tutorial_2.ToString();
					i_State.m_NextButton = true;
				}
				else if( i_State.State == 1 )
				{
					TutorialWindow window = (TutorialWindow)WindowManager.Instance.GetWindow( WindowID.ID.TutorialWindow );
					window.OnResume += OnTutorial_Resume;

					i_State.m_KeepText = true;
					i_State.m_Text = LocID.id_Bonanza_Tutorial_3.ToString();
					i_State.m_NextButton = true;
					i_State.m_FinalState = true;
				}
			}
		}

		void OnShowStatsClicked()
		{
			// Example: the first call completes state 6 and sets the index to 7; the third
			// completes 8.
			Singleton<TutorialManager>.Instance.TryCompleteState(TutorialType.EquipGoldenCostume, m_TutoIndex);
			++m_TutoIndex;
		}

		void OnTutorialClickAnywhere()
		{
			// One handler serves golden state 4, hooked by the coroutine, and bonanza state 0, so
			// it tries both completions.
			Singleton<TutorialManager>.Instance.TryCompleteState(TutorialType.EquipGoldenCostume, 4);
			Singleton<TutorialManager>.Instance.TryCompleteState( TutorialType.BonanzaSecondPart, 0 );
		}

		void OnTutorialButtonTap()
		{
			Singleton<TutorialManager>.Instance.TryCompleteState(TutorialType.EquipGoldenCostume, 3);
		}

		/// <summary>
		/// Shared OnResume handler; it tries the state numbers of every flow that hooks it.
		/// </summary>
		void OnTutorial_Resume()
		{
			Singleton<TutorialManager>.Instance.TryCompleteState(TutorialType.EquipCostume, 0);
			Singleton<TutorialManager>.Instance.TryCompleteState(TutorialType.EquipCostume, 3);
			Singleton<TutorialManager>.Instance.TryCompleteState(TutorialType.EquipGoldenCostume, 0);
			Singleton<TutorialManager>.Instance.TryCompleteState( TutorialType.BonanzaSecondPart, 1 );
		}

		public void OnTutorial_Ended(TutorialType i_Type)
		{
			m_BackButton.disabled = false;
			// Only Selbevel and Shaggy are shown again here; other characters keep whatever
			// ToggleVisual last set.
			m_CharactersPanel.ShaggyTransform.gameObject.SetActive(true);
			m_CharactersPanel.SelbevelTransform.gameObject.SetActive(true);
			// Clears the costume used by the tutorial animations so a later tutorial picks its
			// own.
			m_TutorialCostumeData = null;
		}

		/// <summary>
		/// Runs on every successful equip. It completes the final drag steps and clears the
		/// progression flag, so OnFadeInComplete no longer starts the basic tutorial, then stops
		/// the glow effects.
		/// </summary>
		void OnNewCostumeTutorialEnd()
		{
			Singleton<TutorialManager>.Instance.TryCompleteState(TutorialType.EquipCostume, 4);
			Singleton<TutorialManager>.Instance.TryCompleteState(TutorialType.EquipGoldenCostume, 5);
			Singleton<ProgressionManager>.Instance.CostumeTutorial = false;
			m_CharactersPanel.CancelGlowFX();
		}

		/// <summary>
		/// After TUTORIAL_DELAY, hooks the resume handler that fits the running tutorial; the basic
		/// tutorial is checked before the golden one.
		/// </summary>
		IEnumerator WaitAndReEnableInput()
		{
			yield return new WaitForSeconds(TUTORIAL_DELAY);
			TutorialWindow window = (TutorialWindow)WindowManager.Instance.GetWindow(WindowID.ID.TutorialWindow);
			if (window != null)
			{
				if (Singleton<TutorialManager>.Instance.IsTutorialPlaying(TutorialType.EquipCostume))
				{
					window.OnResume += OnTutorial_Resume;
				}
				else if (Singleton<TutorialManager>.Instance.IsTutorialPlaying(TutorialType.EquipGoldenCostume))
				{
					window.OnResume += OnTutorialClickAnywhere;
				}
			}
		}
	}
}
