/*
 * Holds the icon and label that one bonus entry is drawn with.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BonusDisplay : MonoBehaviour
{
    //
    // Member variables
    //
    public Image m_Icon = null;
    public TextMeshProUGUI m_Label = null;
}
