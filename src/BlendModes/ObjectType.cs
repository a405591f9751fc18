/*
 * Classifies objects by kind; Unknown comes first, so it is the zero default.
 */
namespace BlendModes
{
	public enum ObjectType
	{
		Unknown,
		UIDefault,
		UIDefaultFont,
		SpriteDefault,
		MeshDefault,
		ParticleDefault,
		ScreenOverlay
	}
}
