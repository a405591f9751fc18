/*
 * Holds references to a result star's Animator, Image and text, with no behaviour of its own.
 */
using TMPro;

using UnityEngine;
using UnityEngine.UI;

/**************************************/
public class ResultStarDisplay : MonoBehaviour
{
	[SerializeField]
	public Animator m_Animator = null;

	[SerializeField]
	public Image m_Image = null;

	[SerializeField]
	public TextMeshProUGUI m_Info = null;
}
