/*
 * LookAtCamera copies m_Camera's rotation onto every object in m_GameObjects, or onto this object
 * when that array is empty.
 */
using UnityEngine;

public class FaceCamera : MonoBehaviour
{
	/**************************************/
	public Camera m_Camera = null;
	/**************************************/
	public GameObject[] m_GameObjects = null;

	/**************************************/
	public void LookAtCamera()
	{
		if( m_GameObjects.Length > 0 )
		{
			foreach( GameObject item in m_GameObjects )
			{
				item.transform.rotation = m_Camera.transform.rotation;
			}
		}
		else
		{
			transform.rotation = m_Camera.transform.rotation;
		}
	}
}
