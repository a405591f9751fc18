/*
 * Runs at most one tutorial at a time and records which tutorial types are done. A request for a
 * type that is not done and not already playing or queued either starts at once or waits in a FIFO
 * queue. Update starts the next queued request once the running one has completed and cleared
 * m_CurrentTutorial. Completion is saved through the save game manager, which is given LoadGame,
 * SaveGame and ResetData.
 */
using DRAVATRO;
using DRAVATRO.SaveGame;
using DRAVATRO.Serialization;
using System;
using System.Collections.Generic;
using System.IO;
using CostumeSystem;
using UnityEngine;

namespace TutorialSystem
{
    public class TutorialManager : Singleton<TutorialManager>
    {
        //
        // Member variables
        //

        private Tutorial m_CurrentTutorial = null;
        /// <summary>
        /// Maps each TutorialType, stored as its int value, to whether it is completed. Awake,
        /// ResetData and LoadGame all give every enum value an entry.
        /// </summary>
        private Dictionary<int, bool> m_TutorialTrackingBook = new Dictionary<int, bool>();
        /// <summary>
        /// Holds requests that arrive while a tutorial is running, in the order they arrive.
        /// </summary>
        private Queue<RequestInfo> m_RequestQueue = new Queue<RequestInfo>();


        //
        // Nested types
        //

        private class RequestInfo
        {
            /// <summary>
            /// The object that asked for the tutorial. It is handed to the Tutorial when the
            /// request starts.
            /// </summary>
            public ITutoriable m_Requester;
            public TutorialType m_TutorialType;

            public RequestInfo(ITutoriable i_Requester, TutorialType i_Type)
            {
                m_Requester = i_Requester;
                m_TutorialType = i_Type;
            }
        };


        //
        // Properties
        //

        public Tutorial CurrentTutorial => m_CurrentTutorial;


        /// <summary>
        /// Adds an entry set to not done for every enum name. This lets TryStartTutorial index the
        /// book directly without a key check.
        /// </summary>
        public override void Awake()
        {
            base.Awake();

            String[] types = Enum.GetNames(typeof(TutorialType));
            for (int ii = 0; ii < types.Length; ++ii)
            {
                TutorialType type = (TutorialType)Enum.Parse(typeof(TutorialType), types[ii]);
                m_TutorialTrackingBook.Add((int)type, false);
            }
        }

        /// <summary>
        /// Registers the load, save and reset handlers under this type's full name.
        /// </summary>
        private void Start()
        {
            //Save game registration
            SaveGameManager.Instance.Register(GetType().ToString(), LoadGame, SaveGame, ResetData);
        }

        private void Update()
        {
            // Starts at most one queued tutorial per frame, and only when none is running.
            if (m_CurrentTutorial == null && m_RequestQueue.Count > 0)
            {
                StartNextTutorial();
            }
        }


        public override void OnDestroy()
        {

        }


#region Public Interface

        /// <summary>
        /// The check for a planned tutorial means one type never appears twice among the running
        /// and queued tutorials. Calling again for a done type does nothing.
        /// </summary>
        public void TryStartTutorial(ITutoriable i_Requester, TutorialType i_Type)
        {
            //If the tutorial has not been done yet and isn't already planned at another request
            if (!m_TutorialTrackingBook[(int)i_Type] && !IsTutorialPlanned(i_Type))
            {
                RequestInfo request = new RequestInfo(i_Requester, i_Type);

                //If there is no running tutorial, start the requested one now
                if (m_CurrentTutorial == null)
                {
                    StartTutorial(i_Requester, i_Type);
                }
                //Otherwise append the request in the queue
                else
                {
                    m_RequestQueue.Enqueue(request);
                }
            }
        }


        /// <summary>
        /// Does nothing when no tutorial is running. Otherwise the running tutorial decides whether
        /// the type and state apply to it.
        /// </summary>
        public void TryCompleteState(TutorialType i_Type, int i_State)
        {
            if (m_CurrentTutorial != null)
            {
                m_CurrentTutorial.TryCompleteState(i_Type, i_State);
            }
        }


        /// <summary>
        /// Marks the type done even when it is not the running one. A later request for it is then
        /// ignored, and an entry for it still in the queue is started anyway.
        /// </summary>
        public void ForceCompleteTutorial(TutorialType i_Type)
        {
            if (m_CurrentTutorial != null &&
                m_CurrentTutorial.TutorialType == i_Type)
            {
                m_CurrentTutorial.ForceComplete();
            }

            m_TutorialTrackingBook[(int)i_Type] = true;
        }


        public bool IsAnyTutorialPlaying()
        {
            return m_CurrentTutorial != null;
        }


        public bool IsTutorialPlaying(TutorialType i_Type)
        {
            return m_CurrentTutorial != null && m_CurrentTutorial.TutorialType == i_Type;
        }


        /// <summary>
        /// The key check returns false for any int that has no entry, instead of throwing.
        /// </summary>
        public bool IsTutorialCompleted(TutorialType i_Type)
        {
            return m_TutorialTrackingBook.ContainsKey((int)i_Type) &&
                   m_TutorialTrackingBook[(int)i_Type];
        }


