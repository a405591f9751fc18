/// <summary>
/// Gives the two sides signed values, -1 for Left and 1 for Right, so neither is zero.
/// </summary>
public enum SideType
{
	Left = -1,
	Right = 1
}
