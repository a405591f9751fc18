/*
 * Names costume bonus kinds by explicit value; None is zero, so it is the default.
 */
namespace CostumeSystem
{
	public enum CostumeBonusType
	{
		None = 0,
		MoreHints = 1,
		IncreaseTimer = 2,
		IncreaseSelbevelSnacksReward = 3,
	}
}
