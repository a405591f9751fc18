/*
 * Identifies sound banks by id; the banks are grouped by the prefixes MG_ and VO_ in their names.
 */
namespace RenneVan
{
	public enum AudioBankID
	{
		/// <summary>
		/// NONE comes first, so it is 0 and the default value.
		/// </summary>
		NONE,

		SoundBank_DailyReward,
		SoundBank_General,
		SoundBank_Level,
		SoundBank_Menu,
		SoundBank_MG_3CupsShuffle,
		SoundBank_MG_Flashlight,
		SoundBank_MG_FredsTrap,
		SoundBank_MG_HiddenObject,
		SoundBank_MG_Puzzle,
		SoundBank_MG_SandwichTower,
		SoundBank_MG_SnackTime,
		SoundBank_VO_Daphne,
		SoundBank_VO_Fred,
		SoundBank_VO_Selbevel,
		SoundBank_VO_Shaggy,
		SoundBank_VO_Various,
		SoundBank_VO_Velma
	}
}
