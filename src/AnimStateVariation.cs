/*
 * On state entry, writes a random whole number between m_MinBlend and m_MaxBlend, both included,
 * into the animator float parameter named by m_BlendName.
 */
using DRAVATRO.Attribute;

using UnityEngine;

/**************************************/
public class AnimStateVariation : StateMachineBehaviour
{
	[AnimatorParameter]
	public string m_BlendName = null;
	[Tooltip( "Inclusif value" )]
	public int m_MinBlend = 0;
	[Tooltip( "Inclusif value" )]
	public int m_MaxBlend = 0;

	/**************************************/
	void Reset()
	{
	}

	/**************************************/
	public override void OnStateEnter( Animator i_Animator, AnimatorStateInfo i_StateInfo, int i_LayerIndex )
	{
		// The int overload of Random.Range excludes its upper bound, hence the +1; with 0 and 2
		// the result is 0, 1 or 2.
		int BlendValue = Random.Range( m_MinBlend, m_MaxBlend + 1 );
		i_Animator.SetFloat( m_BlendName, BlendValue );
	}
}
