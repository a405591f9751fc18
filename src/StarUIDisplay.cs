/*
 * Shows one star. The frame image switches between the empty and full sprites, a second image
 * shows the objective's icon, and Disable halves the frame's alpha.
 */
using UnityEngine;
using UnityEngine.UI;

public class StarUIDisplay : MonoBehaviour {

	[SerializeField] private Image m_Image;
	[SerializeField] private Image m_Icon;
	[SerializeField] private Sprite m_EmptySprite;
	[SerializeField] private Sprite m_FullSprite;

	public void SetIcon(Sprite i_Icon) {
		m_Icon.sprite = i_Icon;
	}

	public void Disable() {
		Color color = m_Image.color;
		color.a = 0.5f;
		m_Image.color = color;
	}

	public void SetComplete(bool i_Complete = true) {
		if (i_Complete) {
			m_Image.sprite = m_FullSprite;
		} else {
			m_Image.sprite = m_EmptySprite;
		}
	}
}
