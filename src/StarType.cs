/// <summary>
/// Lists star conditions by explicit value from 0 to 14; None is zero, so default(StarType) is
/// None.
/// </summary>
public enum StarType
{
	None = 0,
	CompleteLevel = 1,
	TimeLimit = 2,
	NoHints = 3,
	CupsShuffleFindX = 4,
	CupsShuffleFindAll = 5,
	Empty = 6,
	CollectSnacks = 7,
	CompleteEasy = 8,
	EatGoodSnacks = 9,
	NoHit = 10,
	CompleteCostume = 11,
	NoBattery = 12,
	CompleteMedium = 13,
	CompleteHard = 14,
}
