/*
 * Acts as a placement target for dragged FredsTrapObject pieces. Init supplies an ID, a match
 * tolerance and the material to show once placed. Match scores how close a dragged object is in
 * the XY plane. PlaceObject snaps the object onto this target and raises OnCorrectMatch or
 * OnIncorrectMatch depending on whether the IDs agree. Complete uncovers the found sprite, swaps
 * its material and fires the TrapRight trigger. Non-trap items are marked completed in Awake, so
 * Match and Uncover do nothing for them.
 */
using DRAVATRO;
using DRAVATRO.Audio;
using System;
using RenneVan;
using UnityEngine;

public class BlueprintObject : MonoBehaviour
{
	[SerializeField] private Animator m_Animator;
	[SerializeField] private SpriteRenderer m_HiddenState;
	[SerializeField] private SpriteRenderer m_FoundState;

	[SerializeField] private Sprite m_PolaroidObject;
	[SerializeField] private Sprite m_RealObject;

	[SerializeField] private ResourcesAsset[] m_FakeObjects;

	[SerializeField] private bool m_TrapItem;
	[SerializeField] private bool m_HideWhenFinished;

	/// <summary>
	/// Set only by Init; Match divides by it, so Init must be called with a positive value before
	/// Match.
	/// </summary>
	private float m_MatchTolerance;
	private Material m_PlacedMaterial;
	[SerializeField] private int m_PlacingOrder = -1;

	[HideInInspector]
	public int m_ID = -1;

	private Quaternion m_SpriteRotation;
	private Vector3 m_SpriteScale;

	/// <summary>
	/// Once true, Match returns 0 and Uncover leaves the visible state alone.
	/// </summary>
	private bool m_Completed = false;

	public Action<FredsTrapObject> OnCorrectMatch;
	public Action<FredsTrapObject> OnIncorrectMatch;

	#region properties
	public GameObject Hidden { get { return m_HiddenState.gameObject; } }
	public Animator Animator { get { return m_Animator; } }
	public bool Visible { set { m_HiddenState.enabled = value; m_FoundState.enabled = value; } }
	public Sprite PolaroidSprite { get { return m_PolaroidObject; } }
	public Sprite RealSprite { get { return m_RealObject; } }

	public ResourcesAsset[] FakeObjects { get { return m_FakeObjects; } }

	public int PlacingOrder { get { return m_PlacingOrder; } }
	public Quaternion SpriteRotation { get { return m_SpriteRotation; } }
	public Vector3 SpriteScale { get { return m_SpriteScale; } }

	public bool TrapItem { get { return m_TrapItem; } }
	public bool HideWhenFinished { get { return m_HideWhenFinished; } }
	#endregion

	void Awake()
	{
		// Captures the found sprite's pose before anything changes it; Complete later reapplies
		// the scale to this root.
		m_SpriteRotation = m_FoundState.transform.localRotation;
		m_SpriteScale = m_FoundState.transform.localScale;

		// Non-trap items take the sprite's pose at once and count as already completed.
		if (!TrapItem)
		{
			transform.localRotation = m_SpriteRotation;
			transform.localScale = m_SpriteScale;
			m_Completed = true;
		}
	}

	private void Start()
	{
		// Falls back to a shared controller only when the prefab has none assigned.
		if (m_Animator.runtimeAnimatorController == null)
			m_Animator.runtimeAnimatorController = Singleton<MiscData>.Instance.GetAnimator("HiddenObjectAnimator");
	}

	public void Init(int i_ID, float i_MatchTolerance, Material i_PlacedMaterial)
	{
		m_ID = i_ID;
		m_MatchTolerance = i_MatchTolerance;
		m_PlacedMaterial = i_PlacedMaterial;
	}

	public float Match(FredsTrapObject i_Object)
	{
		if (!m_Completed)
		{
			Vector3 pos1 = i_Object.transform.position;
			Vector3 pos2 = this.transform.position;

			// Uses planar distance and ignores z.
			float distanceToPin = Mathf.Sqrt(Mathf.Pow(pos1.x - pos2.x, 2) + Mathf.Pow(pos1.y - pos2.y, 2));
			// Example: with tolerance 2 and distance 0.5, matchValue is 1.5 and the result is
			// 0.75; at any distance of 2 or more the result is 0.
			float matchValue = Mathf.Max(0, m_MatchTolerance - distanceToPin);

			return matchValue / m_MatchTolerance;
		}
		return 0;
	}

	public void Uncover(bool i_Uncover = true)
	{
		if (!m_Completed)
		{
			if (i_Uncover)
			{
				m_FoundState.gameObject.SetActive(true);
				m_HiddenState.gameObject.SetActive(false);
			}
			else
			{
				m_FoundState.gameObject.SetActive(false);
				m_HiddenState.gameObject.SetActive(true);
			}

		}
	}

	public void PlaceObject(FredsTrapObject i_Object)
	{
		// The object lands here before the ID check, so it snaps onto this target whether the
		// match is right or wrong.
		i_Object.transform.position = this.transform.position;
		if (i_Object.m_ID == m_ID)
		{
			Singleton<AudioManager>.Instance.Play(AudioID_Global.mg_fredstrap_object_drop_correct);

			if (OnCorrectMatch != null)
				OnCorrectMatch(i_Object);
		}
		else
		{
			Singleton<AudioManager>.Instance.Play(AudioID_Global.mg_fredstrap_object_drop_wrong);

			if (OnIncorrectMatch != null)
				OnIncorrectMatch(i_Object);
		}
	}

	public void Complete()
	{
		// Uncover must run before m_Completed is set, because Uncover does nothing once the item
		// is completed.
		Uncover();
		m_FoundState.material = m_PlacedMaterial;
		transform.localScale = m_SpriteScale;
		m_Animator.SetTrigger("TrapRight");

		m_Completed = true;

	}
	protected virtual void SpawnObjectFoundVFX() { }
}
