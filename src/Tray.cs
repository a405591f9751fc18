/*
 * Manages a row of TrayItemContainer children, collected on Awake and sorted by local x, and puts
 * each new item into the first free slot. Each physics step it checks every container against the
 * tray's 2D collider bounds. When looping, a container that leaves the bounds is placed one stored
 * spacing away from its neighbour, with the list treated as circular, which makes a carousel.
 * Spacings are measured once, from the starting layout, and each container's hide event is passed
 * on as OnContainerHidden with the item it holds.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
public class Tray : MonoBehaviour {
	public bool m_IsLooping;
	public bool m_IsInverted;

	protected List<TrayItemContainer> m_Containers = new List<TrayItemContainer>();
	protected Collider2D m_Collider;

	bool m_IsHidden;

	public System.Action<TrayItem> OnContainerHidden;

	protected virtual void Awake() {
		m_Collider = GetComponent<Collider2D>();
		RetreiveContainers();

		for (int i = 0; i < m_Containers.Count; i++) {
			// Measured before any scrolling. For example, containers at x 0, 100 and 200 give the
			// first one a previous spacing of 200 (to the last, wrapping around) and a next
			// spacing of 100.
			m_Containers[i].SetSpacing(GetDistanceToPreviousContainer(i), GetDistanceToNextContainer(i));
		}
	}

	protected virtual void FixedUpdate() {
		for (int i = 0; i < m_Containers.Count; i++) {
			Bounds bounds = m_Collider.bounds;
			// The point uses the collider's own z, so only x and y decide whether a container is
			// out of bounds.
			if (!bounds.Contains(new Vector3(m_Containers[i].transform.position.x, m_Containers[i].transform.position.y, m_Collider.bounds.center.z))) {
				OnContainerOutOfBounds(m_Containers[i], i);
			}
		}
	}

	public virtual bool InsertItemIntoTray(TrayItem i_TrayItem) {
		for (int i = 0; i < m_Containers.Count; i++) {
			// Inverted trays fill from the highest-x container down.
			int index = m_IsInverted ? m_Containers.Count - 1 - i : i;
			if (m_Containers[index].Item == null) {
				m_Containers[index].SetItem(i_TrayItem);
				return true;
			}
		}
		return false;
	}

	public void RemoveFromTray(TrayItem i_TrayItem) {
		for (int i = 0; i < m_Containers.Count; i++) {
			if (m_Containers[i].Item == i_TrayItem) {
				m_Containers[i].RemoveItem();
				return;
			}
		}
	}

	public bool Contains(TrayItem i_TrayItem) {
		for (int i = 0; i < m_Containers.Count; i++) {
			if (m_Containers[i].Item == i_TrayItem) {
				return true;
			}
		}
		return false;
	}

	public void Cleanup() {
		for (int i = 0; i < m_Containers.Count; i++) {
			m_Containers[i].DeleteItem();
		}
	}

	public void Hide() {
		if (!m_IsHidden) {
			m_IsHidden = true;
		}
	}

	public virtual void Show() {
		if (m_IsHidden) {
			m_IsHidden = false;
		}
	}
	
	protected void RetreiveContainers() {
		m_Containers.Clear();

		var containers = GetComponentsInChildren<TrayItemContainer>();
		for (int i = 0; i < containers.Length; i++) {
			m_Containers.Add(containers[i]);
			m_Containers[i].OnHidden += OnContainer_Hidden;
		}

		// Sorting uses x only. For a vertical tray every x is equal, so the stable OrderBy keeps
		// the GetComponentsInChildren order.
		m_Containers = m_Containers.OrderBy(o => o.transform.localPosition.x).ToList();
	}

	protected TrayItemContainer PreviousContainer(int index) {
		var prevIndex = index - 1;
		if (prevIndex < 0) {
			prevIndex = m_Containers.Count - 1;
		}
		return m_Containers[prevIndex];
	}

	protected TrayItemContainer NextContainer(int index) {
		var nextIndex = index + 1;
		if (nextIndex >= m_Containers.Count) {
			nextIndex = 0;
		}
		return m_Containers[nextIndex];
	}

	protected float GetDistanceToPreviousContainer(int index) {
		var distance = m_Containers[index].transform.localPosition.x - PreviousContainer(index).transform.localPosition.x;
		// When the neighbours share an x, the gap is measured along y instead, which covers
		// vertical trays.
		if (distance  == 0) {
			distance = m_Containers[index].transform.localPosition.y - PreviousContainer(index).transform.localPosition.y;
		}
		return Mathf.Abs(distance);
	}

	protected float GetDistanceToNextContainer(int index) {
		var distance = m_Containers[index].transform.localPosition.x - NextContainer(index).transform.localPosition.x;
		if(distance == 0) {
			distance = m_Containers[index].transform.localPosition.y - NextContainer(index).transform.localPosition.y;
		}
		return Mathf.Abs(distance);
	}

	protected virtual void OnRelocateContainer(TrayItemContainer i_ItemContainer) { }

	protected virtual void OnContainerOutOfBounds(TrayItemContainer i_ItemContainer, int i_ContainerIndex) {

		if (m_IsLooping) {
			RelocateContainer(i_ItemContainer, i_ContainerIndex);
		}
	}

	void RelocateContainer(TrayItemContainer i_ItemContainer, int i_Index) {
		// A container right of centre is put one next spacing to the left of its next neighbour,
		// and for the last container that neighbour is the first. Every relocation sets the other
		// two axes to 0. The y branches run only when x equals the collider centre exactly.
		if (i_ItemContainer.transform.position.x > m_Collider.bounds.center.x) {
			Vector3 next = NextContainer(i_Index).transform.localPosition;
			i_ItemContainer.transform.localPosition = new Vector3(next.x - i_ItemContainer.NextContainerSpacing, 0, 0);
		} else if (i_ItemContainer.transform.position.x < m_Collider.bounds.center.x) {
			Vector3 prev = PreviousContainer(i_Index).transform.localPosition;
			i_ItemContainer.transform.localPosition = new Vector3(prev.x + i_ItemContainer.PreviousContainerSpacing, 0, 0);
		} else if (i_ItemContainer.transform.position.y > m_Collider.bounds.center.y) {
			Vector3 prev = PreviousContainer(i_Index).transform.localPosition;
			i_ItemContainer.transform.localPosition = new Vector3(0, prev.y - i_ItemContainer.PreviousContainerSpacing, 0);
		} else if (i_ItemContainer.transform.position.y < m_Collider.bounds.center.y) {
			Vector3 next = NextContainer(i_Index).transform.localPosition;
			i_ItemContainer.transform.localPosition = new Vector3(0, next.y + i_ItemContainer.NextContainerSpacing, 0);
		}

		// Lets subclasses react after a container has been moved.
		OnRelocateContainer(i_ItemContainer);
	}

	void OnContainer_Hidden(TrayItemContainer i_Container) {
		OnContainerHidden?.Invoke(i_Container.Item);
	}
}
