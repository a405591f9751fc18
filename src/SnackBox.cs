/*
 * Acts as a tap-to-open cover over a snack: a tap plays the OUT animation and raises OnExploded,
 * but only when the boxed snack's input isn't blocked.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SnackBox : MonoBehaviour
{
	[SerializeField] private FingerInput m_Input;

	public Snack m_BoxedSnack;

	public System.Action OnExploded;

	private Animator m_Animator;

	private void Awake()
	{
		m_Input.Down_Evt += OnTap;
	}

	private void Start()
	{
		m_Animator = GetComponent<Animator>();
	}

	public void Explode()
	{
		m_Animator.SetTrigger("OUT");
	}

	private void OnTap(PointerEventData i_Event)
	{
		// m_BoxedSnack must be set before the first tap. Snack.PutIntoBox sets it right after
		// instantiating the box.
		if(m_BoxedSnack.m_InputBlocked == false)
		{
			Explode();

			if(OnExploded != null)
			{
				OnExploded();
			}
		}
	}

	private void OnExplode()
	{
		Destroy(this.gameObject);
	}
}
