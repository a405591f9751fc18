/*
 * Attaches the KO effect to a bone at an offset with unit scale and destroys it on removal; only
 * the latest instance is kept.
 */
using UnityEngine;
public class EnemyKO : MonoBehaviour
{
	[SerializeField] private ResourcesAsset m_KOFX;
	[SerializeField] private Transform m_Bone;
	[SerializeField] private Vector3 m_Offset;
	private GameObject m_Fx;

	public void AddKOFx()
	{
		m_Fx = m_KOFX.Instantiate<GameObject>(m_Bone.transform, true);
		m_Fx.transform.localScale = Vector3.one;
		m_Fx.transform.localPosition = m_Offset;
	}

	public void RemoveKOFx()
	{
		Destroy(m_Fx);
	}
}
