/*
 * Takes a named character off the cutscene. It plays the exit sound, sets the exit animation
 * triggers and fades the character to black, or skips the fade when the data asks for an instant
 * exit. The fade's callback sets m_Finished, and the next OnExecute then ends the event. OnEnd
 * resets the same triggers, hands the character to PoolCharacter and removes it from the cutscene
 * by name.
 */
using DRAVATRO;
using UnityEngine;

namespace CutsceneSystem
{
    public class HideCharacterEvent : CutsceneEvent
    {
        private HideCharacterEventData m_Data;

        private CutsceneCharacter m_Character;
        private bool m_Finished;

        public HideCharacterEvent(Cutscene i_Cutscene, HideCharacterEventData i_Data) : base(i_Cutscene)
        {
            m_Data = i_Data;
        }

        public override void OnStart()
        {
            base.OnStart();

            // The flag turns true only through OnLeft, so it is cleared on every start.
            m_Finished = false;

            m_Character = m_Cutscene.GetCharacter(m_Data.Name);
            // If no character is found, m_Finished stays false, and this OnExecute override never
            // calls OnEnd.
            if (m_Character != null)
            {
                Singleton<DRAVATRO.Audio.AudioManager>.Instance.Play(RenneVan.AudioID_Global.seq_dialog_character_out);
                if (!m_Data.Instant)
                {
                    // All ten exit trigger names are set at once, and OnEnd resets exactly this
                    // list, so a name added here must be added there too.
                    m_Character.SetTrigger("IdleOut");
                    m_Character.SetTrigger("IdleOUT");
                    m_Character.SetTrigger("Texto.IdleOUT");
                    m_Character.SetTrigger("ExplanationOut");
                    m_Character.SetTrigger("PuzzleOut");
                    m_Character.SetTrigger("ExplanationOut.RT");
                    m_Character.SetTrigger("IdleOut.RT");
                    m_Character.SetTrigger("FredsTrap.IdleOUT");
                    m_Character.SetTrigger("FredsTrap.IntroOUT");
                    m_Character.SetTrigger("FredsTrap.EndingOUT");

                    m_Character.FadeToBlack(m_Data.FadeTime, OnLeft);
                }
                else
                    OnLeft();
            }
        }

        public override void OnExecute()
        {
            if (m_Finished)
                OnEnd();
        }

        public override void OnEnd()
        {
            if (m_Character != null)
            {
                m_Character.ResetTrigger("IdleOut");
                m_Character.ResetTrigger("IdleOUT");
                m_Character.ResetTrigger("Texto.IdleOUT");
                m_Character.ResetTrigger("ExplanationOut");
                m_Character.ResetTrigger("PuzzleOut");
                m_Character.ResetTrigger("ExplanationOut.RT");
                m_Character.ResetTrigger("IdleOut.RT");
                m_Character.ResetTrigger("FredsTrap.IdleOUT");
                m_Character.ResetTrigger("FredsTrap.IntroOUT");
                m_Character.ResetTrigger("FredsTrap.EndingOUT");

                // Triggers are reset before pooling so that none stays pending on the character
                // handed to PoolCharacter.
                m_Cutscene.PoolCharacter(m_Character);
            }
            // Runs even when no character was found, removing whatever is registered under that
            // name.
            m_Cutscene.RemoveCharacter(m_Data.Name);

            base.OnEnd();
        }

        private void OnLeft()
        {
            m_Finished = true;
        }
    }
}
