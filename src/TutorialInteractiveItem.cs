/*
 * Records a GameObject's parent, local position and layer when it is created, so Restore can put
 * it back after a tutorial has moved or re-layered it. The public fields hold the pointer settings
 * for the item: finger or arrow, scale, offset and animation trigger.
 */
using UnityEngine;

public class TutorialInteractiveItem {

	public enum FingerType {
		Finger			= 0, 
		Arrow			= 1
	}

	private GameObject m_InteractiveObject;
	private Transform m_InteractiveObjectInitialTransform;
	private Vector3 m_InteractiveObjectInitialPosition;
	private int m_InteractiveObjectInitialLayer;

	public bool m_Convert;
	public string m_AnimationTrigger	= string.Empty;
	public FingerType m_FingerType;
	public int m_HandYScale				= 1;
	public int m_HandXScale				= 1;
	public float m_HandXOffset			= 0;
	public float m_HandYOffset			= 0;

	public TutorialInteractiveItem(GameObject i_Object) {
		m_InteractiveObject = i_Object;
		m_InteractiveObjectInitialLayer = m_InteractiveObject.layer;
		m_InteractiveObjectInitialTransform = m_InteractiveObject.transform.parent;
		m_InteractiveObjectInitialPosition = m_InteractiveObject.transform.localPosition;
	}

	public GameObject Item { get { return m_InteractiveObject; } }

	/// <summary>
	/// Reparents first and then sets the local position, because the saved position is relative to
	/// the original parent.
	/// </summary>
	public void Restore() {
		m_InteractiveObject.transform.SetParent(m_InteractiveObjectInitialTransform);
		m_InteractiveObject.transform.localPosition = m_InteractiveObjectInitialPosition;
		GenericFunctions.SetLayerRecursively(m_InteractiveObject, m_InteractiveObjectInitialLayer);
	}

	public Vector3 BasePos { get { return m_InteractiveObjectInitialPosition; } }
}
