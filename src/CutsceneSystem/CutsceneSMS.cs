using UnityEngine;
using UnityEngine.UI;
using System;

namespace CutsceneSystem
{
    /// <summary>
    /// Class to handle a single sms (the picture/s of one character) adding picture/s to a bubble
    /// </summary>
    public class CutsceneSMS : MonoBehaviour
    {
        [SerializeField]
        private HorizontalLayoutGroup m_Layout = null;

        [SerializeField]
        private CutsceneBubble m_Bubble = null;

        [SerializeField]
        private GameObject m_WaitingText = null;

        [SerializeField]
        private Image m_Background = null;

        [SerializeField]
        private Sprite m_LeftBackgroundSprite = null;

        [SerializeField]
        private Sprite m_RightBackgroundSprite = null;

        /// <summary>
        /// In world units per second, used to move toward the linked transform.
        /// </summary>
        [SerializeField, Range(1, 20)]
        private float m_MoveSpeed = 5.0f;

        private SideType m_Side; //Side of this sms, left or right
        public SideType Side { get { return m_Side; } }

        private Transform m_LinkedTransform; //The transform this object has to follow

        public Action<SideType> OnComplete; //Called when all emojis are shows

        void Update()
        {
            if (m_LinkedTransform != null)
            {
                // Moves at a limited speed, so a change of the container position shows as a
                // slide, not a jump.
                transform.position = Vector3.MoveTowards(transform.position, m_LinkedTransform.position, m_MoveSpeed * Time.deltaTime);
            }
        }

        /// <summary>
        /// Init the sms
        /// </summary>
        /// <param name="i_Side">Side of this sms</param>
        /// <param name="i_EmojisCount">How many emojis are going to be added in total</param>
        /// <param name="i_LinkedTransform">The transform this object has to follow</param>
        public void Init(SideType i_Side, int i_EmojisCount, Transform i_LinkedTransform)
        {
            m_LinkedTransform = i_LinkedTransform;
            m_Side = i_Side;

            m_WaitingText.gameObject.SetActive(true);

            TextAnchor alignment = TextAnchor.MiddleLeft;
            m_Background.sprite = m_LeftBackgroundSprite;
            if (i_Side == SideType.Right)
            {
                alignment = TextAnchor.MiddleRight;
                m_Background.sprite = m_RightBackgroundSprite;
            }

            // Starts at the panel origin and slides to the linked transform from there.
            transform.localPosition = Vector3.zero;

            m_Bubble.InitBubble(i_EmojisCount);

            RectTransform rectTransform = m_Bubble.RectTransform;
            // Resizes the bubble to the width it already has; the real width is set when the first
            // emojis arrive.
            Resize(rectTransform.sizeDelta.x);

            m_Layout.childAlignment = alignment;
        }

        /// <summary>
        /// Resize bubble
        /// </summary>
        /// <param name="i_Size"></param>
        private void Resize(float i_Size)
        {
            RectTransform rectTransform = m_Bubble.RectTransform;
            rectTransform.sizeDelta = new Vector2(i_Size, rectTransform.sizeDelta.y);
        }

        /// <summary>
        /// Add emojis to the picture
        /// </summary>
        /// <param name="i_Emojis"></param>
        public void AddEmojis(CutsceneResources.EmojisDataInfo i_Emojis)
        {
            // Only the first batch resizes the bubble and fades it in.
            if (m_Bubble.EmojisAdded == 0)
            {
                OnFirstEmojis_Added();
            }

            m_WaitingText.gameObject.SetActive(false);
            m_Bubble.AddEmojis(i_Emojis);

            // Setting center and then the side value seems to make the layout rebuild even when
            // the side value is unchanged.
            m_Layout.childAlignment = TextAnchor.MiddleCenter;
            m_Layout.childAlignment = m_Side == SideType.Left ? TextAnchor.MiddleLeft : TextAnchor.MiddleRight;

            // Fires once all emojis given to Init have been added.
            if(m_Bubble.Emojis == m_Bubble.EmojisAdded)
            {
                if(OnComplete != null)
                {
                    OnComplete(m_Side);
                }
            }
        }

        private void OnFirstEmojis_Added()
        {
            // 80 per emoji plus 20 of padding, for example 3 emojis gives a width of 260.
            float size = 80.0f * (m_Bubble.Emojis) + 20.0f;
            Resize(size);

            m_Bubble.FadeIn();
        }
    }
}
