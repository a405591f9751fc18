/*
 * Runs a loading screen that turns static request fields, set by callers before the window opens,
 * into a queue of coroutine steps and runs them one at a time until the queue is empty, then
 * closes. Start builds the queue: bundle unload and load, a load of the Navigation scene,
 * caller-supplied operations, the target scene, a minimum-display wait and the switch to the next
 * window. WindowIdle starts each step through PerformNextStep and also drives an error timer that
 * raises a retry popup. Several static fields are reset once their step has used them. On close
 * the window switches music and fires the OnClosed and WaitForLoad callbacks.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using RenneVan;
using TMPro;

namespace DRAVATRO
{
    public sealed class LoadingWindow : BaseWindow
    {
        #region Sub class

#pragma warning disable CS0628

        #endregion

        #region Delegates

        /// <summary>
        /// Each step is a coroutine; a multicast combination of these is split into separate queued
        /// steps in Start.
        /// </summary>
        public delegate IEnumerator LoadingOperation();

#pragma warning restore CS0628

        #endregion

        #region Fields

        /// <summary>
        /// Seconds that may pass without bundle progress before the error popup appears.
        /// </summary>
        private const float ERROR_TIME = 8f;

        public System.Action OnClosed;
        /// <summary>
        /// Set by Retry so WindowClosed keeps the pending bundle list for the IntroLoadingWindow
        /// that replaces this one.
        /// </summary>
        private bool m_RetryBundlesDownload = false;

        public float ErrorTimer => m_ErrorTimer;

        #region Static Members

        /// <summary>
        /// Copied into every new queue and never cleared here, so its steps run on each load;
        /// m_LoadingOperations below is cleared after copying, so its steps run once.
        /// </summary>
        public static LoadingOperation m_StaticLoadingOperations;
        public static LoadingOperation m_LoadingOperations;
        /// <summary>
        /// Callbacks queued by WaitForLoad; WindowClosed invokes them and then clears the list.
        /// </summary>
        private static System.Action OnLoaded;

        #endregion

        [SerializeField] private ProgressBar m_LoadingBar;
        /// <summary>
        /// Minimum time in seconds the window stays open, measured by m_Timer from Start.
        /// </summary>
        [SerializeField, Header("Loading Window")] private float m_MinimumDisplayTime = 1f;

        private AsyncOperation m_LoadingOperation;
        /// <summary>
        /// The head of the list is the running step; it is removed only after it finishes.
        /// </summary>
        private LinkedList<LoadingOperation> m_OperationsToExcecute = new LinkedList<LoadingOperation>();
        private float m_Timer = 0f;
        private bool m_LoadingBundle = false;

        public TextMeshProUGUI m_Label;
        public TextMeshProUGUI m_FirstLoadLabel;

        public static AudioID_Global m_CurrentMusic = AudioID_Global.NONE;
        /// <summary>
        /// True while a step runs, so WindowIdle does not start a second step at the same time.
        /// </summary>
        private bool m_IsWaitingStep = false;

        private float m_ErrorTimer = 0f;
        private bool m_Error = false;

        /// <summary>
        /// Divisor in the progress bar formula, so each bundle covers an equal share of the bar.
        /// </summary>
        public static int m_NumberOfAssetBundlesToLoad = 1;
        private int m_NumberOfAssetBundlesLoaded = 0;

        private AudioID_Global m_NextMusic = AudioID_Global.NONE;

        public static WindowID.ID m_NextWindow = WindowID.ID.None;
        public static WindowID.ID m_ToRemove = WindowID.ID.None;
        public static SceneID.ID m_NextScene = SceneID.ID.None;
        public static FlowManager.GameState m_NextGameState = FlowManager.GameState.None;
        public static List<string> m_NextBundlesToLoad = new List<string>();
        public static List<string> m_NextBundlesToUnload = new List<string>();
        public static bool m_AddWindowBefore = false;
        public static bool m_DownloadingBundles = false;
        public static bool m_FirstLoad = true;

        /// <summary>
        /// Runs the callback at once when neither loading window is open; otherwise it defers the
        /// callback until WindowClosed fires OnLoaded.
        /// </summary>
        public static void WaitForLoad(System.Action i_Callback)
        {
            if (Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.LoadingWindow) == null &&
                Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.IntroLoadingWindow) == null)
            {
                i_Callback.Invoke();
            }
            else
            {
                OnLoaded += i_Callback;
            }
        }

        #endregion

        #region Init

        private void Start()
        {
            Singleton<FlowManager>.Instance.CalculateLoadTime();

            // Sets the bar to full when the window's outro begins, whatever the last reported
            // progress was.
            OnOutroEnter += FillProgressBar;
            if (m_Label != null)
            {
                if (Singleton<ProgressionManager>.Instance.FirstLaunch || m_DownloadingBundles)
                {
                    m_Label.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Selector_Downloading);
                    if (m_FirstLoadLabel != null)
                    {
                        m_FirstLoadLabel.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_NoInternet_Download);
                    }
                }
                else m_Label.text = Singleton<LocalizationManager>.Instance.GetString(LocID.id_Loading);
            }

            // Queue order with every option set and m_AddWindowBefore false: LoadBundles,
            // LoadEmptyLevel, static operations, one-shot operations, LoadNextScene,
            // WaitForEndOfMinimumTimer, LoadNextWindow. With m_AddWindowBefore true,
            // LoadNextWindow moves to just after LoadBundles.
            m_Timer = 0f;
            if (m_StaticLoadingOperations != null)
            {
                System.Delegate[] invocationList = m_StaticLoadingOperations.GetInvocationList();
                for (int i = 0; i < invocationList.Length; ++i)
                {
                    m_OperationsToExcecute.AddLast((LoadingOperation)invocationList[i]);
                }
            }
            if (m_LoadingOperations != null)
            {
                System.Delegate[] invocationList = m_LoadingOperations.GetInvocationList();
                for (int i = 0; i < invocationList.Length; ++i)
                {
                    m_OperationsToExcecute.AddLast((LoadingOperation)invocationList[i]);
                }
                m_LoadingOperations = null;
            }
            if (m_NextScene != SceneID.ID.None)
            {
                m_OperationsToExcecute.AddFirst(LoadEmptyLevel);
                m_OperationsToExcecute.AddLast(LoadNextScene);
            }
            m_OperationsToExcecute.AddLast(WaitForEndOfMinimumTimer);
            if (m_NextWindow != WindowID.ID.None)
            {
                if (m_AddWindowBefore) m_OperationsToExcecute.AddFirst(LoadNextWindow);
                else m_OperationsToExcecute.AddLast(LoadNextWindow);
            }

            if (m_NextBundlesToLoad.Count > 0 || m_NextBundlesToUnload.Count > 0)
            {
                m_OperationsToExcecute.AddFirst(LoadBundles);
            }

            // The game state changes here, before any step runs; m_NextGameState is only reset
            // later, in LoadNextWindow.
            if (m_NextGameState != FlowManager.GameState.None && Singleton<FlowManager>.Exists())
            {
                Singleton<FlowManager>.Instance.ChangeGameState(m_NextGameState);
            }

            m_IsWaitingStep = false;


            m_NextMusic = AudioID_Global.NONE;
            // Read now because LoadNextScene resets m_NextScene before WindowClosed needs the
            // music.
            m_NextMusic = GetMinigameMusic();

            Singleton<DRAVATRO.Audio.AudioManager>.Instance.Play(AudioID_Global.ui_scene_transition);
            // For the Navigation scene the logged name is the next window's id, because windows
            // rather than scenes tell sections apart there.
            string nextScene = m_NextScene == SceneID.ID.Navigation ? m_NextWindow.ToString() : m_NextScene.ToString();
            Dictionary<string, object> eventParameters = new Dictionary<string, object>()
                { {"Next_Scene", nextScene} };

            Singleton<FirebaseAnalyticsDispatcher>.Instance.LogEvent("App_Section", "Next_Scene", nextScene);

            // When the active scene is Navigation this reads the first active window, so at least
            // one window must be open.
            string previousScene = SceneManager.GetActiveScene().name != SceneID.ID.Navigation.ToString()
                ? SceneManager.GetActiveScene().name
                : Singleton<WindowManager>.Instance.ActiveWindows[0].ToString();
            eventParameters = new Dictionary<string, object>() { { "Previous_Scene", previousScene } };
            Singleton<FirebaseAnalyticsDispatcher>.Instance.LogEvent("App_Section", "Previous_Scene", previousScene);
        }

        #endregion

        public override bool OnBackButton()
        {
            return true;
        }

        #region Loading Window

        /// <summary>
        /// Adds Time.deltaTime to both timers on each call; the popup is raised once, because
        /// m_Error is not reset in this class.
        /// </summary>
        protected override void WindowIdle()
        {
            m_Timer += Time.deltaTime;
            m_ErrorTimer += Time.deltaTime;
            if (!m_Error && m_ErrorTimer >= ERROR_TIME)
            {
                Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.MessagePopup);
                MessagePopup popup = (MessagePopup)Singleton<WindowManager>.Instance.GetWindow(WindowID.ID.MessagePopup);
                if (popup != null)
                {
                    popup.SetInfoPopup(Singleton<LocalizationManager>.Instance.GetString(LocID.id_DownloadError_Title), Singleton<LocalizationManager>.Instance.GetString(LocID.id_DownloadError_Description));
                    // Closing the popup calls Retry.
                    popup.callbackEnd += Retry;
                }
                m_Error = true;
            }
            if (m_IsWaitingStep)
            {
                return;
            }

            // Starts the next step when no step is running, and closes the window once the queue
            // is empty.
            if (m_OperationsToExcecute.Count > 0)
            {
                StartCoroutine(PerformNextStep());
            }
            else
            {
                Close();
            }
        }

        /// <summary>
        /// Stops the running step coroutines, closes this window with the bundle list kept, and
        /// opens IntroLoadingWindow to run the download again.
        /// </summary>
        public void Retry()
        {
            m_ErrorTimer = 0f;
            m_RetryBundlesDownload = true;
            StopAllCoroutines();
            Close();
            Singleton<WindowManager>.Instance.AddWindow(WindowID.ID.IntroLoadingWindow);
        }

        /// <summary>
        /// The step runs as a nested coroutine, so this waits for it to finish before removing it
        /// from the queue.
        /// </summary>
        private IEnumerator PerformNextStep()
        {
            m_IsWaitingStep = true;
            yield return StartCoroutine(m_OperationsToExcecute.First.Value());
            // A failed bundle load emptied the queue: the window waits for the retry that replaces it.
            if (m_OperationsToExcecute.Count == 0) yield break;
            m_OperationsToExcecute.RemoveFirst();

            // Clearing the flag lets the next WindowIdle call start the following step.
            m_IsWaitingStep = false;
        }

        /// <summary>
        /// Queued at the front whenever a scene change is requested, so Navigation loads before the
        /// caller's operations and the target scene.
        /// </summary>
        private IEnumerator LoadEmptyLevel()
        {
            yield return SceneManager.LoadSceneAsync(SceneID.ID.Navigation.ToString());
        }

        private IEnumerator LoadNextScene()
        {
            string sceneName = m_NextScene.ToString();

            // The window named by m_ToRemove is removed before the scene loads; the request is
            // then reset so LoadNextWindow does not remove it again.
            Singleton<WindowManager>.Instance.RemoveWindow(m_ToRemove, true);
            m_ToRemove = WindowID.ID.None;
            m_LoadingOperation = SceneManager.LoadSceneAsync(sceneName);
            yield return m_LoadingOperation;
            // Reset after the load so a later loading window does not load the same scene again.
            m_NextScene = SceneID.ID.None;
        }

        /// <summary>
        /// Unloads first, then loads each requested bundle, preceded by its "_includeindemo"
        /// variant when one exists. The progress and loaded handlers are attached only for the load
        /// loop.
        /// </summary>
        private IEnumerator LoadBundles()
        {
            m_LoadingBundle = true;

            if (m_NextBundlesToUnload.Count > 0)
            {
                for (int i = 0; i < m_NextBundlesToUnload.Count; i++)
                {
                    yield return Singleton<AssetbundleManager>.Instance.UnloadAssetBundle(m_NextBundlesToUnload[i], true);
                }

                m_NextBundlesToUnload.Clear();
            }

            if (m_NextBundlesToLoad.Count > 0)
            {
                Singleton<AssetbundleManager>.Instance.RegisterOnBundleLoadingProgression(OnLoadBundleProgression);
                Singleton<AssetbundleManager>.Instance.RegisterOnBundleLoaded(OnBundleLoaded);

                for (int i = 0; i < m_NextBundlesToLoad.Count; i++)
                {
                    if (Singleton<AssetbundleManager>.Instance.CheckIfAssetBundleExists(m_NextBundlesToLoad[i] + "_includeindemo"))
                    {
                        yield return Singleton<AssetbundleManager>.Instance.LoadAssetBundle(m_NextBundlesToLoad[i] + "_includeindemo", null);
                    }
                    // The callback empties the queue, which PerformNextStep treats as a signal to
                    // stop advancing.
                    yield return Singleton<AssetbundleManager>.Instance.LoadAssetBundle(m_NextBundlesToLoad[i], () => m_OperationsToExcecute.Clear());
                }

                Singleton<AssetbundleManager>.Instance.UnregisterOnBundleLoadingProgression(OnLoadBundleProgression);
                Singleton<AssetbundleManager>.Instance.UnregisterOnBundleLoaded(OnBundleLoaded);
            }

            m_LoadingBundle = false;
        }

        /// <summary>
        /// Counts every bundle loaded while the handler is attached, including the "_includeindemo"
        /// variants.
        /// </summary>
        private void OnBundleLoaded(AssetBundle i_Bundle)
        {
            m_NumberOfAssetBundlesLoaded++;
        }

        private IEnumerator LoadNextWindow()
        {
            // Polls about once per frame while bundles load; in the queue orders built by Start
            // the bundles have already finished by this point.
            while (m_LoadingBundle)
            {
                yield return new WaitForSeconds(0f);
            }

            Singleton<WindowManager>.Instance.RemoveWindow(m_ToRemove, true);
            Singleton<WindowManager>.Instance.AddWindow(m_NextWindow);

            // Resets the static requests so the next loading window starts from a clean state;
            // m_FirstLoad stays false after the first window switch.
            m_NextWindow = WindowID.ID.None;
            m_ToRemove = WindowID.ID.None;
            m_NextGameState = FlowManager.GameState.None;
            m_AddWindowBefore = false;
            m_DownloadingBundles = false;
            m_FirstLoad = false;
        }

        /// <summary>
        /// Example: with a minimum of 1 s and m_Timer at 0.3 s, this waits 0.7 s; once the minimum
        /// has passed it finishes at once.
        /// </summary>
        private IEnumerator WaitForEndOfMinimumTimer()
        {
            float timeToWait = m_MinimumDisplayTime - m_Timer;
            if (timeToWait > 0)
            {
                yield return new WaitForSeconds(timeToWait);
            }
        }

        #endregion

        #region Utils

        /// <summary>
        /// Example: 4 bundles to load, 1 already loaded, current at 0.5 gives 0.5/4 + 1/4 = 0.375.
        /// Any progress resets the error timer, which keeps the popup away.
        /// </summary>
        private void OnLoadBundleProgression(float i_Progress)
        {
            if (m_LoadingBar != null)
            {
                m_LoadingBar.SetProgress(i_Progress / m_NumberOfAssetBundlesToLoad + (float)m_NumberOfAssetBundlesLoaded / (float)m_NumberOfAssetBundlesToLoad);
            }
            m_ErrorTimer = 0f;
        }

        private void FillProgressBar()
        {
            if (m_LoadingBar != null)
            {
                m_LoadingBar.SetProgress(1f);
            }
        }

        protected override void WindowClosed()
        {
            base.WindowClosed();
            // After a Retry the bundle list survives so the replacement window can load it again.
            if (!m_RetryBundlesDownload) m_NextBundlesToLoad.Clear();
            m_RetryBundlesDownload = false;

            m_NextBundlesToUnload.Clear();

            // Music changes when the next track differs or the current one has stopped; the next
            // track may be NONE.
            if (m_CurrentMusic != m_NextMusic || !Singleton<DRAVATRO.Audio.AudioManager>.Instance.IsPlaying(m_CurrentMusic))
            {
                if (Singleton<DRAVATRO.Audio.AudioManager>.Instance.IsPlaying(m_CurrentMusic))
                    Singleton<DRAVATRO.Audio.AudioManager>.Instance.Stop(m_CurrentMusic);

                m_CurrentMusic = m_NextMusic;
                Singleton<DRAVATRO.Audio.AudioManager>.Instance.Play(m_CurrentMusic);
            }

            if (OnClosed != null)
                OnClosed();

            // Fired after OnClosed; the list is then cleared, so each WaitForLoad callback runs
            // only once.
            if (OnLoaded != null) OnLoaded();
            OnLoaded = null;
        }

        /// <summary>
        /// Maps the requested scene to its music; scenes not listed give NONE. The local variable
        /// shares the field's name but does not set the field.
        /// </summary>
        public static AudioID_Global GetMinigameMusic()
        {
            AudioID_Global m_NextMusic = AudioID_Global.NONE;
            switch (m_NextScene)
            {
                case SceneID.ID.CupsShuffle:
                    m_NextMusic = AudioID_Global.mus_mg_3cupsshuffle;
                    break;

                case SceneID.ID.CupsShuffleBatman:
                    m_NextMusic = AudioID_Global.mus_mg_3cupsshuffle;
                    break;

                case SceneID.ID.FlashlightSearch:
                    m_NextMusic = AudioID_Global.mus_mg_flashlight;
                    break;

                case SceneID.ID.FredsTrap:
                    m_NextMusic = AudioID_Global.mus_mg_fredstrap;
                    break;

                case SceneID.ID.HiddenObjects:
                    m_NextMusic = AudioID_Global.mus_mg_hiddenobject;
                    break;

                case SceneID.ID.RipPuzzle:
                    m_NextMusic = AudioID_Global.mus_mg_puzzle;
                    break;

                case SceneID.ID.SandwichTower:
                    m_NextMusic = AudioID_Global.mus_mg_sandwichtower;
                    break;

                case SceneID.ID.SnackTime:
                    m_NextMusic = AudioID_Global.mus_mg_snacktime;
                    break;

                case SceneID.ID.CutscenePlayer:
                    m_NextMusic = AudioID_Global.NONE;
                    break;

                case SceneID.ID.DailyRewards:
                    m_NextMusic = AudioID_Global.mus_locationselector;
                    break;
            }
            return m_NextMusic;
        }

        #endregion
    }
}
