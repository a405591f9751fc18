/*
 * Restarts a state at a random normalized time between m_MinStart and m_MaxStart, so 0.3 begins
 * 30% into it, but only the first time an animator with a given name enters it.
 */
using System.Collections.Generic;

using UnityEngine;

/**************************************/
public class AnimStateStart : StateMachineBehaviour
{
	public float m_MinStart = 0.0f;
	public float m_MaxStart = 1.0f;

	List<string> m_Animators = new List<string>();

	/**************************************/
	public override void OnStateEnter( Animator i_Animator, AnimatorStateInfo i_StateInfo, int i_LayerIndex )
	{
		if( m_Animators.Contains( i_Animator.name ) == false )
		{
			// The name is recorded before Play, so a later entry into the state is not offset
			// again.
			m_Animators.Add( i_Animator.name );
			float Start = Random.Range( m_MinStart, m_MaxStart );

			i_Animator.Play( i_StateInfo.fullPathHash, i_LayerIndex, Start );
		}
	}
}
