/*
 * Plays a hidden object's "Action" animator trigger on a repeating timer. Update counts down from
 * m_SecondsBetweenAnimations and fires once when the count drops below zero. The count then stays
 * negative and stops until OnAnimationEnded restarts it.
 */
using UnityEngine;

public class AnimatedHiddenObject : HiddenObject
{
	[SerializeField]
	[HideInInspector]
	private float				m_SecondsUntilAnimation = 0f;
	public float				m_SecondsBetweenAnimations = 8f;
	
	protected override void Start()
	{
		base.Start();
		m_SecondsUntilAnimation = m_SecondsBetweenAnimations;
	}
	
	protected override void Update()
	{
		base.Update();
		if(m_SecondsUntilAnimation > 0)
		{
			m_SecondsUntilAnimation -= Time.deltaTime;
			if(m_SecondsUntilAnimation < 0)
			{
				PlayAnimation();
			}
		}
	}
	
	public void OnAnimationEnded()
	{
		m_SecondsUntilAnimation = m_SecondsBetweenAnimations;
	}
	
	private void PlayAnimation()
	{
		m_Animator.SetTrigger("Action");
	}	
}
