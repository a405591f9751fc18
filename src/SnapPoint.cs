/*
 * Numbered puzzle snap corner; on enable, in the editor too, it writes m_ID into a child TextMesh
 * if there is one.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SnapPoint
	: MonoBehaviour
{
	public int		m_ID			= -1;
	TextMesh		m_IDText		= null;

	public Vector3	Position
	{
		get{ return transform.position; }
		set{ transform.position = value; }
	}

	void OnEnable()
	{
		m_IDText = GetComponentInChildren<TextMesh>();

		if (m_IDText != null)
		{
			m_IDText.text = m_ID.ToString();
		}
	}

	void Update()
	{

	}
}
