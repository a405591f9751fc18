using System.Collections.Generic;
using UnityEngine;
using DRAVATRO;
using DRAVATRO.Audio;
using RenneVan;

namespace CutsceneSystem
{
    /// <summary>
    /// Class to handle multiple CutsceneSMS added to the cellphone
    /// </summary>
    public class CutsceneSMSCellphone : MonoBehaviour
    {
        [SerializeField]
        private Transform m_ScreenPanel = null;

        [SerializeField]
        private Transform m_VisualPanel = null;

        [SerializeField]
        private CutsceneSMS m_SMSPrefab = null;

        [SerializeField]
        private Transform m_EmptyTransformPrefab = null;

        [SerializeField, Range(1, 40)]
        private float m_HidingSpeed = 15.0f;

        private List<CutsceneSMS> m_SMSList = new List<CutsceneSMS>();

        /// <summary>
        /// Only used to look up characters by name.
        /// </summary>
        private Cutscene m_CurrentCutscene; //Just to recover character information

        private bool m_Hiding;

        private string m_LeftCharacter = null;
        private string m_RightCharacter = null;

        /// <summary>
        /// Init cellphone indicating the names of the left and right character
        /// </summary>
        /// <param name="i_Left">Left character name</param>
        /// <param name="i_Right">Right character name</param>
        public void Init(Cutscene i_Cutscene, string i_Left, string i_Right)
        {
            AudioManager.Instance.Play(AudioID_Global.seq_sms_message_alert);

            m_CurrentCutscene = i_Cutscene;

            m_LeftCharacter = i_Left;
            m_RightCharacter = i_Right;
        }

        //We use this to only play one sound per frame, be it left or right
        private bool m_SoundPlayingThisFrame;
        void Update()
        {
            m_SoundPlayingThisFrame = false;

            if (m_Hiding)
            {
                // Moves up every frame with no stop point.
                transform.position = new Vector3(transform.position.x, transform.position.y + m_HidingSpeed * Time.deltaTime, transform.position.z);
            }
        }

        /// <summary>
        /// Create a new sms and move previous up so the new one is visible
        /// </summary>
        /// <param name="i_Side"></param>
        /// <param name="i_EmojisCount"></param>
        public void AddSMS(SideType i_Side, int i_EmojisCount)
        {
            //Create child gameobject over the screen panel to move it instead of the prefab to position the 
            //last sms above, since we can't add emojis infinitely
            Transform container = Instantiate(m_EmptyTransformPrefab, m_ScreenPanel);
            // An x of -5 is set here and the y is kept, so the bubble follows this container.
            container.transform.localPosition = new Vector3(-5.0f, container.transform.localPosition.y, container.transform.localPosition.z);

            CutsceneSMS sms = Instantiate(m_SMSPrefab, m_VisualPanel);
            sms.Init(i_Side, i_EmojisCount, container);
            m_SMSList.Add(sms);

            sms.OnComplete += OnSMS_Complete;
        }

        /// <summary>
        /// Get character of the specified side
        /// </summary>
        /// <param name="i_Side">Side, left or right</param>
        /// <returns></returns>
        public CutsceneCharacter GetSideCharacter(SideType i_Side)
        {
            string character = m_LeftCharacter;
            if(i_Side == SideType.Right)
            {
                character = m_RightCharacter;
            }

            return m_CurrentCutscene.GetCharacter(character);
        }

        /// <summary>
        /// Play sound of emojis added depending on if the character is a villain or if he's going to continue talking
        /// </summary>
        /// <param name="i_Side">Left or right character</param>
        public void PlayEmojisSound(SideType i_Side)
        {
            if (!m_SoundPlayingThisFrame)
            {
                CutsceneCharacter cutsceneCharacter = GetSideCharacter(i_Side);

                //Check isVillain so it works with junk food characters too
                if (cutsceneCharacter == null || cutsceneCharacter.IsVillain)
                {
                    AudioManager.Instance.Play(AudioID_Global.seq_sms_message_villain);
                }
                else
                {
                    AudioManager.Instance.Play(AudioID_Global.seq_sms_message_kids);
                }
                m_SoundPlayingThisFrame = true;
            }
        }

        /// <summary>
        /// Check if this cellphone include the character passed
        /// </summary>
        /// <param name="i_Character"></param>
        /// <returns></returns>
        public bool IsCharacterIncluded(CutsceneCharacter i_Character)
        {
            // Compares names only.
            if(i_Character.CharacterName == m_LeftCharacter || i_Character.CharacterName == m_RightCharacter)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Get the last sms added on the specified side
        /// </summary>
        /// <param name="i_Side">Side, left or right</param>
        /// <returns>The sms, null if there isn't any</returns>
        public CutsceneSMS GetCurrentSMS(SideType i_Side)
        {
            // Searches from the newest, so the latest bubble on that side is returned.
            for (int i = m_SMSList.Count - 1; i >= 0; --i)
            {
                if (m_SMSList[i].Side == i_Side)
                {
                    return m_SMSList[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Disable cellphone when conversation stops
        /// </summary>
        public void Hide()
        {
            m_Hiding = true;
        }

        private void OnSMS_Complete(SideType i_Side)
        {
        }
    }
}
