/*
 * Plays a cutscene as a sequence of events that a factory builds from CutsceneData. Each Update
 * executes every active event, drops those that reported completion, and, when no blocking event
 * is pending, starts events in order: non-blocking ones chain straight into the next, and a
 * blocking one stops the chain until it completes. Events look up characters, items and FX by name
 * here and spawn speech bubbles on the view. A fast-forward request from the view skips active
 * events and keeps starting and skipping further ones until one refuses or the data runs out.
 * After the last event, remaining characters return to the pool and OnCompleted fires.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CutsceneSystem
{
    /// <summary>
    /// Contains and controls all the events of a cutscene
    /// </summary>
    public class Cutscene
    {
        #region VARS

        private CutsceneWindow m_View = null;
        private CutsceneResources m_Resources = null;

        private CutsceneEventFactory m_EventFactory = new CutsceneEventFactory();

        private CutsceneData m_CutsceneData = null;

        private List<CutsceneEvent> m_CurrentEvents = new List<CutsceneEvent>();
        /// <summary>
        /// Completed events wait here and leave m_CurrentEvents in FinishEvents, so the list is not
        /// changed while Update loops over it.
        /// </summary>
        private List<CutsceneEvent> m_EventsToFinish = new List<CutsceneEvent>();
        /// <summary>
        /// At most one blocking event at a time; while it is set, Update starts no new events.
        /// </summary>
        private CutsceneEvent       m_BlockingEvent = null;
        private bool                m_Paused = false;
        /// <summary>
        /// Index into m_CutsceneData.m_Events of the next event to start; the constructor sets it
        /// to 0.
        /// </summary>
        private int                 m_NextEvent = -1;

        /// <summary>
        /// Once set, Update does nothing.
        /// </summary>
        private bool m_Finished = false;

        private CutsceneCharacter m_SpeakingCharacter = null;

        private Dictionary<string, CutsceneCharacter> m_Characters = new Dictionary<string, CutsceneCharacter>();
        private Dictionary<string, CutsceneItem> m_Items = new Dictionary<string, CutsceneItem>();
        private Dictionary<string, GameObject> m_FXs = new Dictionary<string, GameObject>();

        public Action OnPause;
        public Action OnResume;
        public Action OnCompleted;

        #endregion
        #region GETTERS

        public CutsceneResources Resources { get { return m_Resources; } }
        public CutsceneWindow View { get { return m_View; } }
        public CutsceneCharacter SpeakingCharacter { get { return m_SpeakingCharacter; } }

        #endregion

        #region CUTSCENE MANAGEMENT

        public Cutscene(CutsceneResources i_Resources, CutsceneWindow i_View, CutsceneData i_Data)
        {
            m_Resources = i_Resources;
            m_View = i_View;

            m_CutsceneData = i_Data;
            m_NextEvent = 0;

            m_View.Skippable = i_Data.m_Skippable;
            // Fast-forward requests from the view go to OnFastForward.
            m_View.OnFastForward += OnFastForward;
        }

        public void Update()
        {
            if (!m_Finished)
            {
                for (int i = 0; i < m_CurrentEvents.Count; i++)
                {
                    m_CurrentEvents[i].OnExecute();
                }

                FinishEvents();

                // Completions are processed first, so a blocking event that ends this frame lets
                // the next events start in the same frame.
                if (m_BlockingEvent == null)
                {
                    StartNextEvent();
                }

                if (m_View != null)
                {
                    UpdateFastForwardable();
                }
            }
        }

        #endregion

        #region CHARACTER MANAGEMENT

        public void AddCharacter(CutsceneCharacter i_Character)
        {
            // Dictionary.Add throws ArgumentException on a duplicate name, unlike AddFX, which
            // ignores duplicates.
            m_Characters.Add(i_Character.CharacterName, i_Character);
        }

        public CutsceneCharacter GetCharacter(string i_Name)
        {
            if (m_Characters.ContainsKey(i_Name))
                return m_Characters[i_Name];

            return null;
        }

        /// <summary>
        /// Only removes the name from the lookup; the character is neither pooled nor destroyed.
        /// </summary>
        public void RemoveCharacter(string i_Name)
        {
            if (m_Characters.ContainsKey(i_Name))
            {
                m_Characters.Remove(i_Name);
            }
        }

        #endregion

        #region ITEMS MANAGEMENT

        public void AddItem(CutsceneItem i_Item)
        {
            m_Items.Add(i_Item.ItemName, i_Item);
        }

        public CutsceneItem GetItem(string i_Name)
        {
            if (m_Items.ContainsKey(i_Name))
            {
                return m_Items[i_Name];
            }

            return null;
        }

        public void RemoveItem(string i_Name)
        {
            if (m_Items.ContainsKey(i_Name))
            {
                m_Items.Remove(i_Name);
            }
        }

        #endregion

        #region FXs MANAGEMENT

        public void AddFX(GameObject i_FX)
        {
            // FX are keyed by GameObject name; a second object with the same name is ignored, not
            // stored.
            if (!m_FXs.ContainsKey(i_FX.name))
            {
                m_FXs.Add(i_FX.name, i_FX);
            }
        }

        public void RemoveFX(string i_Name)
        {
            if (m_FXs.ContainsKey(i_Name))
            {
                // Unlike characters and items, a removed FX is also destroyed.
                UnityEngine.Object.Destroy(m_FXs[i_Name]);
                m_FXs.Remove(i_Name);
            }
        }

        #endregion

        #region POOL MANAGEMENT

        /// <summary>
        /// Run at cutscene end; every character still registered goes back to the pool, though the
        /// dictionary keeps its entries.
        /// </summary>
        private void PoolRemainingCharacters()
        {
            foreach (KeyValuePair<string, CutsceneCharacter> character in m_Characters)
            {
                PoolCharacter(character.Value);
            }
        }

        public void PoolCharacter(CutsceneCharacter i_Character)
        {
            PoolManager.Instance.PoolObject(i_Character.gameObject);
            // Scale is reset to one after pooling, so a mirrored scale does not carry over to the
            // next use.
            i_Character.transform.localScale = Vector3.one;
        }

        #endregion

        #region BUBBLE MANAGEMENT

        public CutsceneBubble AddBubble(CutsceneCharacter i_Character, Vector2 i_Offset, int i_Emojis, bool i_Inverted)
        {
            // The bubble is parented under the view's Elements container.
            CutsceneBubble bubble = GameObject.Instantiate(Resources.SpeakBubble, View.Elements);
            float directionMult = 1f;
            if (i_Inverted)
            {
                directionMult = -1f;
            }
            
            // World x and y come from the character's BubblePosition plus the offset; local z is
            // then forced to -200 while keeping x and y.
            bubble.transform.position = new Vector3(i_Character.BubblePosition.position.x + i_Offset.x, i_Character.BubblePosition.position.y + i_Offset.y, 0);
            bubble.transform.localPosition = new Vector3(bubble.transform.localPosition.x, bubble.transform.localPosition.y, -200);
            // The x scale sign is the side's integer value times the direction: with a side value
            // of 1 and i_Inverted true the factor is -1, flipping the bubble.
            bubble.transform.localScale = new Vector3(bubble.transform.localScale.x * (int)i_Character.Side * directionMult, bubble.transform.localScale.y, bubble.transform.localScale.z);

            bubble.InitBubble(i_Emojis);
            i_Character.SpeakBubble = bubble;
            // The last character given a bubble becomes SpeakingCharacter; RemoveBubble does not
            // clear it.
            m_SpeakingCharacter = i_Character;
            return bubble;
        }

        public void RemoveBubble(CutsceneCharacter i_Character)
        {
            if (i_Character.SpeakBubble != null)
            {
                // FadeOut only starts the OUT animations; the bubble destroys itself in
                // OnFadeOutComplete, so the reference is dropped now.
                i_Character.SpeakBubble.FadeOut();
                i_Character.SpeakBubble = null;
            }
        }

        public void RemoveBubbles()
        {
            foreach (KeyValuePair<string, CutsceneCharacter> character in m_Characters)
            {
                if (character.Value.SpeakBubble != null)
                {
                    RemoveBubble(character.Value);
                }
            }
        }

        #endregion

        #region PAUSE & FAST FORWARD

        public void Pause()
        {
            // Pause and Resume only flip the flag and raise events; Update does not read m_Paused.
            if (!m_Paused)
            {
                m_Paused = true;

                if (OnPause != null)
                {
                    OnPause();
                }
            }
        }

        public void Resume()
        {
            if (m_Paused)
            {
                m_Paused = false;

                if (OnResume != null)
                {
                    OnResume();
                }
            }
        }

        /// <summary>
        /// Starts events from m_NextEvent, recursing while they are non-blocking: with [A, B
        /// non-blocking, C blocking, D], one call starts A, B and C and leaves D. With no events
        /// left it ends the cutscene.
        /// </summary>
        private void StartNextEvent()
        {
            if (m_NextEvent < m_CutsceneData.m_Events.Count)
            {
                CutsceneEvent evt = m_EventFactory.CreateEvent(this, m_CutsceneData.m_Events[m_NextEvent]);
                evt.BlockingEvent = m_CutsceneData.m_Events[m_NextEvent].m_Blocking;
                // Subscribed before OnStart, so an event that completes inside OnStart is still
                // recorded.
                evt.OnCompleted += OnEventCompleted;

                m_CurrentEvents.Add(evt);

                evt.OnStart();

                m_NextEvent++;

                if (!evt.BlockingEvent)
                {
                    StartNextEvent();
                }
                else
                {
                    m_BlockingEvent = evt;
                }
            }
            else
            {
                OnCutsceneEnd();
            }
        }

        private void FinishEvents()
        {
            for (int i = 0; i < m_EventsToFinish.Count; i++)
            {
                m_CurrentEvents.Remove(m_EventsToFinish[i]);
            }
        }

        /// <summary>
        /// Stops at the first active event that is not yet skipped and cannot be, returning false;
        /// events earlier in the list have already been fast-forwarded by then.
        /// </summary>
        private bool FastForwardCurrentEvents()
        {
            for (int i = 0; i < m_CurrentEvents.Count; i++)
            {
                if (!m_CurrentEvents[i].FastForward)
                {
                    if (!m_CurrentEvents[i].IsFastForwardable())
                    {
                        return false;
                    }

                    m_CurrentEvents[i].OnFastForward();
                }
            }
            return true;

        }
        
        public bool IsFastForwardable()
        {
            // No active events means false, so the view offers no fast-forward between events.
            if (m_CurrentEvents.Count == 0)
            {
                return false;
            }

            for (int i = 0; i < m_CurrentEvents.Count; i++)
            {
                if (!m_CurrentEvents[i].IsFastForwardable())
                {
                    return false;
                }
            }

            return true;
        }
        

        private void UpdateFastForwardable()
        {
            m_View.FastForwardable = IsFastForwardable();
        }


        private void OnEventCompleted(CutsceneEvent i_Event)
        {
            i_Event.OnCompleted -= OnEventCompleted;
            m_EventsToFinish.Add(i_Event);

            if (i_Event == m_BlockingEvent)
            {
                m_BlockingEvent = null;
            }
        }

        /// <summary>
        /// result true means stop: the loop keeps starting the next event and skipping all active
        /// ones until one refuses or every event in the data has been started.
        /// </summary>
        private void OnFastForward()
        {
            bool result = !FastForwardCurrentEvents();

            while (!result)
            {
                // Called here regardless of m_BlockingEvent, so fast-forward can start events
                // beyond a blocking one.
                StartNextEvent();
                result = !FastForwardCurrentEvents();
                if (m_NextEvent >= m_CutsceneData.m_Events.Count)
                {
                    result = true;
                }
            }
        }

        /// <summary>
        /// Reached from StartNextEvent once all events are started; m_Finished then stops Update.
        /// </summary>
        public void OnCutsceneEnd()
        {
            PoolRemainingCharacters();

            m_Finished = true;

            if (OnCompleted != null)
            {
                OnCompleted();
            }
        }

        #endregion
    }
}
