/*
 * Defines two JSON text modes: Compact as 0 and Indent as 1.
 */
namespace SimpleJSON
{
	public enum JSONTextMode
	{
		Compact = 0,
		Indent = 1
	}
}
