using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DRAVATRO;

namespace CutsceneSystem
{
    /// <summary>
    /// Manager to control the cutscenes. It is not supported to play two or more cutscenes together at this version,
    /// so you need to stop one cutscene to play another one
    /// </summary>
    public class CutsceneManager : Singleton<CutsceneManager>
    {
        /// <summary>
        /// Shared resources handed to every cutscene this manager creates.
        /// </summary>
        [SerializeField]
        private CutsceneResources m_Resources = null;

        public CutsceneResources Resources { get { return m_Resources; } }

        [SerializeField]
        private CutsceneDataHolder m_DataPrefab = null;

        /// <summary>
        /// Instantiated from m_DataPrefab in Awake, so it is null before Awake has run.
        /// </summary>
        private CutsceneDataHolder m_Data; //Data for all the cutscenes

        /// <summary>
        /// Also acts as the "busy" flag: a new request only starts when this is null.
        /// </summary>
        private Cutscene m_CurrentCutscene; //Current active cutscene, null if there isn't any

        /// <summary>
        /// Windows in this list stay visible while a cutscene plays.
        /// </summary>
        [SerializeField]
        private List<WindowID.ID> m_WindowsRemovingExceptions = null;

        /// <summary>
        /// A reference to the window manager's own list, taken when a cutscene starts and cleared
        /// when it ends.
        /// </summary>
        private List<WindowID.ID> m_ActiveWindows; //Windows that were active when cutscene started in order to restore it when it completes

        private Queue<QueuedCutsceneInfo> m_RequestQueue = new Queue<QueuedCutsceneInfo>();

        public Action OnPause;
        public Action OnCutsceneComplete;

        public override void Awake()
        {
            base.Awake();

            // Parented to the manager so the data lives and dies with it.
            m_Data = Instantiate(m_DataPrefab, this.transform);
        }

        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            // Only one cutscene runs at a time; queued requests wait until the current one has
            // cleared.
            if (m_CurrentCutscene != null)
            {
                m_CurrentCutscene.Update();
            }
            else if (m_RequestQueue.Count > 0)
            {
                // Picks up requests that were queued while a cutscene was playing.
                StartNextCutsceneInQueue();
            }
        }

        /// <summary>
        /// True hides the other windows and opens the cutscene window; false shows them again and
        /// closes it.
        /// </summary>
        private void ChangeUIState(bool i_CutsceneState)
        {
            if (m_ActiveWindows != null)
            {
                for (int i = 0; i < m_ActiveWindows.Count; ++i)
                {
                    if (!m_WindowsRemovingExceptions.Contains(m_ActiveWindows[i]))
                    {
                        // Any window whose ID name contains "Selector" is never hidden or shown
                        // here.
                        if (!m_ActiveWindows[i].ToString().Contains("Selector"))
                        {
                            BaseWindow window = WindowManager.Instance.GetWindow(m_ActiveWindows[i]);
                            if (window != null)
                            {
                                window.gameObject.SetActive(!i_CutsceneState);
                            }
                        }
                    }
                }
            }

            if (i_CutsceneState)
            {
                WindowManager.Instance.AddWindow(WindowID.ID.CutsceneWindow, null);
            }
            else
            {
                WindowManager.Instance.RemoveWindow(WindowID.ID.CutsceneWindow, false);
            }
        }

        private void StartNextCutsceneInQueue()
        {
            QueuedCutsceneInfo currentCutscene = m_RequestQueue.Dequeue();

            // The game state is changed and paused before the UI swap, and both are undone in
            // OnCutsceneCompleted.
            FlowManager.Instance.ChangeGameState(FlowManager.GameState.Cutscene);
            FlowManager.Instance.Pause();

            m_ActiveWindows = WindowManager.Instance.ActiveWindows;
            ChangeUIState(true);

            CutsceneWindow window = (CutsceneWindow)WindowManager.Instance.GetWindow(WindowID.ID.CutsceneWindow);
            // Casts without a check, so the cutscene window must exist once ChangeUIState(true)
            // has added it.
            window.ShowSkipButton(currentCutscene.m_Skippable);

            //Start cutscene
            m_CurrentCutscene = new Cutscene(m_Resources, window, m_Data.GetCutsceneData(currentCutscene.m_Name));
            // OnPause is never unsubscribed, unlike OnCompleted; the cutscene is dropped anyway
            // once it completes.
            m_CurrentCutscene.OnPause += Pause;
            m_CurrentCutscene.OnCompleted += OnCutsceneCompleted;
        }

        /// <summary>
        /// Start a cutscene by name
        /// </summary>
        /// <param name="i_Name">Cutscene name (CaseSensitive)</param>
        /// <param name="i_Skippable">True if cutscne can be skipped by tapping</param>
        public void StartCutsceneByName(string i_Name, bool i_Skippable = false)
        {
            // Names are queued even when nothing is playing, so the same dequeue path handles
            // every start.
            m_RequestQueue.Enqueue(new QueuedCutsceneInfo(i_Name, i_Skippable));

            //If there are no other cutscenes being played, start it
            if (m_CurrentCutscene == null)
            {
                StartNextCutsceneInQueue();
            }
        }

        /// <summary>
        /// Skip current cutscene
        /// </summary>
        public void SkipCurrentCutscene()
        {
            // Throws when no cutscene is playing; callers must check IsShowingCutscenes first.
            m_CurrentCutscene.OnCutsceneEnd();
        }

        /// <summary>
        /// Get if there are any cutscenes being shown
        /// </summary>
        /// <returns></returns>
        public bool IsShowingCutscenes()
        {
            // Counts queued requests as well, so this stays true between two queued cutscenes.
            return (m_CurrentCutscene != null || m_RequestQueue.Count > 0);
        }

        /// <summary>
        /// Disable fade so there will be no flash between cutscenes. Used when player already saw the 
        /// area animations previous to the cutscene to create the illusion that it's only one animation
        /// </summary>
        public void DisableFade()
        {
            // Acts on the current cutscene only and throws when none is playing.
            m_CurrentCutscene.View.EnableFade(false);
        }

        public void Resume()
        {
            if (m_CurrentCutscene != null)
            {
                m_CurrentCutscene.Resume();
            }
        }

        private void OnCutsceneCompleted()
        {
            // Unsubscribe and clear before anything else so the next queued cutscene can start
            // below.
            m_CurrentCutscene.OnCompleted -= OnCutsceneCompleted;
            m_CurrentCutscene = null;

            ChangeUIState(false);
            m_ActiveWindows = null;

            FlowManager.Instance.ReturnToPreviousGameState();
            FlowManager.Instance.Resume();

            //Only execute action when cutscene is finished, not when the queue is finished
            if (m_RequestQueue.Count == 0)
            {
                if(OnCutsceneComplete != null)
                {
                    OnCutsceneComplete();
                }
            }
            else
            {
                //Start next cutscene until the queue finishes
                StartNextCutsceneInQueue();
            }
        }

        /// <summary>
        /// One pending request: the cutscene name and whether it can be skipped.
        /// </summary>
        private class QueuedCutsceneInfo
        {
            public bool m_Skippable;
            public string m_Name = string.Empty;

            public QueuedCutsceneInfo (string i_Name, bool i_Skippable)
            {
                m_Name = i_Name;
                m_Skippable = i_Skippable;
            }
        }

        private void Pause()
        {
            if (OnPause != null)
            {
                OnPause();
            }
        }
    }
}
