/*
 * Base class for one cutscene step: Cutscene creates it, calls OnStart once and OnExecute every
 * frame, and waits for OnEnd to report completion through OnCompleted. The base step cannot be
 * fast-forwarded.
 */
using System;
using UnityEngine;

namespace CutsceneSystem
{
    public class CutsceneEvent
    {
        private bool m_FastForward = false;
        private bool m_Done = false;

        #region GETTERS
        public bool FastForward { get { return m_FastForward; } }
        public bool Done { get { return m_Done; } }

        #endregion
        
        #region VARS

        protected Cutscene m_Cutscene;

        /// <summary>
        /// Set by Cutscene from the event data; a blocking event stops later events from starting
        /// until it completes.
        /// </summary>
        public bool BlockingEvent = false;

        public Action<CutsceneEvent> OnCompleted;

        #endregion

        public CutsceneEvent(Cutscene i_Cutscene)
        {
            m_Cutscene = i_Cutscene;
        }

        public virtual void OnStart() { }

        public virtual void OnExecute() { }

        /// <summary>
        /// OnCompleted fires at most once; Done turns later calls into no-ops.
        /// </summary>
        public virtual void OnEnd()
        {
            if (!Done)
            {
                if (OnCompleted != null)
                    OnCompleted(this);

                m_Done = true;
            }
            
        }

        public virtual void OnFastForward()
        {
            // Only records the skip; Cutscene then passes this event over in later fast-forwards.
            m_FastForward = true;
        }

        public virtual bool IsFastForwardable()
        {
            // Subclasses return true to allow skipping; one active event returning false makes the
            // whole cutscene not fast-forwardable.
            return false;
        }
    }
}
