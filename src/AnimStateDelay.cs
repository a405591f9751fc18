/*
 * On state entry, pauses the animator by setting its speed to zero for a random time between
 * m_MinDelay and m_MaxDelay, then restores the speed it had before.
 */
using System.Collections;

using UnityEngine;

/**************************************/
public class AnimStateDelay : StateMachineBehaviour
{
	public float m_MinDelay = 0.5f;
	public float m_MaxDelay = 1.0f;

	/**************************************/
	public override void OnStateEnter( Animator i_Animator, AnimatorStateInfo i_StateInfo, int i_LayerIndex )
	{
		MonoBehaviour Component = i_Animator.GetComponent<MonoBehaviour>();
		float DelayTime = Random.Range( m_MinDelay, m_MaxDelay );

		// The coroutine runs on a MonoBehaviour found on the animator's object, because a
		// StateMachineBehaviour cannot start one itself.
		Component.StartCoroutine( Delay( i_Animator, DelayTime ) );	
	}

	/**************************************/
	IEnumerator Delay( Animator i_Animator, float i_Delay )
	{
		float prevSpeed = i_Animator.speed;

		i_Animator.speed = 0.0f;
		yield return new WaitForSeconds( i_Delay );

		i_Animator.speed = prevSpeed;
	}
}
