/*
 * Holds one GameObject as a child. SetItem reparents it and zeroes its local position and
 * rotation, DeleteItem destroys it, and RemoveItem detaches it to the scene root but keeps it
 * alive.
 */
using UnityEngine;

public class GameObjectContainer : MonoBehaviour {

	private GameObject m_Item;
	public GameObject Item { get { return m_Item; } }

	public void SetItem(GameObject i_TrayItem) {
		m_Item = i_TrayItem;

		i_TrayItem.transform.SetParent(transform);
		i_TrayItem.transform.localPosition = Vector3.zero;
		i_TrayItem.transform.localRotation = Quaternion.identity;
	}

	public void DeleteItem() {
		if (m_Item != null) {
			Destroy(m_Item.gameObject);
			m_Item = null;
		}
	}

	public void RemoveItem() {
		m_Item.transform.SetParent(null);
		m_Item = null;
	}
}
