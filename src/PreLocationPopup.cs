/*
 * Pre-level card for a location. Init shows the level number, each star goal with completed stars
 * marked, and the snack box in one of three states. Play calls OnPlay, then closes and calls
 * OnClosed; cancel and back only close and call OnClosed.
 */
using System;
using DRAVATRO.UI;
using DRAVATRO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PreLocationPopup : BaseWindow
{
	[SerializeField]
	private ResultStarDisplay[] m_Stars = new ResultStarDisplay[0];
	[SerializeField]
	private Sprite m_CompletedStarSprite;
	[SerializeField]
	private TextMeshProUGUI m_NameLabel;
	[SerializeField]
	private Image m_SelbevelSnackBox;
	[SerializeField]
	private Sprite m_BoxUnavailableSprite;
	[SerializeField]
	private Sprite m_BoxAvailableSprite;
	[SerializeField]
	private Sprite m_BoxEarnedSprite;
	private Location m_Location;

	public Action<Location> OnPlay;

	public Action<Location> OnClosed;

	public void Init(Mystery i_Mystery, Location i_Location, int i_Index)
	{
		m_Location = i_Location;
		// i_Index is zero-based: index 2 turns "{0}" into "3".
		m_NameLabel.text = Singleton<LocalizationManager>.Instance.GetString("id_Level").Replace("{0}", (i_Index + 1).ToString());
		StarInfo[] starGoals = new StarInfo[3] { m_Location.Data.m_Star1, m_Location.Data.m_Star2, m_Location.Data.m_Star3 };
		int completedStars = 0;
		// Assumes at most three star displays; a fourth would run past the three-entry goal starGoals.
		for (int i = 0; i < m_Stars.Length; i++)
		{
			m_Stars[i].m_Info.text = starGoals[i].GetDescription();
			// A star value of 2 counts as completed; other values leave the prefab sprite.
			if (m_Location.m_Stars[i] == 2)
			{
				m_Stars[i].m_Image.sprite = m_CompletedStarSprite;
				completedStars++;
			}
		}
		// All stars with snack mode not done shows the box as available, all stars with it done
		// shows it as earned, and anything less shows it as unavailable, e.g. 2 of 3 stars.
		if (completedStars == Location.STARS_PER_LEVEL && !m_Location.IsSelbevelSnackModeCompleted())
		{
			m_SelbevelSnackBox.sprite = m_BoxAvailableSprite;
		}
		else if (completedStars == Location.STARS_PER_LEVEL)
		{
			m_SelbevelSnackBox.sprite = m_BoxEarnedSprite;
		}
		else
		{
			m_SelbevelSnackBox.sprite = m_BoxUnavailableSprite;
		}
	}

	public void OnClick_Play()
	{
		if (OnPlay != null)
		{
			OnPlay(m_Location);
		}
		Close();
		if (OnClosed != null)
		{
			OnClosed(m_Location);
		}
	}

	public void OnClick_Cancel()
	{
		Close();
		if (OnClosed != null)
		{
			OnClosed(m_Location);
		}
	}

	public override bool OnBackButton()
	{
		OnClick_Cancel();
		return true;
	}
}