        /// <summary>
        /// Ends the running tutorial first, then marks every tracked type as done.
        /// </summary>
        public void SkipTutorials()
        {
            ForceCompleteCurrentTutorial();

            //Create a copy of the keys since the values will be modified while iterating over the collection
            var tutorialTypes = new List<int>();
            foreach (var key in m_TutorialTrackingBook.Keys)
            {
                tutorialTypes.Add(key);
            }

            foreach (var tutorialType in tutorialTypes)
            {
                m_TutorialTrackingBook[tutorialType] = true;
            }
        }


#endregion


#region Private Methods

        private void StartNextTutorial()
        {
            // Update calls this only when the queue is not empty, so Dequeue does not throw here.
            RequestInfo request = m_RequestQueue.Dequeue();
            StartTutorial(request.m_Requester, request.m_TutorialType);
        }


        private void StartTutorial(ITutoriable i_Requester, TutorialType i_Type)
        {
            // Subscribing here lets OnTutorialCompleted mark the type done and free the slot for
            // the next request.
            m_CurrentTutorial = new Tutorial(i_Requester, i_Type);
            m_CurrentTutorial.OnCompleted += OnTutorialCompleted;

            FirebaseAnalyticsDispatcher.Instance.LogEvent(
                "User_Experience",
                "User_Experience_Started",
                m_CurrentTutorial.TutorialType.ToString());

            WindowManager.Instance.AddWindow(WindowID.ID.TutorialWindow);
            TutorialWindow tutorialWindow = (TutorialWindow)WindowManager.Instance.GetWindow(WindowID.ID.TutorialWindow);

            // m_CurrentTutorial is already set, but the tutorial only starts once the window has
            // been found and given the tutorial.
            if (tutorialWindow != null)
            {
                tutorialWindow.SetTutorial(m_CurrentTutorial);
                m_CurrentTutorial.Start();
            }
        }


        private void ForceCompleteCurrentTutorial()
        {
            if (m_CurrentTutorial != null)
            {
                m_CurrentTutorial.ForceComplete();
            }
        }


        /// <summary>
        /// Returns true when the type is running or waiting anywhere in the queue.
        /// </summary>
        private bool IsTutorialPlanned(TutorialType i_Tutorial)
        {
            if (IsTutorialPlaying(i_Tutorial))
            {
                return true;
            }

            Queue<RequestInfo>.Enumerator iter = m_RequestQueue.GetEnumerator();
            while (iter.MoveNext())
            {
                if (iter.Current.m_TutorialType == i_Tutorial)
                {
                    return true;
                }
            }

            return false;
        }

#endregion


#region Callbacks

        private void OnTutorialCompleted()
        {
            // This reads the type from m_CurrentTutorial, so it must run before the field is
            // cleared below.
            m_TutorialTrackingBook[(int)m_CurrentTutorial.TutorialType] = true;

            FirebaseAnalyticsDispatcher.Instance.LogEvent(
                "User_Experience",
                "User_Experience_Completed",
                m_CurrentTutorial.TutorialType.ToString());

            WindowManager.Instance.RemoveWindow(WindowID.ID.TutorialWindow, false);

            // Clearing the field lets Update start the next queued request on a later frame.
            m_CurrentTutorial = null;
        }

#endregion


#region Save Game

        // Resets Save Game data to default values
        public void ResetData()
        {
            // Replaces the book instead of clearing it, then sets every type to not done, the same
            // as Awake.
            m_TutorialTrackingBook = new Dictionary<int, bool>();

            String[] types = Enum.GetNames(typeof(TutorialType));
            for (int ii = 0; ii < types.Length; ++ii)
            {
                TutorialType type = (TutorialType)Enum.Parse(typeof(TutorialType), types[ii]);
                m_TutorialTrackingBook.Add((int)type, false);
            }
        }


        // Saves the specific game data to the save game file
        public void SaveGame(BinaryWriter ao_OutputStream)
        {
            // Writes the whole book, including types that are not done.
            DravatroSerializer<Dictionary<int, bool>, int, bool>.Write(ao_OutputStream, m_TutorialTrackingBook);
        }


        // Loads the specific game data from the save game file
        public void LoadGame(BinaryReader ao_InputStream)
        {
            // Reading may replace the dictionary. The loop below then adds any enum value the save
            // lacks, set to not done, so later lookups by index still find a key.
            DravatroSerializer<Dictionary<int, bool>, int, bool>.Read(ao_InputStream, ref m_TutorialTrackingBook);

            String[] types = Enum.GetNames(typeof(TutorialType));
            for (int ii = 0; ii < types.Length; ++ii)
            {
                TutorialType type = (TutorialType)Enum.Parse(typeof(TutorialType), types[ii]);

                if (!m_TutorialTrackingBook.ContainsKey((int)type))
                {
                    m_TutorialTrackingBook.Add((int)type, false);
                }
            }
        }

#endregion
    }
}
