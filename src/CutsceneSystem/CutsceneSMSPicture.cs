using UnityEngine;
using UnityEngine.UI;

namespace CutsceneSystem
{
    /// <summary>
    /// A single sms picture (PlayerA or PlayerB), to which emojis are going to be added
    /// </summary>
    public class CutsceneSMSPicture : MonoBehaviour
    { 
        [SerializeField]
        private Image m_Picture = null;

        /// <summary>
        /// Set sprite of the picture to specified one
        /// </summary>
        /// <param name="i_Picture">Sprite to be shown on the picture</param>
        public void SetPicture(Sprite i_Picture)
        {
            m_Picture.sprite = i_Picture;
        }
    }
}
