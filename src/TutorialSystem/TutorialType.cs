/*
 * Enumerates twenty-two tutorials, each pinned to an explicit integer from 0 to 21, so any value
 * kept as a number maps back to exactly one name; the enum is marked Serializable.
 */
using System;

namespace TutorialSystem
{
	[Serializable]
	public enum TutorialType
	{
		HiddenObject1 = 0,
		HiddenObject2 = 1,
		Hint = 2,
		InteractiveItem = 3,
		SnackTimeDangerousItem = 4,
		SnackTimeBox = 5,
		SnackTimeMiss = 6,
		SelbevelSnackBoxUnlocked = 7,
		PuzzleSnap = 8,
		FredsTrapBlueprint = 9,
		FredsTrapHint = 10,
		CupsShuffleDoor = 11,
		SandwichTowerSwipe = 12,
		SandwichTowerObstacle = 13,
		ToCostume = 14,
		CostumeUnlocked = 15,
		EquipCostume = 16,
		FlashLightBattery = 17,
		EquipGoldenCostume = 18,
		BuyHint = 19,
		BonanzaFirstPart = 20,
		BonanzaSecondPart = 21
	}
}
