/*
 * Serializable pairing of a sound event path with the mouse state it applies to.
 */
using System;
using UnityEngine;

namespace DRAVATRO.Audio
{
    [Serializable]
    public class SoundHolder
    {
        public enum MouseEvent
        {
            Released,
            Pressed,
            Disabled
        }

        [EnumGroup(typeof(RenneVan.AudioID_Global))]
        public string m_SoundEvent = RenneVan.AudioID_Global.ui_button_press.ToString().Replace("_", "/");
        public MouseEvent m_MouseEvent;
    }
}
