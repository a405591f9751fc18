/*
 * Three-part progress bar that resizes the fill image so the start cap, fill and end cap together
 * cover a fraction of the full length; the fill width measured in Awake is its maximum.
 */
using UnityEngine;
using UnityEngine.UI;

/**************************************/
public class ProgressBar : MonoBehaviour
{
	public Image m_StartImage = null;
	public Image m_FillImage = null;
	public Image m_EndImage = null;

	float m_MaxFill = 0.0f;
	float m_CurrentProgress = 0.0f;
	public float Progress { get { return m_CurrentProgress; } }

	/**************************************/
	void Awake()
	{
		m_MaxFill = m_FillImage.rectTransform.rect.size.x;
		SetProgress( 0.0f );
	}

	/**************************************/
	public void SetProgress( float i_Progress )
	{
		float StartWidth = m_StartImage.rectTransform.rect.size.x;
		float EndWidth = m_EndImage.rectTransform.rect.size.x;
		float TotalSize = StartWidth + EndWidth + m_MaxFill;

		// With caps of 10 each and a maximum fill of 80, the total is 100: progress 0.5 stores 50
		// and sets the fill to 30, and below 0.2 the fill is 0. Progress returns this width, not
		// the fraction passed in.
		m_CurrentProgress = TotalSize * i_Progress;
		float FillWidth = m_CurrentProgress - StartWidth - EndWidth;
		FillWidth = Mathf.Max( FillWidth, 0.0f );

		Vector2 FillSize = new Vector2( FillWidth, m_FillImage.rectTransform.rect.size.y );
		m_FillImage.rectTransform.sizeDelta = FillSize;
	}
}
