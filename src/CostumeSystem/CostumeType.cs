/*
 * Names costume slots by explicit value from 0 to 4; None is zero, the default.
 */
namespace CostumeSystem
{
	public enum CostumeType
	{
		None = 0,
		Head = 1,
		Body = 2,
		Accessory = 3,
		All = 4,
	}
}
