/*
 * Base behaviour for a minigame scene. Start reads probability weights from level data and shows
 * the Cutscene camera layer. It then decides snack mode, hooks pause and resume, plays the level's
 * ambience and removes the mystery selector window. Update opens the pause popup on Escape and
 * calls PlayIdleVO on a timer until the game ends. Subclasses call StartGame, EndGame, OnWin or
 * RevealSelbevelSnackBox. ShowResultScreen then reads the shared m_Won flag to pick the win or
 * lose popup. ShowCutscene hides the Cutscene layer from this camera until the cutscene completes.
 */
using DRAVATRO;
using DRAVATRO.Audio;
using RenneVan;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Minigame : MonoBehaviour
{
    /// <summary>
    /// Interval between idle voice-overs after the first one, which waits out m_TimeUntilVO's
    /// starting 15 seconds.
    /// </summary>
    protected const float TIME_BETWEEN_VOS = 20f;

    /// <summary>
    /// ShowLayer edits this camera's culling mask, and Start calls ShowLayer, so the camera must be
    /// assigned.
    /// </summary>
    [SerializeField]
    [Header("Base Minigame Attributes")]
    private Camera           m_Camera = null; // this is needed for mystery minigames to show the cutscene          
    [SerializeField] private StarManager      m_StarManager = null;
    public  StarManager      StarManager { get { return m_StarManager; }}

    /// <summary>
    /// Only exposed here; subclasses change these counts.
    /// </summary>
    protected int                          m_SelbevelSnacksFound = 0;
    protected int                          m_BonanzaCoinsFound = 0;

    private bool                           m_GameStarted = false;
    public  bool                           GameStarted   { get { return m_GameStarted; }}
    private bool                           m_GameEnded   = false;
    public  bool                           GameEnded     { get { return m_GameEnded; } }
    private bool                           m_SelbevelSnackMode = false;
    public  bool                           SelbevelSnackMode { get { return m_SelbevelSnackMode; } }
    /// <summary>
    /// Set by OnWin or RevealSelbevelSnackBox. It blocks the Escape pause and makes the result
    /// screen show a win.
    /// </summary>
    private bool                           m_Won = false;
        
    public  int                            SelbevelSnacksFound { get { return m_SelbevelSnacksFound; } }
    public  int                            BonanzaCoinsFound { get { return m_BonanzaCoinsFound; } }
    public  Camera                         Camera { get { return m_Camera; } }

    /// <summary>
    /// Listeners run synchronously inside the methods that raise these events.
    /// </summary>
    public System.Action                   OnGameStarted;
    public System.Action                   OnGameEnded;
    public System.Action                   OnGameWin;
    public System.Action                   OnSelbevelSnackBoxFound;

    /// <summary>
    /// Stays empty unless Start finds a current mystery; OnDestroy stops whatever key it holds.
    /// </summary>
    private string                         m_BGMKey = string.Empty;
    public string                          BGMKey { get { return m_BGMKey; } }

    /// <summary>
    /// Weights for the three results of GetRandomNumberOfSelbevelSnacks, in the same order as its
    /// result table. FetchAttributes overwrites them from level data when a mystery is loaded.
    /// </summary>
    [Range(0, 1)]
    [SerializeField] private float              m_ProbabilitiesOf10 = 0.3f;
    [Range(0, 1)]
    [SerializeField] private float              m_ProbabilitiesOf20 = 0.4f;
    [Range(0, 1)]
    [SerializeField] private float              m_ProbabilitiesOf30 = 0.3f;

    /// <summary>
    /// Seconds left before the next PlayIdleVO; it only counts down while no cutscene window is
    /// open.
    /// </summary>
    protected float                             m_TimeUntilVO = 15f;

    /// <summary>
    /// FetchAttributes runs first, so any later use of the probability weights sees the level-data
    /// values.
    /// </summary>
    protected virtual void Start()
    {
        FetchAttributes();
        ShowLayer("Cutscene");

        CheckIfSelbevelSnackMode();

        Singleton<FlowManager>.Instance.OnPause  += OnPause;
        Singleton<FlowManager>.Instance.OnResume += OnResume;

        if (Singleton<MysteryManager>.Instance.CurrentMystery != null)
        {
            // Both numbers are 1-based and padded to two digits; mystery index 0 with location
            // index 2 gives "amb_mystery_01_level_03".
            int mystery = Singleton<MysteryManager>.Instance.CurrentMysteryIndex + 1;
            int level = Singleton<MysteryManager>.Instance.CurrentMystery.CurrentLocationIndex + 1;
            m_BGMKey = "amb_mystery_" + mystery.ToString("00") + "_level_" + level.ToString("00");

            Singleton<AudioManager>.Instance.Play(m_BGMKey);
        }

        if (MysteryManager.IsPlayingMinigame)
        {
            // Enum.Parse throws if m_SelectorID is not a WindowID.ID member name.
            WindowID.ID mysteryWindowID = (WindowID.ID)System.Enum.Parse(typeof(WindowID.ID), Singleton<MysteryManager>.Instance.CurrentMystery.Data.m_SelectorID);
            Singleton<WindowManager>.Instance.RemoveWindow(mysteryWindowID);
        }

        // Firebase Analytics         
        IDictionary<string, object> parameters = new Dictionary<string, object>()
        {
          { "scoobydoo.gameType", Singleton<MysteryManager>.Instance.CurrentMystery.CurrentMinigameData.GetSceneID().ToString() }
        };
        Singleton<FirebaseAnalyticsDispatcher>.Instance.LogEvent("Game_Type", "Game_Type", Singleton<MysteryManager>.Instance.CurrentMystery.CurrentMinigameData.GetSceneID().ToString());

        // Indices 0 and 2 give the title "Mystery 1, Level 3".
        string levelTitle = "Mystery " + (Singleton<MysteryManager>.Instance.CurrentMysteryIndex + 1) + ", Level " + (Singleton<MysteryManager>.Instance.CurrentMystery.CurrentLocationIndex + 1);

        parameters = new Dictionary<string, object> {
            { "scoobydoo.gameLevel", levelTitle }
        };
        Singleton<FirebaseAnalyticsDispatcher>.Instance.LogEvent("Game_Level", "Game_Level", levelTitle);
    }

    /// <summary>
    /// Escape opens the pause popup only while playing, before a win, with no loading window and no
    /// tutorial running.
    /// </summary>
    protected virtual void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape)
            && Singleton<FlowManager>.Instance.CurrentPlayState == FlowManager.PlayState.Playing
            && !m_Won
            && Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.LoadingWindow) == null
            && !TutorialSystem.TutorialManager.Instance.IsAnyTutorialPlaying())
        {
            Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.PausePopup);
            MessageManager.Broadcast(MessageIDs.MSG_Pause, true);
        }

        // The voice-over timer stops for good once EndGame sets m_GameEnded.
        if (!m_GameEnded)
        {
            if (Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.CutsceneWindow) == null)
            {
                m_TimeUntilVO -= Time.deltaTime;
                if (m_TimeUntilVO < 0f)
                {
                    m_TimeUntilVO = TIME_BETWEEN_VOS;
                    PlayIdleVO();
                }
            }
        }
    }

    /// <summary>
    /// Each unsubscribe and stop runs only if its manager still exists.
    /// </summary>
    protected virtual void OnDestroy()
    {
        if ( Singleton<FlowManager>.Exists() )
        {
            Singleton<FlowManager>.Instance.OnPause -= OnPause;
            Singleton<FlowManager>.Instance.OnResume -= OnResume;
        }

        if (Singleton<AudioManager>.Exists())
        {
            Singleton<AudioManager>.Instance.Stop(m_BGMKey);
        }
    }

    /// <summary>
    /// Snack mode turns on only when a StarManager is present, all its stars are earned and the
    /// location's snack mode is not yet completed. It is decided once, in Start.
    /// </summary>
    private void CheckIfSelbevelSnackMode()
    {
        if (Singleton<MysteryManager>.Instance.IsInitialized() && Singleton<MysteryManager>.Instance.CurrentMystery != null)
        {
            Location entry = Singleton<MysteryManager>.Instance.CurrentMystery.CurrentLocation;

            bool completedSecondTime = entry.IsSelbevelSnackModeCompleted();
            if (StarManager != null && StarManager.AllStarsEarned() && !completedSecondTime)
            {
                m_SelbevelSnackMode = true;
            }
        }   
    }

    protected virtual void PlayIdleVO()
    {
    }

    /// <summary>
    /// Only sets the flag and notifies listeners; the actual gameplay start belongs to subclasses.
    /// </summary>
    public virtual void StartGame()
	{
		m_GameStarted = true;

		if(OnGameStarted != null)
		{
			OnGameStarted();
		}
	}

	/// <summary>
	/// Listeners run before the hint manager is ended.
	/// </summary>
	public virtual void EndGame()
	{
		m_GameEnded = true;

		if(OnGameEnded != null)
		{
            OnGameEnded();
		}

        HintManager.Instance.EndGame();
    }

	/// <summary>
	/// Order: flag the win, report success to the mystery manager, save, try the star awards, then
	/// notify OnGameWin listeners.
	/// </summary>
	public virtual void OnWin()
	{
        m_Won = true;

        MysteryManager.Instance.OnMinigameSuccess();

        Singleton<SaveGameManager>.Instance.SaveAllData();      

        if ( StarManager != null )
        {
            // Tries one costume star per name returned by the costume manager, in addition to the
            // level star.
            StarManager.TryComplete(StarType.CompleteLevel, string.Empty);
            
            List<string> allCostumesUsedNames = CostumeSystem.CostumeManager.Instance.GetAllCostumesUsedNames();
            foreach (string costumeUsedName in allCostumesUsedNames)
            {
                StarManager.TryComplete(StarType.CompleteCostume, costumeUsedName);
            }
        }

        if (OnGameWin != null)
        {
            OnGameWin();
        }
    }

    /// <summary>
    /// Does nothing without a current mystery. Otherwise it counts as a win for the result screen,
    /// but it does not raise OnGameWin.
    /// </summary>
    protected void RevealSelbevelSnackBox()
    {
        if (Singleton<MysteryManager>.Instance.CurrentMystery != null)
        {
            m_Won = true;

            AudioManager.Instance.Play(AudioID_Global.mg_global_scoobysnackbox_found);
            // Setting 1 marks the location's snack mode, which CheckIfSelbevelSnackMode reads
            // through IsSelbevelSnackModeCompleted.
            Singleton<MysteryManager>.Instance.CurrentMystery.CurrentLocation.m_SelbevelSnackMode = 1;

            if (OnSelbevelSnackBoxFound != null)
            {
                OnSelbevelSnackBoxFound();
            }

            HintManager.Instance.EndGame();
        }
    }

    /// <summary>
    /// The helper returns an index into probTable, which picks the matching result, so index 1
    /// returns 30.
    /// </summary>
    public int GetRandomNumberOfSelbevelSnacks() {

        int[] resultTable = { 25, 30, 35 };

        float[] probTable = { m_ProbabilitiesOf10, m_ProbabilitiesOf20, m_ProbabilitiesOf30 };

        int selectedResult = GenericFunctions.GetRandomElementInProbabilityList(probTable);

        return resultTable[selectedResult];
    }

    /// <summary>
    /// The layer name must exist. For a layer numbered 8, mask bit 1 &lt;&lt; 8 = 256 is set to
    /// show the layer and cleared to hide it.
    /// </summary>
    private void ShowLayer(string i_Layer, bool i_Show = true)
    {
        if(i_Show)
        {
            m_Camera.cullingMask |= (1 << LayerMask.NameToLayer(i_Layer));
        }
        else
        {
            m_Camera.cullingMask &= ~(1 << LayerMask.NameToLayer(i_Layer));
        }
    }

    /// <summary>
    /// Returns at once; the popup appears about 0.5 seconds later.
    /// </summary>
    public void ShowResultScreen()
    {
        StartCoroutine(DelayResultScreen());
    }

    /// <summary>
    /// WaitForSeconds uses scaled time, so with Time.timeScale at 0 the popup never appears.
    /// </summary>
    IEnumerator DelayResultScreen()
    {
        yield return new WaitForSeconds(0.5f);

        InternalShowResultScreen();
    }

    /// <summary>
    /// If the fetched window is not a ResultPopup, it is left open but unconfigured.
    /// </summary>
    void InternalShowResultScreen()
    {
        Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.ResultPopup);
        ResultPopup resultWindow = Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.ResultPopup) as ResultPopup;
        if (resultWindow != null)
        {
            resultWindow.SetMinigame(this);
            if (m_Won)
            {
                resultWindow.Win();
            }
            else
            {
                resultWindow.Lose();
            }
        }
    }

    /// <summary>
    /// Three outcomes: a matching cutscene plays with the callback on completion, or a cutscene
    /// already showing gets the callback added to its completion, or the callback runs immediately.
    /// In demo mode or with no mystery, the callback runs immediately.
    /// </summary>
    public void TriggerCutscene(CutsceneTriggerType i_Type, string i_Condition = "", System.Action i_Callback = null)
    {
        bool cutscenePlayed = false;
        if (!ApplicationManager.Instance.m_Demo && MysteryManager.Instance.CurrentMystery != null)
	    {
            CutsceneTriggerEvent cutsceneEvent = MysteryManager.Instance.CurrentMystery.CurrentLocation.GetCutsceneEvent(i_Type, i_Condition);            
            if (cutsceneEvent != null)
            {
                ShowCutscene(cutsceneEvent.m_CutsceneName, i_Callback);
                cutscenePlayed = true;
            }
            else if (CutsceneSystem.CutsceneManager.Instance.IsShowingCutscenes()) 
            {
                // The callback is added to the current cutscene's completion instead of starting a
                // new one.
                CutsceneSystem.CutsceneManager.Instance.OnCutsceneComplete += i_Callback;
                cutscenePlayed = true;            
            }
        }

        // A null callback is simply skipped on every path.
        if (!cutscenePlayed && i_Callback != null)
        {
            i_Callback();
        }
    }

    /// <summary>
    /// Uses an empty condition string for the lookup.
    /// </summary>
    public void TriggerCutscene(CutsceneTriggerType i_Type, System.Action i_Callback = null)
    {
        TriggerCutscene(i_Type, string.Empty, i_Callback);
    }

    /// <summary>
    /// Hides the Cutscene layer from this camera while the cutscene plays; OnCutsceneEnded shows it
    /// again.
    /// </summary>
    public void ShowCutscene(string i_Name, System.Action i_Callback = null)
    {
        ShowLayer("Cutscene", false);
        bool play = false;
        if (MysteryManager.Instance.CurrentMystery != null)
        {
            // The play flag passed to StartCutsceneByName is the location's completed flag, and it
            // is false when there is no current mystery.
            play = MysteryManager.Instance.CurrentMystery.CurrentLocation.m_Completed;
        }

        CutsceneSystem.CutsceneManager.Instance.StartCutsceneByName(i_Name, play);
        CutsceneSystem.CutsceneManager.Instance.OnCutsceneComplete += OnCutsceneEnded;
        if (i_Callback != null)
        {
            CutsceneSystem.CutsceneManager.Instance.OnCutsceneComplete += i_Callback;
        }
    }

    /// <summary>
    /// Unsubscribes itself so each ShowCutscene restores the layer once.
    /// </summary>
    private void OnCutsceneEnded()
    {
        CutsceneSystem.CutsceneManager.Instance.OnCutsceneComplete -= OnCutsceneEnded;
        ShowLayer("Cutscene");
    }

    /// <summary>
    /// Empty hooks that Start subscribes to the flow manager's pause and resume events.
    /// </summary>
    protected virtual void OnPause()
    {
    }
    protected virtual void OnResume()
    {

    }

    /// <summary>
    /// Without a current mystery and minigame data, the inspector values of the three weights stay
    /// in use.
    /// </summary>
    protected virtual void FetchAttributes()
    {       
        if (Singleton<MysteryManager>.Instance.CurrentMystery != null && Singleton<MysteryManager>.Instance.CurrentMystery.CurrentMinigameData != null 
            && Singleton<MysteryManager>.Instance.CurrentMystery.CurrentMinigameData != null)
        {
            MinigameDataWrapper minigameData = Singleton<MysteryManager>.Instance.CurrentMystery.CurrentMinigameDataWrapper;
            m_ProbabilitiesOf10 = minigameData.m_ProbabilitiesOf10;
            m_ProbabilitiesOf20 = minigameData.m_ProbabilitiesOf20;
            m_ProbabilitiesOf30 = minigameData.m_ProbabilitiesOf30;
        }              
    }
}
