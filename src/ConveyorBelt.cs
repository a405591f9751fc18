/*
 * Moves a tray's item containers along local x every physics step at a speed that grows over time,
 * drops items whose container goes out of bounds, and tells listeners when a container is
 * relocated. When the tray is inverted, three things flip together: the scroll direction, the end
 * where new items enter, and the end SpaceContainers anchors from. SpaceContainers sets the
 * initial layout. After that, FixedUpdate shifts every container and then runs the base tray step
 * on the updated positions.
 */
using UnityEngine;

public class ConveyorBelt : Tray
{
	public float m_ScrollSpeed;

	public float m_AccelerationPerMinute;

	private const float TUTORIAL_THRESHOLD = 1.0f;
	private Vector3 m_ContainerPos = Vector3.zero;
	private Vector3 m_BufferVector = Vector3.zero;

	public delegate void OnRepositionItemContainer();
	public OnRepositionItemContainer OnContainerReposition;
	public System.Action<Snack> OnContainerTutorialExceeded;

	protected override void FixedUpdate()
	{
		m_ContainerPos = Vector3.zero;
		// Acceleration is per minute, so dividing by 60 gives a per-second rate. For example, 0.3
		// per minute with a 0.02 s step adds 0.0001 to the speed each step.
		m_ScrollSpeed += Time.fixedDeltaTime * m_AccelerationPerMinute / 60.0f;

		foreach (TrayItemContainer container in m_Containers)
		{
			m_ContainerPos = container.transform.localPosition;
			// A negative speed makes containers travel toward lower x on an inverted belt.
			float accel = (m_IsInverted) ? -m_ScrollSpeed : m_ScrollSpeed;
			// Inside FixedUpdate, Unity's Time.deltaTime returns the fixed step, so each step
			// moves a container by speed times step.
			m_BufferVector.x = m_ContainerPos.x + (accel * Time.deltaTime);
			m_BufferVector.y = m_ContainerPos.y;
			m_BufferVector.z = m_ContainerPos.z;
			container.transform.localPosition = m_BufferVector;
		}

		// The base step runs after the shift, so it sees this step's new positions.
		base.FixedUpdate();
	}

	/// <returns>True if worked, False if not (because the first container was occupied).</returns>
	public override bool InsertItemIntoTray(TrayItem i_TrayItem)
	{
		//We retreive the containers to make sure we are working with the correct table
		RetreiveContainers();

		// Only the entry slot is tried: the last container when inverted, the first otherwise. If
		// that slot is occupied, the item is rejected with no search for another slot.
		int index = (m_IsInverted) ? m_Containers.Count - 1 : 0;
		if (m_Containers[index].Item == null)
		{
			m_Containers[index].SetItem(i_TrayItem, true);
			return true;
		}

		return false;
	}

	public void SpaceContainers(float i_DistanceBetweenContainers)
	{
		if (m_IsInverted)
		{
			// Each container is placed relative to its already-positioned neighbour, starting from
			// the fixed end. For example, with the last container at x=5 and a distance of 1, the
			// rest land at 4, 3, 2 and so on. The z coordinate is reset to 0.
			for (int i = m_Containers.Count - 2; i >= 0; i--)
			{
				Vector3 goalPos = m_Containers[i + 1].transform.localPosition;
				m_Containers[i].transform.localPosition = new Vector3(goalPos.x - i_DistanceBetweenContainers, goalPos.y, 0.0f);
			}
		}
		else
		{
			for (int i = 1; i < m_Containers.Count; i++)
			{
				Vector3 goalPos = m_Containers[i - 1].transform.localPosition;
				m_Containers[i].transform.localPosition = new Vector3(goalPos.x + i_DistanceBetweenContainers, goalPos.y, 0.0f);
			}
		}

		// Every container gets the same distance for both spacing arguments once the positions are
		// set.
		SetSpacing(i_DistanceBetweenContainers);
	}

	public void OffsetContainers(float i_OffsetAmount)
	{
		for (int i = 0; i < m_Containers.Count; i++)
		{
			// The same shift is applied to all containers, so their spacing is unchanged.
			m_Containers[i].transform.localPosition += new Vector3(i_OffsetAmount, 0.0f, 0.0f);
		}
	}

	protected override void OnContainerOutOfBounds(TrayItemContainer i_ItemContainer, int i_ContainerIndex)
	{
		//This will cause the item to fall off the belt
		if (i_ItemContainer.Item != null)
		{
			// The cast assumes only Snacks sit on the belt. The item is cleared from its container
			// before it is told to fall.
			Snack snack = (Snack)i_ItemContainer.Item;
			i_ItemContainer.RemoveItem();
			snack.FallOffConveyor();
		}

		base.OnContainerOutOfBounds(i_ItemContainer, i_ContainerIndex);
	}

	protected override void OnRelocateContainer(TrayItemContainer i_ItemContainer)
	{
		// Listeners get no information about which container moved.
		if (OnContainerReposition != null)
		{
			OnContainerReposition.Invoke();
		}
	}

	private void SetSpacing(float i_DistanceBetweenContainers)
	{
		for (int i = 0; i < m_Containers.Count; i++)
		{
			m_Containers[i].SetSpacing(i_DistanceBetweenContainers, i_DistanceBetweenContainers);
		}
	}
}
