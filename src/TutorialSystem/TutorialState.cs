/*
 * Holds the data for one step of a tutorial: its number, flags for fading, input blocking and
 * text, the items the player can interact with, and a completion callback. Calling Complete passes
 * the state to whatever handler is subscribed to OnCompleted.
 */
using System;
using System.Collections.Generic;

namespace TutorialSystem
{
    public class TutorialState
    {
        //
        // Member Variables
        //

        private int m_State = -1;
        public bool m_FinalState;
        public bool m_KeepText;
        public bool m_UseAlternateFade;
        public bool m_KeepItems;
        public bool m_KeepFade;
        public bool m_NextButton;
        public float m_Delay;
        public bool m_DisableInputDuringDelay;
        /// <summary>
        /// Receives the completed state itself, so one handler can tell which step finished by
        /// reading State.
        /// </summary>
        public Action<TutorialState> OnCompleted;

        // Fading
        public bool m_Fading = true;

        // Input
        public bool m_BlockInputs = true;
        public List<TutorialInteractiveItem> m_InteractiveItems = new List<TutorialInteractiveItem>();

        // Text
        public string m_Text = string.Empty;

        public string m_LayerName = "UI";
        public string m_SpecificChildName = string.Empty;

        public bool m_DarkenDuringDelay = true;

        /// <summary>
        /// m_State keeps -1 only until this constructor runs, so State always returns the number
        /// passed in here.
        /// </summary>
        public TutorialState(int i_State)
        {
            m_State = i_State;
        }


        //
        // Properties
        //

        public int State => m_State;


        //
        // Public Methods
        //

        public void Complete()
        {
            // With no subscriber, Complete does nothing.
            if (OnCompleted != null)
            {
                OnCompleted(this);
            }
        }
    }
}
