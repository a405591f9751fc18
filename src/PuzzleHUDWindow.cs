/*
 * Puzzle HUD that registers its manager as the minigame and passes m_SizeTransform's world x and y
 * as piece limits.
 */
using UnityEngine;

public class PuzzleHUDWindow
	: MinigameHUDWindow
{
	[SerializeField]
	Transform	m_SizeTransform		= null;

	public void		Reset()
	{
	}
	public void		SetManager(PuzzleManager i_Manager)
	{
		base.SetMinigame(i_Manager);

		i_Manager.SetPiecesLimits(m_SizeTransform.position.x, m_SizeTransform.position.y);
	}
}
