/*
 * Distinguishes three adaptive kinds: None as 0, Audio as 1, Video as 2.
 */
namespace YoutubeLight
{
	public enum AdaptiveType
	{
		None = 0,
		Audio = 1,
		Video = 2
	}
}
