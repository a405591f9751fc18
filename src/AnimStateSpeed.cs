/*
 * On state entry, saves the animator's speed and replaces it with a random value between
 * m_MinSpeed and m_MaxSpeed, such as 1.02; on state exit, restores the saved speed.
 */
using UnityEngine;

/**************************************/
public class AnimStateSpeed : StateMachineBehaviour
{
	public float m_MinSpeed = 0.95f;
	public float m_MaxSpeed = 1.05f;
	float m_PrevSpeed = 0.0f;

	/**************************************/
	public override void OnStateEnter( Animator i_Animator, AnimatorStateInfo i_StateInfo, int i_LayerIndex )
	{
		m_PrevSpeed = i_Animator.speed;
		float Speed = Random.Range( m_MinSpeed, m_MaxSpeed );

		i_Animator.speed = Speed;
	}

	/**************************************/
	public override void OnStateExit( Animator i_Animator, AnimatorStateInfo i_StateInfo, int i_LayerIndex )
	{
		i_Animator.speed = m_PrevSpeed;
	}
}
