/*
 * Names three audio formats plus Unknown, numbered 0 through 3.
 */
namespace YoutubeLight
{
	public enum AudioType
	{
		Aac = 0,
		Mp3 = 1,
		Vorbis = 2,
		Unknown = 3
	}
}
