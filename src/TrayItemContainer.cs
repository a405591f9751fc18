/*
 * A tray slot that parents one TrayItem under its item anchor and, if a text anchor is set, moves
 * a TextMeshPro label found under itself onto that anchor. It plays Show and Hide animator
 * triggers with sounds, guarded by a shown flag. After Hide it times the current animator state
 * and raises OnAnimationIsDone once that length has passed. On_Hidden raises OnHidden, which Tray
 * passes on, and Tray sets the neighbour spacings unless automatic spacing is off.
 */
using TMPro;
using UnityEngine;

public class TrayItemContainer : MonoBehaviour {

	[SerializeField] private Transform m_ItemAnchor;
	[SerializeField] private Transform m_TextAnchor;
	[SerializeField] private bool m_UseAutomaticSpacing = true;
	[SerializeField] private float m_PreviousContainerSpacing;
	[SerializeField] private float m_NextContainerSpacing;

	public delegate void AnimationIsDone(TrayItemContainer itemContainer);
	public AnimationIsDone OnAnimationIsDone;
	public System.Action<TrayItemContainer> OnHidden;

	private TrayItem m_Item;
	private Animator m_Animator;

	private float m_AnimationLength;
	private float m_TimeSinceAnimStart;

	private TextMeshProUGUI m_ItemNameField;

	private bool m_Shown = false;

	public TrayItem Item { get { return m_Item; } }
	public Transform Anchor { get { return m_ItemAnchor; } }
	public float PreviousContainerSpacing { get { return m_PreviousContainerSpacing; } }
	public float NextContainerSpacing { get { return m_NextContainerSpacing; } }

	void Awake() {
		m_Animator = gameObject.GetComponent<Animator>();
	}

	void Update() {
		// A length of zero means nothing is being timed. If Hide sets, say, 0.5 s, the callback
		// fires on the first frame where the elapsed time exceeds it, and then both values reset.
		if (m_AnimationLength != 0) {
			m_TimeSinceAnimStart += Time.deltaTime;
			if (m_TimeSinceAnimStart > m_AnimationLength) {
				if (OnAnimationIsDone != null)
					OnAnimationIsDone(this);

				m_TimeSinceAnimStart = 0;
				m_AnimationLength = 0;
			}
		}
	}

	public void SetItem(TrayItem i_TrayItem, bool i_ResetTransformValues = true) {
		m_Item = i_TrayItem;
		if (m_ItemAnchor != null) {
			i_TrayItem.transform.SetParent(m_ItemAnchor);
		} else {
			i_TrayItem.transform.SetParent(transform);
		}

		if(m_TextAnchor != null) {
			// Searched after the item is parented, so the item's own label can be found. The first
			// label in hierarchy order is taken.
			m_ItemNameField = GetComponentInChildren<TextMeshProUGUI>();
			if(m_ItemNameField != null) {
				m_ItemNameField.transform.SetParent(m_TextAnchor);
				m_ItemNameField.transform.localPosition = Vector3.zero;
				m_ItemNameField.transform.localRotation = Quaternion.identity;
				m_ItemNameField.transform.localScale = Vector3.one;
			}
		}

		if (i_ResetTransformValues) {
			i_TrayItem.transform.localPosition = Vector3.zero;
			i_TrayItem.transform.localRotation = Quaternion.identity;
			i_TrayItem.transform.localScale = Vector3.one;
		}

		GenericFunctions.SetLayerRecursively(i_TrayItem.gameObject, "UI");
	}

	public void DeleteItem() {
		if (m_Item != null) {
			Destroy(m_Item.gameObject);
			m_Item = null;
			if(m_ItemNameField != null) {
				Destroy(m_ItemNameField.gameObject);
			}
		}
	}

	public void RemoveItem() {
		if (m_Item != null) {
			if (m_ItemNameField != null) {
				// The label goes back under the item before it is detached, so it leaves together
				// with the item. OnRemoveFromContainer runs after the item is unparented.
				m_ItemNameField.transform.SetParent(m_Item.transform);
			}
			m_Item.transform.SetParent(null);

			m_Item.OnRemoveFromContainer();
			
			m_Item = null;
		}
	}

	public void Show() {
		if (m_Shown == false && m_Animator != null && m_Item != null) {
			m_Shown = true;
			DRAVATRO.Singleton<DRAVATRO.Audio.AudioManager>.Instance.Play(RenneVan.AudioID_Global.mg_hiddenobject_object_list_in);
			m_Animator.SetTrigger("Show");
		}
	}

	public void DirectShow() {
		if (m_Animator != null && m_Item != null) {
			m_Animator.SetTrigger("ShowIdle");
		}
	}

	public void Hide() {
		if (m_Shown == true && m_Animator != null) {
			m_Shown = false;
			DRAVATRO.Singleton<DRAVATRO.Audio.AudioManager>.Instance.Play(RenneVan.AudioID_Global.mg_hiddenobject_object_list_out);
			m_Animator.ResetTrigger("Show");
			m_Animator.SetTrigger("Hide");
		}

		// Runs even when no hide was triggered, so any Hide call restarts the timer. It reads the
		// state playing at the call, because the trigger takes effect on a later animator update.
		m_AnimationLength = m_Animator.GetCurrentAnimatorStateInfo(0).length;
	}

	public void On_Hidden() {
		OnHidden?.Invoke(this);
	}

	public void SetSpacing(float i_PreviousContainerSpacing, float i_NextContainerSpacing) {
		// With automatic spacing off, the serialized spacings are kept.
		if (m_UseAutomaticSpacing) {
			m_PreviousContainerSpacing = i_PreviousContainerSpacing;
			m_NextContainerSpacing = i_NextContainerSpacing;
		}
	}
}
