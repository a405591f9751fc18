/*
 * On Awake, gives the Animation component's default clip a random speed between m_MinSpeed and
 * m_MaxSpeed and, when m_RandomFrameStart is set, a random start time within the clip's length.
 */
using UnityEngine;

/**************************************/
public class AnimationRandomStart : MonoBehaviour
{
	public float m_MinSpeed = 1.0f;
	public float m_MaxSpeed = 1.0f;
	public bool m_RandomFrameStart = true;

	
	/**************************************/
	void Awake()
	{
		// PARAMETERS
		float Start = Random.Range( 0.0f, GetComponent<Animation>().clip.length );
		float Speed = Random.Range( m_MinSpeed, m_MaxSpeed );

		// PLAY
		GetComponent<Animation>()[ GetComponent<Animation>().clip.name ].speed = Speed;

		if( m_RandomFrameStart )
		{
			GetComponent<Animation>()[ GetComponent<Animation>().clip.name ].time = Start;
		}
	}
}
