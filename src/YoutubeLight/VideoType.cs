/*
 * Names four video types plus Unknown, numbered 0 through 4.
 */
namespace YoutubeLight
{
	public enum VideoType
	{
		Mobile = 0,
		Flash = 1,
		Mp4 = 2,
		WebM = 3,
		Unknown = 4
	}
}
